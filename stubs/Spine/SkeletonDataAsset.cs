// Stand-in for Spine's Unity runtime (Spine.Unity): the skeleton data asset that PrefabManager holds.
namespace Spine.Unity
{
	public class SkeletonDataAsset : UnityEngine.Object { }
}
