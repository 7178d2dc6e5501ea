// Stand-in for the Unity engine (UnityEngine): Resources and TextAsset. Files under EngineLoop.ResourcesRoot load as text assets;
// a path with no file loads as a blank placeholder (a template GameObject, or a blank asset of the asked type).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_Bytes;
		internal TextAsset() { m_Bytes = new byte[0]; }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}
		public byte[] bytes { get { return m_Bytes; } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			return LoadFrom(EngineLoop.ResourcesRoot, path, systemTypeInstance, s_Cache, "Resources");
		}

		internal static Object LoadFrom(string root, string path, Type type, Dictionary<string, Object> cache, string from)
		{
			string key = path + "|" + type.FullName;
			Object o;
			if (cache.TryGetValue(key, out o) && Object.IsAlive(o)) return o;
			// A path with no file gives a placeholder asset. Unity's Resources.Load returns null
			// for a missing resource.
			o = LoadFile(root, path, type) ?? Placeholder(path, type);
			if (o != null) cache[key] = o;
			else Debug.LogWarning(from + ": no blank " + type.Name + " for " + path);
			return o;
		}

		static Object LoadFile(string root, string path, Type type)
		{
			if (!typeof(TextAsset).IsAssignableFrom(type) && type != typeof(Object)) return null;
			string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
			string name = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir, name + ".*"))
				if (Path.GetFileNameWithoutExtension(f) == name)
					return new TextAsset(File.ReadAllBytes(f)) { name = name };
			string exact = Path.Combine(dir, name);
			return File.Exists(exact) ? new TextAsset(File.ReadAllBytes(exact)) { name = name } : null;
		}

		internal static Object Placeholder(string path, Type type)
		{
			string name = Path.GetFileName(path);
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = new GameObject(name);
				go.m_Asset = true;
				go.m_Placeholder = true;
				return type == typeof(Object) || type == typeof(GameObject) ? (Object)go : go.GetComponent(type);
			}
			try
			{
				Object o = (Object)Activator.CreateInstance(type, true);
				o.name = name;
				return o;
			}
			catch (Exception) { return null; }
		}

		internal static void ClearCache() { s_Cache.Clear(); }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }
		/// <summary>
		/// Does nothing, unlike Unity, which unloads the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
	}
}
