// Stand-in for the Unity engine (UnityEngine): Input with no device attached (nothing pressed, no touches, no location service), the key codes used, and the immediate-mode GUI event.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, V = 118, KeypadEnter = 271, UpArrow = 273, DownArrow = 274,
		LeftShift = 304, LeftControl = 306, Mouse0 = 323, Mouse1 = 324
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

	public struct LocationInfo
	{
		public float latitude { get; internal set; }
		public float longitude { get; internal set; }
	}

	// No positioning hardware: starting the service fails.
	public class LocationService
	{
		public LocationServiceStatus status { get; private set; }
		public LocationInfo lastData { get { return new LocationInfo(); } }
		public void Start() { status = LocationServiceStatus.Failed; }
		public void Stop() { status = LocationServiceStatus.Stopped; }
	}

	public static class Input
	{
		public static LocationService location { get; } = new LocationService();
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static int touchCount { get { return 0; } }
		public static bool anyKey { get { return false; } }
		public static string inputString { get { return ""; } }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static float GetAxis(string axisName) { return 0f; }
		public static Touch GetTouch(int index) { throw new System.IndexOutOfRangeException("Index out of bounds."); }
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8 }

	// The event that OnGUI sees: with no device it is always a layout pass.
	public class Event
	{
		public static Event current { get; } = new Event();
		public EventType type { get { return EventType.Layout; } }
		public KeyCode keyCode { get { return KeyCode.None; } }
		public bool control { get { return false; } }
	}

	public static class GUI
	{
		/// <summary>
		/// Draws nothing and always returns false, so no click is ever reported; Unity draws the
		/// button and returns true on the frame it is clicked.
		/// </summary>
		public static bool Button(Rect position, string text) { return false; }
		/// <summary>
		/// Hands the text back unchanged, where Unity returns whatever the user has typed into the
		/// area.
		/// </summary>
		public static string TextArea(Rect position, string text) { return text; }
	}
}
