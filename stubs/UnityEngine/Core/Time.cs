// Stand-in for the Unity engine (UnityEngine): Time, advanced by EngineLoop by a fixed step a frame.
namespace UnityEngine
{
	public static class Time
	{
		internal const float FrameStep = 1f / 30f;
		static float s_TimeScale = 1f;

		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale
		{
			get { return s_TimeScale; }
			set { if (value < 0f) Debug.LogError("Time.timeScale is out of range."); else s_TimeScale = value; }
		}
	}
}
