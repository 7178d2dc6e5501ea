// Stand-in for the Unity engine (UnityEngine): Animator and Animation components as plain holders (no clips are held, so nothing plays).
namespace UnityEngine
{
	public class Animator : Behaviour { }

	public class Animation : Behaviour
	{
		public bool isPlaying { get { return false; } }
	}
}
