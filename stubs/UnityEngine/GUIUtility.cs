// Stand-in for the Unity engine (UnityEngine): GUIUtility, only the clipboard text that ClipboardHelper reaches by reflection (an internal static property, as in the engine); kept in memory for the run.
namespace UnityEngine
{
	public class GUIUtility
	{
		internal static string systemCopyBuffer { get; set; } = "";
	}
}
