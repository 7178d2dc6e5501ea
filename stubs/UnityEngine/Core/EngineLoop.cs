// Stand-in for the Unity engine (UnityEngine): the engine's frame loop and object bookkeeping, driven by the start program and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class EngineLoop
	{
		// What Application.LoadLevel / SceneManager.LoadScene call after the old scene is gone (Application.loadedLevelName is set).
		public static Action SceneLoader;
		// Sleep so that a frame lasts 1/30 s of wall time (for the start program; tests leave it off).
		public static bool Paced;
		public static bool HasQuit { get; private set; }
		// Puts in what a prefab holds beyond blank fields (names, the parts of its lists), for a component added to a
		// placeholder, after its empty fields are filled and before its Awake; the start sets it (start/Prefabs.cs).
		public static Action<Component> PrefabParts;
		static string s_ResourcesRoot;
		public static string ResourcesRoot
		{
			get { return s_ResourcesRoot ?? (s_ResourcesRoot = FindResourcesRoot()); }
			set { s_ResourcesRoot = value; }
		}

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeTimer> s_Invokes = new List<InvokeTimer>();
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static readonly List<AsyncOperation> s_SceneOps = new List<AsyncOperation>();
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		static bool s_QuitRequested;
		static int s_FillDepth, s_FillBudget;

		class InvokeTimer { public MonoBehaviour owner; public string name; public float due, rate; }

		internal sealed class Callbacks
		{
			public MethodInfo Awake, Start, Update, LateUpdate, FixedUpdate, OnEnable, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit;
		}
		static readonly Dictionary<Type, Callbacks> s_Calls = new Dictionary<Type, Callbacks>();

		static string FindResourcesRoot()
		{
			// Resources come from an assets/Resources folder on disk, looked for beside the
			// program and then up from the working directory; Unity reads them from the built
			// game's data.
			string p = Path.Combine(AppContext.BaseDirectory, "assets", "Resources");
			if (Directory.Exists(p)) return p;
			for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
			{
				p = Path.Combine(d.FullName, "assets", "Resources");
				if (Directory.Exists(p)) return p;
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "assets", "Resources");
		}

		// ---- the frame ----

		// Runs the frames, then quits as the engine does at its end (OnApplicationQuit on every live behaviour).
		public static void Run(int frames) { for (int i = 0; i < frames && !StopOnQuit(); i++) Step(); Quit(); }
		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return true;
				if (StopOnQuit()) return false;
				Step();
			}
			return done();
		}
		static bool StopOnQuit() { if (s_QuitRequested && !HasQuit) Quit(); return HasQuit; }

		public static void Step()
		{
			long start = s_Clock.ElapsedMilliseconds;
			Time.frameCount++;
			// Every frame lasts exactly Time.FrameStep of game time, whatever the wall clock
			// shows, and deltaTime is that step times timeScale; Unity measures each frame's real
			// length.
			Time.unscaledDeltaTime = Time.FrameStep;
			Time.deltaTime = Time.FrameStep * Time.timeScale;
			Time.time += Time.deltaTime;
			// This advances by the fixed step, not by the clock as Unity's realtimeSinceStartup
			// does, so slow or paced frames don't change it.
			Time.realtimeSinceStartup += Time.FrameStep;
			int frame = Time.frameCount;

			MonoBehaviour[] all = s_Behaviours.ToArray();
			// FixedUpdate runs exactly once per frame, and only on behaviours already started;
			// Unity runs it zero or more times per frame on its own fixed timestep.
			foreach (MonoBehaviour mb in all)
				if (mb.m_Live && mb.m_Started) Call(mb, mb.m_Calls.FixedUpdate);
			foreach (MonoBehaviour mb in all)
				if (mb.m_Live && !mb.m_Started) CallStart(mb);
			foreach (MonoBehaviour mb in all)
				if (mb.m_Live && mb.m_Started) Call(mb, mb.m_Calls.Update);
			StepCoroutines(c => c.m_WaitFrame < frame && Ready(c));
			foreach (InvokeTimer t in s_Invokes.ToArray())
			{
				if (t.due > Time.time || !s_Invokes.Contains(t)) continue;
				if (t.rate >= 0f) t.due += Math.Max(t.rate, Time.FrameStep); else s_Invokes.Remove(t);
				if (!Object.IsAlive(t.owner)) { s_Invokes.Remove(t); continue; }
				MethodInfo m = FindMethod(t.owner.GetType(), t.name, 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.name + " couldn't be called.");
				else Call(t.owner, m);
			}
			foreach (MonoBehaviour mb in all)
				if (mb.m_Live && mb.m_Started) Call(mb, mb.m_Calls.LateUpdate);
			StepCoroutines(c => c.m_Wait is WaitForEndOfFrame);

			List<KeyValuePair<Object, float>> due = s_Destroys.FindAll(d => d.Value <= Time.time);
			s_Destroys.RemoveAll(d => d.Value <= Time.time);
			foreach (KeyValuePair<Object, float> d in due) if (Object.IsAlive(d.Key)) DestroyNow(d.Key);
			foreach (AsyncOperation op in s_SceneOps.ToArray())
			{
				op.m_Progress = 0.9f;
				if (!op.allowSceneActivation) continue;
				s_SceneOps.Remove(op);
				LoadSceneNow(op.m_Level, false);
				op.m_Done = true;
			}
			if (s_PendingLevel != null) { string l = s_PendingLevel; s_PendingLevel = null; LoadSceneNow(l, true); }
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			s_Objects.RemoveAll(g => g.m_Destroyed);

			if (Paced)
			{
				long wait = (long)(Time.FrameStep * 1000f) - (s_Clock.ElapsedMilliseconds - start);
				if (wait > 0) Thread.Sleep((int)wait);
			}
		}

		static bool Ready(Coroutine c)
		{
			object w = c.m_Wait;
			if (w == null) return true;
			if (w is WaitForSeconds) return Time.time >= c.m_Until;
			if (w is WaitForEndOfFrame) return false;
			if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
			if (w is Coroutine) return ((Coroutine)w).m_Done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return true;
		}

		static void StepCoroutines(Func<Coroutine, bool> ready)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				if (!Object.IsAlive(c.m_Owner) || !c.m_Owner.gameObject.IsLive) { Finish(c); continue; }
				bool go;
				try { go = ready(c); }
				catch (Exception e) { Debug.LogException(e); Finish(c); continue; }
				if (go) Advance(c);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		static void Advance(Coroutine c)
		{
			object y;
			try
			{
				if (!c.m_Routine.MoveNext()) { Finish(c); return; }
				y = c.m_Routine.Current;
			}
			catch (Exception e) { Debug.LogException(e); Finish(c); return; }
			if (c.m_Done) return;
			c.m_WaitFrame = Time.frameCount;
			if (y is IEnumerator && !(y is CustomYieldInstruction)) y = StartCoroutine(c.m_Owner, (IEnumerator)y, null);
			if (y is WaitForSeconds) c.m_Until = Time.time + ((WaitForSeconds)y).m_Seconds;
			c.m_Wait = y;
		}

		static void Finish(Coroutine c) { c.m_Done = true; c.m_Wait = null; }

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (!owner.gameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
			s_Coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_Coroutines)
				if (c.m_Owner == (object)owner && !c.m_Done && match(c)) Finish(c);
		}

		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
		{
			s_Invokes.Add(new InvokeTimer { owner = owner, name = name, due = Time.time + time, rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string name)
		{
			s_Invokes.RemoveAll(t => t.owner == (object)owner && (name == null || t.name == name));
		}
		internal static bool IsInvoking(MonoBehaviour owner, string name)
		{
			return s_Invokes.Exists(t => t.owner == (object)owner && (name == null || t.name == name));
		}

		// ---- callbacks ----

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == args && !m.ContainsGenericParameters) return m;
			return null;
		}

		static Callbacks CallsOf(Type t)
		{
			Callbacks c;
			if (s_Calls.TryGetValue(t, out c)) return c;
			c = new Callbacks
			{
				Awake = FindMethod(t, "Awake", 0), Start = FindMethod(t, "Start", 0), Update = FindMethod(t, "Update", 0),
				LateUpdate = FindMethod(t, "LateUpdate", 0), FixedUpdate = FindMethod(t, "FixedUpdate", 0),
				OnEnable = FindMethod(t, "OnEnable", 0), OnDisable = FindMethod(t, "OnDisable", 0), OnDestroy = FindMethod(t, "OnDestroy", 0),
				OnApplicationPause = FindMethod(t, "OnApplicationPause", 1), OnApplicationQuit = FindMethod(t, "OnApplicationQuit", 0),
			};
			s_Calls[t] = c;
			return c;
		}

		static object Call(MonoBehaviour mb, MethodInfo m, params object[] args)
		{
			if (m == null || mb.m_Destroyed) return null;
			try { return m.Invoke(mb, args.Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		static void CallStart(MonoBehaviour mb)
		{
			mb.m_Started = true;
			IEnumerator e = Call(mb, mb.m_Calls.Start) as IEnumerator;
			if (e != null && mb.gameObject.IsLive) StartCoroutine(mb, e, "Start");
		}


		// ---- objects ----

		internal static void Register(GameObject go) { s_Objects.Add(go); }
		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject go in s_Objects.ToArray()) if (!go.m_Destroyed) yield return go;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (go.m_Destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) { Debug.LogError("AddComponent asking for invalid type " + type.Name); return null; }
			if (type == typeof(Transform)) return go.m_Transform;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type r in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (r != null && go.GetComponent(r) == null) AddComponent(go, r);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			// Unity leaves unassigned object references null; here a placeholder's components get
			// blank objects in them, and PrefabParts may add more, all before Awake runs below.
			if (go.m_Placeholder)
			{
				FillPlaceholderFields(c);
				if (PrefabParts != null) PrefabParts(c);
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				mb.m_Calls = CallsOf(type);
				s_Behaviours.Add(mb);
				if (go.IsLive) SetLive(mb, true, true);
			}
			return c;
		}

		// Awake (once) and OnEnable when a behaviour becomes active and enabled; OnDisable when it stops being so.
		internal static void SetLive(MonoBehaviour mb, bool live, bool byObject)
		{
			if (live)
			{
				if (!mb.m_Awoken) { mb.m_Awoken = true; Call(mb, mb.m_Calls.Awake); }
				if (mb.m_Enabled && !mb.m_Live && !mb.m_Destroyed && mb.gameObject.IsLive) { mb.m_Live = true; Call(mb, mb.m_Calls.OnEnable); }
			}
			else
			{
				if (mb.m_Live) { mb.m_Live = false; Call(mb, mb.m_Calls.OnDisable); }
				if (byObject) StopCoroutines(mb, c => true);
			}
		}

		internal static void PropagateActive(GameObject go, bool live)
		{
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour && !c.m_Destroyed) SetLive((MonoBehaviour)c, live, true);
			foreach (Transform ch in go.m_Transform.m_Children.ToArray())
				if (ch.gameObject.m_ActiveSelf && !ch.m_Destroyed) PropagateActive(ch.gameObject, live);
		}

		internal static void ScheduleDestroy(Object o, float t) { s_Destroys.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

		internal static void DestroyNow(Object o)
		{
			if (o.m_Destroyed) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				List<GameObject> tree = new List<GameObject>();
				Collect(go.m_Transform, tree);
				foreach (GameObject g in tree)
					foreach (Component c in g.m_Components.ToArray())
						if (c is MonoBehaviour) SetLive((MonoBehaviour)c, false, true);
				foreach (GameObject g in tree)
					foreach (Component c in g.m_Components.ToArray()) DestroyComponent(c);
				if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.RemoveAll(t => ReferenceEquals(t, go.m_Transform));
				foreach (GameObject g in tree) g.m_Destroyed = true;
				return;
			}
			Component comp = o as Component;
			if (comp is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
			if (comp != null)
			{
				if (comp is MonoBehaviour) SetLive((MonoBehaviour)comp, false, true);
				DestroyComponent(comp);
				comp.m_GameObject.m_Components.RemoveAll(x => ReferenceEquals(x, comp));
				return;
			}
			o.m_Destroyed = true;
		}

		static void Collect(Transform t, List<GameObject> into)
		{
			into.Add(t.gameObject);
			foreach (Transform c in t.m_Children) Collect(c, into);
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.m_Awoken) Call(mb, mb.m_Calls.OnDestroy);
				StopCoroutines(mb, x => true);
				CancelInvoke(mb, null);
			}
			c.m_Destroyed = true;
		}

		// ---- instantiate ----

		internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).m_GameObject : null);
			if (src == null)
			{
				Object copy = original.CloneAsset();
				copy.m_Destroyed = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = new GameObject(src.name + "(Clone)");
			root.m_ActiveSelf = false;
			CloneTree(src, root, map);
			foreach (KeyValuePair<object, object> kv in map)
				if (kv.Key is Component && !(kv.Key is Transform)) CopyFields((Component)kv.Key, (Component)kv.Value, map);
			Transform rt = root.m_Transform;
			if (parent != null) rt.SetParent(parent, false);
			else if (src.m_Transform.m_Parent != null)
			{
				rt.localPosition = src.m_Transform.position;
				rt.localRotation = src.m_Transform.rotation;
				rt.localScale = src.m_Transform.lossyScale;
			}
			if (position.HasValue) rt.position = position.Value;
			if (rotation.HasValue) rt.rotation = rotation.Value;
			root.SetActive(src.m_ActiveSelf);
			return original is GameObject ? root : (Object)map[original];
		}

		static void CloneTree(GameObject src, GameObject dst, Dictionary<object, object> map)
		{
			map[src] = dst;
			map[src.m_Transform] = dst.m_Transform;
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.hideFlags = src.hideFlags;
			dst.m_Placeholder = src.m_Placeholder;
			dst.m_Transform.localPosition = src.m_Transform.localPosition;
			dst.m_Transform.localRotation = src.m_Transform.localRotation;
			dst.m_Transform.localScale = src.m_Transform.localScale;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_GameObject = dst;
				if (c is Behaviour) ((Behaviour)n).m_Enabled = ((Behaviour)c).m_Enabled;
				dst.m_Components.Add(n);
				if (n is MonoBehaviour) { ((MonoBehaviour)n).m_Calls = CallsOf(n.GetType()); s_Behaviours.Add((MonoBehaviour)n); }
				map[c] = n;
			}
			foreach (Transform ch in src.m_Transform.m_Children)
			{
				if (ch.m_Destroyed) continue;
				GameObject d = new GameObject(ch.name);
				d.m_ActiveSelf = ch.gameObject.m_ActiveSelf;
				d.m_Transform.m_Parent = dst.m_Transform;
				dst.m_Transform.m_Children.Add(d.m_Transform);
				CloneTree(ch.gameObject, d, map);
			}
		}

		// Game scripts copy what the engine serializes (public or [SerializeField] fields of serializable types, [Serializable]
		// classes deep-copied); the stand-ins' own components copy all their state.
		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool stub = t.Assembly == typeof(EngineLoop).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (stub) f.SetValue(dst, Remap(f.GetValue(src), map));
					else if (Serialized(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
				}
			}
		}

		static bool Serialized(FieldInfo f)
		{
			return !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && SerializableType(f.FieldType);
		}

		static bool SerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && SerializableType(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && SerializableType(t.GetGenericArguments()[0]);
			return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract && !typeof(IEnumerable).IsAssignableFrom(t);
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			Type t = v.GetType();
			object n;
			if (v is Object) return map.TryGetValue(v, out n) ? n : v;
			if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Namespace == "UnityEngine") || depth > 8) return v;
			Array a = v as Array;
			if (a != null)
			{
				Array c = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) c.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return c;
			}
			if (v is IList)
			{
				IList c = (IList)Activator.CreateInstance(t);
				foreach (object o in (IList)v) c.Add(CopyValue(o, map, depth + 1));
				return c;
			}
			object copy;
			try { copy = Activator.CreateInstance(t, true); }
			catch (Exception) { return v; }
			for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
			return copy;
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			object n;
			if (map.TryGetValue(v, out n)) return n;
			Array a = v as Array;
			if (a != null && a.Rank == 1)
			{
				Array c = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) c.SetValue(Remap(a.GetValue(i), map), i);
				return c;
			}
			if (v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList c = (IList)Activator.CreateInstance(v.GetType());
				foreach (object o in (IList)v) c.Add(Remap(o, map));
				return c;
			}
			return v;
		}

		// ---- placeholders ----

		internal static GameObject NewPlaceholderChild(Transform parent, string name)
		{
			GameObject go = new GameObject(name);
			go.m_Placeholder = true;
			go.m_Transform.SetParent(parent, false);
			return go;
		}

		// A component added to a placeholder gets its empty engine-object fields filled with blank objects on new children, before Awake.
		// As the engine's serializer does, lists and arrays are never null and [Serializable] classes are made (and filled) too.
		static void FillPlaceholderFields(Component c)
		{
			// The budget of 2000 blank objects is reset only when no fill is already running, so
			// nested fills share it; a fill started three levels deep makes nothing.
			if (s_FillDepth == 0) s_FillBudget = 2000;
			if (s_FillDepth >= 3) return;
			s_FillDepth++;
			try { FillFields(c, c.GetType(), c.transform, 0); }
			finally { s_FillDepth--; }
		}

		// A field's blank object sits in a blank panel of its own, as the parts of a prefab sit in panels, so that the
		// scripts that hide a part's parent hide that part, not the whole window.
		static GameObject NewFieldObject(Transform parent, string name)
		{
			return NewPlaceholderChild(NewPlaceholderChild(parent, name + "Panel").transform, name);
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && t.IsSerializable && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray
				&& !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		static bool IsSerializableStruct(Type t)
		{
			return t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.IsSerializable && t.Assembly != typeof(EngineLoop).Assembly && !t.IsGenericType;
		}

		static void FillFields(object target, Type type, Transform parent, int nesting)
		{
			for (Type t = type; t != null && t.Assembly != typeof(EngineLoop).Assembly && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
					if ((ft.IsArray || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) && f.GetValue(target) == null)
						f.SetValue(target, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
					// An array of engine objects sized by the script gets a blank object in each empty slot.
					Array items = ft.IsArray ? f.GetValue(target) as Array : null;
					Type et = ft.IsArray ? ft.GetElementType() : null;
					if (items != null && (et == typeof(GameObject) || typeof(Component).IsAssignableFrom(et) && !et.IsAbstract))
						for (int i = 0; i < items.Length; i++)
						{
							if (Object.IsAlive(items.GetValue(i) as Object) || --s_FillBudget < 0) continue;
							GameObject item = NewFieldObject(parent, f.Name + i);
							items.SetValue(et == typeof(GameObject) ? (object)item : item.GetComponent(et), i);
						}
					if (items != null && nesting < 2 && (IsSerializableClass(et) || IsSerializableStruct(et)))
						for (int i = 0; i < items.Length; i++)
						{
							object item = items.GetValue(i) ?? Activator.CreateInstance(et, true);
							FillFields(item, et, parent, nesting + 1);
							items.SetValue(item, i);
						}
					if (nesting < 2 && IsSerializableClass(ft))
					{
						object inner = f.GetValue(target);
						if (inner == null) f.SetValue(target, inner = Activator.CreateInstance(ft, true));
						FillFields(inner, ft, parent, nesting + 1);
						continue;
					}
					if (ft != typeof(GameObject) && !(typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)) continue;
					// A field that already holds a live object keeps it; once the budget runs out,
					// the field stays null, as Unity leaves every unassigned reference.
					if (Object.IsAlive(f.GetValue(target) as Object) || --s_FillBudget < 0) continue;
					GameObject child = NewFieldObject(parent, f.Name);
					try { f.SetValue(target, ft == typeof(GameObject) ? (object)child : child.GetComponent(ft)); }
					catch (Exception e) { Debug.LogWarning("placeholder field " + t.Name + "." + f.Name + ": " + e.Message); }
				}
		}

		// ---- scenes, pause, quit, reset ----

		static string s_PendingLevel;
		internal static void RequestLoad(string level) { s_PendingLevel = level; }
		internal static AsyncOperation LoadAsync(string level)
		{
			AsyncOperation op = new AsyncOperation { m_Level = level };
			s_SceneOps.Add(op);
			return op;
		}
		internal static bool IsLoading { get { return s_PendingLevel != null || s_SceneOps.Count > 0; } }

		static void LoadSceneNow(string level, bool single)
		{
			if (single)
			{
				foreach (GameObject go in LiveObjects())
					if (go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad && !go.m_Asset) DestroyNow(go);
			}
			Application.s_LoadedLevelName = level;
			if (SceneLoader != null)
			{
				try { SceneLoader(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Live) Call(mb, mb.m_Calls.OnApplicationPause, paused);
		}

		internal static void RequestQuit() { s_QuitRequested = true; }
		public static void Quit()
		{
			if (HasQuit) return;
			HasQuit = true;
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Live) Call(mb, mb.m_Calls.OnApplicationQuit);
			foreach (GameObject go in LiveObjects())
				if (go.m_Transform.m_Parent == null) DestroyNow(go);
		}

		public static void Reset()
		{
			foreach (GameObject go in LiveObjects())
				if (go.m_Transform.m_Parent == null) DestroyNow(go);
			s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_Destroys.Clear(); s_SceneOps.Clear();
			s_PendingLevel = null; s_QuitRequested = false; HasQuit = false;
			Time.time = Time.deltaTime = Time.unscaledDeltaTime = Time.realtimeSinceStartup = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			// Seeds with 0, so every reset repeats the same random sequence; Unity picks a
			// different seed at each start.
			Random.InitState(0);
			Resources.ClearCache();
		}
	}

	public class MissingReferenceException : Exception { public MissingReferenceException(string message) : base(message) { } }
}
