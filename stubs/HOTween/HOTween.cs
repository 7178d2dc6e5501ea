// Stand-in for HOTween (Holoville.HOTween): HOTween.To with TweenParms, tweening a property or field
// of the target found by name (float, Vector3, Color, Quaternion, or a Vector3 path), with delay,
// loops, ease and OnComplete; a hidden component advances the tweens once a frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween.Core
{
	/// <summary>
	/// Tweens named properties or fields of a target found by reflection: HOTween.To records a
	/// Tweener and creates one hidden runner object whose Update calls Step each frame. Each
	/// Tweener waits out its delay, reads its start values on the first step it is advanced, then
	/// eases and writes new values until its loops end, when it goes inactive, runs its callbacks
	/// and is dropped from the list.
	/// </summary>
	public static class TweenDelegate
	{
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
	}
}

namespace Holoville.HOTween.Plugins
{
	public class PlugVector3Path
	{
		internal readonly Vector3[] path;
		/// <summary>
		/// The path type is ignored: Tweener walks the points along straight segments by distance,
		/// whereas HOTween's Curved type runs a smooth curve through them.
		/// </summary>
		public PlugVector3Path(Vector3[] p_path, PathType p_type) { path = p_path; }
	}
}

namespace Holoville.HOTween
{
	/// <summary>
	/// Only five of HOTween's ease types exist here, and EaseType.AnimationCurve eases as
	/// EaseOutQuad in this stub, where HOTween would follow a given AnimationCurve.
	/// </summary>
	public enum EaseType { Linear = 0, EaseOutQuad = 5, EaseInOutQuad = 6, EaseInQuart = 10, AnimationCurve = 31 }
	public enum LoopType { Restart, Yoyo, Incremental }
	public enum PathType { Curved, Linear }

	public class TweenEvent
	{
		public object parms { get; internal set; }
		public Tweener tween { get; internal set; }
	}

	public class TweenParms
	{
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal string id;
		internal float delay;
		internal int loops = 1;
		internal LoopType loopType;
		internal EaseType ease = EaseType.EaseOutQuad;
		internal TweenDelegate.TweenCallback onComplete;
		internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
		internal object[] onCompleteParms;

		public TweenParms Prop(string p_propName, object p_endVal) { props.Add(new KeyValuePair<string, object>(p_propName, p_endVal)); return this; }
		public TweenParms Id(string p_id) { id = p_id; return this; }
		public TweenParms Delay(float p_delay) { delay = p_delay; return this; }
		public TweenParms Ease(EaseType p_easeType) { ease = p_easeType; return this; }
		public TweenParms Loops(int p_loops, LoopType p_loopType) { loops = p_loops; loopType = p_loopType; return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallback p_function) { onComplete = p_function; return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms)
		{
			onCompleteWParms = p_function; onCompleteParms = p_funcParms; return this;
		}
	}

	public class Tweener
	{
		sealed class Prop
		{
			public MemberInfo member;
			public object end;
			public float[] from, change;
			public Vector3[] points;
			public float[] lengths;
		}

		internal readonly object target;
		internal readonly TweenParms parms;
		readonly float duration;
		readonly List<Prop> props = new List<Prop>();
		float delayDone, elapsed;
		internal bool active = true, paused, started;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			this.target = target; this.duration = duration; this.parms = parms;
			foreach (KeyValuePair<string, object> p in parms.props)
			{
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				MemberInfo m = null;
				for (Type ty = target.GetType(); ty != null && m == null; ty = ty.BaseType)
					m = (MemberInfo)ty.GetProperty(p.Key, flags) ?? ty.GetField(p.Key, flags);
				if (m == null) Debug.LogError("HOTween: " + target.GetType().Name + " has no property or field named " + p.Key);
				else props.Add(new Prop { member = m, end = p.Value });
			}
		}

		public void Play() { paused = false; }

		internal void Restart() { elapsed = 0f; delayDone = parms.delay; paused = false; if (started) Render(0f); }

		object Get(MemberInfo m) { return m is PropertyInfo ? ((PropertyInfo)m).GetValue(target, null) : ((FieldInfo)m).GetValue(target); }
		void Set(MemberInfo m, object v) { if (m is PropertyInfo) ((PropertyInfo)m).SetValue(target, v, null); else ((FieldInfo)m).SetValue(target, v); }

		// Values become float arrays: a float, the xyz of a Vector3, the rgba of a Color, the euler angles of a Quaternion.
		static float[] Floats(object v)
		{
			if (v is float) return new[] { (float)v };
			if (v is Vector3) { Vector3 a = (Vector3)v; return new[] { a.x, a.y, a.z }; }
			if (v is Color) { Color c = (Color)v; return new[] { c.r, c.g, c.b, c.a }; }
			if (v is Quaternion) { Vector3 e = ((Quaternion)v).eulerAngles; return new[] { e.x, e.y, e.z }; }
			throw new NotSupportedException("HOTween: cannot tween a " + v.GetType().Name);
		}

		static object Value(Type type, float[] f)
		{
			if (type == typeof(float)) return f[0];
			if (type == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
			if (type == typeof(Color)) return new Color(f[0], f[1], f[2], f[3]);
			return Quaternion.Euler(f[0], f[1], f[2]);
		}

		void Startup()
		{
			started = true;
			foreach (Prop p in props)
			{
				object cur = Get(p.member);
				PlugVector3Path path = p.end as PlugVector3Path;
				if (path != null)
				{
					// The path starts where the target is now and runs through the given points.
					p.points = new Vector3[path.path.Length + 1];
					p.points[0] = (Vector3)cur;
					Array.Copy(path.path, 0, p.points, 1, path.path.Length);
					p.lengths = new float[p.points.Length];
					for (int i = 1; i < p.points.Length; i++) p.lengths[i] = p.lengths[i - 1] + Vector3.Distance(p.points[i - 1], p.points[i]);
					continue;
				}
				p.from = Floats(cur);
				float[] end = Floats(p.end);
				p.change = new float[end.Length];
				for (int i = 0; i < end.Length; i++) p.change[i] = end[i] - p.from[i];
			}
		}

