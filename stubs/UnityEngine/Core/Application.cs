// Stand-in for the Unity engine (UnityEngine): Application, the player's platform, paths (under run/ of the current directory) and levels.
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		internal static string s_LoadedLevelName = "";

		internal static string RunPath(string sub)
		{
			string p = Path.Combine(Directory.GetCurrentDirectory(), "run", sub);
			Directory.CreateDirectory(p);
			return p.Replace('\\', '/');
		}
		/// <summary>
		/// Always LinuxPlayer here; Unity reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string dataPath { get { return RunPath("Data"); } }
		public static string persistentDataPath { get { return RunPath("persistent"); } }
		/// <summary>
		/// Fixed to English, unlike Unity, which reports the operating system's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string loadedLevelName { get { return s_LoadedLevelName; } }
		public static bool isLoadingLevel { get { return EngineLoop.IsLoading; } }

		public static void LoadLevel(string name) { EngineLoop.RequestLoad(name); }
		public static void LoadLevelAdditive(string name) { EngineLoop.LoadAsync(name); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return EngineLoop.LoadAsync(name); }
		/// <summary>
		/// Only logs the link; Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); EngineLoop.RequestQuit(); }
	}
}
