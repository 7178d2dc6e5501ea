// Stand-in for the Unity engine (UnityEngine): GameObject, a named node of the scene that holds components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_Asset;          // a loaded prefab/template: kept out of the scene, never runs
		internal bool m_Placeholder;    // stands for a prefab or child that the repo does not hold
		internal bool m_DontDestroyOnLoad;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			EngineLoop.Register(this);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
		public int layer { get; set; }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get { return m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); }
		}
		internal bool IsAsset { get { return m_Transform.root.gameObject.m_Asset; } }
		internal bool IsLive { get { return !m_Destroyed && activeInHierarchy && !IsAsset; } }
		public bool CompareTag(string t) { return m_Tag == t; }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool was = IsLive;
			m_ActiveSelf = value;
			if (IsLive != was) EngineLoop.PropagateActive(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) { return EngineLoop.AddComponent(this, type); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			// On a placeholder object, a missing component is added and returned. Unity's
			// GetComponent returns null when no such component is attached.
			return PlaceholderAdd(type);
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				if (c.GetType().Name == type && !c.m_Destroyed) return c;
			// On a placeholder object, the named component is found by its type name and added.
			// Unity returns null for a component that is not attached.
			return m_Placeholder ? PlaceholderAdd(ComponentType(type)) : null;
		}
		static readonly Dictionary<string, Type> s_TypesByName = new Dictionary<string, Type>();
		static Type ComponentType(string name)
		{
			Type found;
			if (s_TypesByName.TryGetValue(name, out found)) return found;
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (a.IsDynamic) continue;
				Type[] types;
				try { types = a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
					if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) found = t;
			}
			return s_TypesByName[name] = found;
		}
		internal Component PlaceholderAdd(Type type)
		{
			if (!m_Placeholder || m_Destroyed || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) return null;
			return AddedByCode(type) ? null : AddComponent(type);
		}
		// A prefab holds no component that its game's own code adds itself (AddComponent<T>() or AddComponent(typeof(T))).
		static readonly Dictionary<System.Reflection.Assembly, HashSet<Type>> s_AddedByCode = new Dictionary<System.Reflection.Assembly, HashSet<Type>>();
		static bool AddedByCode(Type type)
		{
			System.Reflection.Assembly a = type.Assembly;
			if (a == typeof(GameObject).Assembly) return false;
			HashSet<Type> added;
			if (!s_AddedByCode.TryGetValue(a, out added)) s_AddedByCode[a] = added = ScanAddComponent(a);
			return added.Contains(type);
		}
		static HashSet<Type> ScanAddComponent(System.Reflection.Assembly a)
		{
			const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
			HashSet<Type> added = new HashSet<Type>();
			Type[] types;
			try { types = a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
			foreach (Type t in types)
			{
				if (t == null) continue;
				List<System.Reflection.MethodBase> methods = new List<System.Reflection.MethodBase>(t.GetMethods(all));
				methods.AddRange(t.GetConstructors(all));
				foreach (System.Reflection.MethodBase m in methods)
				{
					byte[] il;
					try { il = m.GetMethodBody()?.GetILAsByteArray(); } catch (Exception) { continue; }
					if (il == null) continue;
					Type typeOf = null;
					for (int i = 0; i + 4 < il.Length; i++)
					{
						if (il[i] != 0x28 && il[i] != 0x6F && il[i] != 0xD0) continue;
						int token = BitConverter.ToInt32(il, i + 1);
						try
						{
							if (il[i] == 0xD0) { typeOf = (token >> 24) == 0x01 || (token >> 24) == 0x02 ? a.ManifestModule.ResolveType(token, t.IsGenericType ? t.GetGenericArguments() : null, m.IsGenericMethod ? m.GetGenericArguments() : null) : typeOf; continue; }
							if ((token >> 24) != 0x2B && (token >> 24) != 0x0A) continue;
							System.Reflection.MethodBase call = a.ManifestModule.ResolveMethod(token, t.IsGenericType ? t.GetGenericArguments() : null, m.IsGenericMethod ? m.GetGenericArguments() : null);
							if (call.Name != "AddComponent" || call.DeclaringType != typeof(GameObject)) continue;
							Type added1 = call.IsGenericMethod ? call.GetGenericArguments()[0] : typeOf;
							if (added1 != null && !added1.IsGenericParameter) added.Add(added1);
						}
						catch (Exception) { }
					}
				}
			}
			return added;
		}
		public T[] GetComponents<T>() { return GetComponentsInChildren<T>(true, false); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false, true); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive, true); }
		T[] GetComponentsInChildren<T>(bool includeInactive, bool deep)
		{
			List<T> list = new List<T>();
			Collect(this, list, includeInactive, deep);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, List<T> list, bool includeInactive, bool deep)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components)
				if (c is T && !c.m_Destroyed) list.Add((T)(object)c);
			if (deep)
				foreach (Transform ch in go.m_Transform.m_Children) Collect(ch.gameObject, list, includeInactive, true);
		}

		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject go in EngineLoop.LiveObjects())
			{
				if (!go.IsLive || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.m_Transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.m_Parent;
					ok = t != null && t.name == parts[i];
				}
				if (ok && (!rooted || t.m_Parent == null)) return go;
			}
			return null;
		}

	}
}