		void Render(float t)
		{
			foreach (Prop p in props)
			{
				Type type = p.member is PropertyInfo ? ((PropertyInfo)p.member).PropertyType : ((FieldInfo)p.member).FieldType;
				if (p.points != null) { Set(p.member, PathPoint(p, t)); continue; }
				int loop = parms.loopType == LoopType.Incremental ? Math.Max(0, (int)(elapsed / duration)) : 0;
				float[] v = new float[p.from.Length];
				for (int i = 0; i < v.Length; i++) v[i] = p.from[i] + p.change[i] * (loop + t);
				Set(p.member, Value(type, v));
			}
		}

		static Vector3 PathPoint(Prop p, float t)
		{
			float total = p.lengths[p.lengths.Length - 1], d = total * t;
			for (int i = 1; i < p.points.Length; i++)
				if (d <= p.lengths[i] || i == p.points.Length - 1)
				{
					float seg = p.lengths[i] - p.lengths[i - 1];
					return Vector3.Lerp(p.points[i - 1], p.points[i], seg > 0f ? (d - p.lengths[i - 1]) / seg : 1f);
				}
			return p.points[p.points.Length - 1];
		}

		float Ease(float t)
		{
			switch (parms.ease)
			{
				case EaseType.Linear: return t;
				case EaseType.EaseInQuart: return t * t * t * t;
				case EaseType.EaseInOutQuad: t *= 2f; return t < 1f ? 0.5f * t * t : -0.5f * ((t - 1f) * (t - 3f) - 1f);
				default: return -t * (t - 2f);
			}
		}

		internal void Advance(float dt)
		{
			if (paused) return;
			if (delayDone < parms.delay)
			{
				delayDone += dt;
				if (delayDone < parms.delay) return;
				dt = delayDone - parms.delay;
			}
			if (!started) Startup();
			elapsed += dt;
			bool end = duration <= 0f || (parms.loops >= 0 && elapsed >= duration * parms.loops);
			float t;
			if (end) { elapsed = duration * Math.Max(parms.loops - 1, 0); t = 1f; if (parms.loopType == LoopType.Yoyo && parms.loops % 2 == 0) t = 0f; }
			else
			{
				int k = (int)(elapsed / duration);
				t = (elapsed - k * duration) / duration;
				if (parms.loopType == LoopType.Yoyo && k % 2 == 1) t = 1f - t;
			}
			Render(Ease(t));
			if (!end) return;
			active = false;
			if (parms.onComplete != null) parms.onComplete();
			if (parms.onCompleteWParms != null) parms.onCompleteWParms(new TweenEvent { parms = parms.onCompleteParms, tween = this });
		}
	}

	public static class HOTween
	{
		static readonly List<Tweener> s_Tweens = new List<Tweener>();
		static HOTweenRunner s_Runner;

		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			if (s_Runner == null)
			{
				GameObject go = new GameObject("HOTween");
				UnityEngine.Object.DontDestroyOnLoad(go);
				s_Runner = go.AddComponent<HOTweenRunner>();
			}
			Tweener t = new Tweener(p_target, p_duration, p_parms);
			s_Tweens.Add(t);
			return t;
		}

		static int Each(Predicate<Tweener> match, Action<Tweener> act)
		{
			int n = 0;
			foreach (Tweener t in s_Tweens.ToArray()) if (t.active && match(t)) { act(t); n++; }
			return n;
		}

		public static int Kill() { return Each(t => true, t => t.active = false); }
		public static int Kill(Tweener p_tweener) { return Each(t => t == p_tweener, t => t.active = false); }
		public static int Kill(string p_id) { return Each(t => t.parms.id == p_id, t => t.active = false); }
		public static int Kill(object p_target) { return Each(t => ReferenceEquals(t.target, p_target), t => t.active = false); }
		public static int Pause(string p_id) { return Each(t => t.parms.id == p_id, t => t.paused = true); }
		public static int Restart(string p_id) { return Each(t => t.parms.id == p_id, t => t.Restart()); }
		public static bool IsTweening(string p_id) { return Each(t => t.parms.id == p_id && !t.paused, t => { }) > 0; }

		internal static void Step()
		{
			foreach (Tweener t in s_Tweens.ToArray())
			{
				if (!t.active) continue;
				if (t.target is UnityEngine.Object uo && uo == null) { t.active = false; continue; }
				try { t.Advance(Time.deltaTime); }
				catch (Exception e) { Debug.LogWarning("HOTween: tween killed after an error: " + e.Message); t.active = false; }
			}
			s_Tweens.RemoveAll(t => !t.active);
		}
	}

	internal sealed class HOTweenRunner : MonoBehaviour
	{
		void Update() { HOTween.Step(); }
	}
}

// The HOTween visual editor's component and its saved tween data, as the screens read them.
public class HOTweenComponent : MonoBehaviour
{
	public List<HOTweenManager.HOTweenData> tweenDatas = new List<HOTweenManager.HOTweenData>();
	[NonSerialized] public List<Holoville.HOTween.Tweener> generatedTweeners = new List<Holoville.HOTween.Tweener>();
}

public class HOTweenManager
{
	[Serializable]
	public class HOTweenData
	{
		public string id;
		public Holoville.HOTween.EaseType easeType;
		public AnimationCurve animationCurve;
	}
}
