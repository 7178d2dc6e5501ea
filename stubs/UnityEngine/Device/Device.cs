// Stand-in for the Unity engine (UnityEngine): SystemInfo (an id kept in a file of the run folder), QualitySettings, and the Android bridge (no Java here: calls are recorded and answer default values).
using System;
using System.IO;

namespace UnityEngine
{
	public static class SystemInfo
	{
		static string s_Id;
		// Made once and kept in the persistent data folder, so a device keeps its id from run to run.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_Id != null) return s_Id;
				string path = Path.Combine(Application.persistentDataPath, "device_id");
				if (File.Exists(path)) s_Id = File.ReadAllText(path).Trim();
				if (string.IsNullOrEmpty(s_Id))
				{
					s_Id = Guid.NewGuid().ToString("N");
					Directory.CreateDirectory(Path.GetDirectoryName(path));
					File.WriteAllText(path, s_Id);
				}
				return s_Id;
			}
		}
	}

	public static class QualitySettings
	{
		static int s_Level = 5;
		public static string[] names { get; } = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		public static int GetQualityLevel() { return s_Level; }
		public static void SetQualityLevel(int index) { if (index >= 0 && index < names.Length) s_Level = index; }
	}

	public class AndroidJavaObject
	{
		// The calls made, "class.method", so that what the game hands to its Android plugins can be read back.
		public static readonly System.Collections.Generic.List<string> Calls = new System.Collections.Generic.List<string>();
		readonly string m_ClassName;
		public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }
		public void CallStatic(string methodName, params object[] args) { Calls.Add(m_ClassName + "." + methodName); }
		public T GetStatic<T>(string fieldName) { return default(T); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
