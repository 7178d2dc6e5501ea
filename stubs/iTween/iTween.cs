// Stand-in for the iTween tweening library: the calls src/ makes (Hash, MoveTo, MoveBy, ScaleTo, ScaleFrom,
// RotateTo, ValueTo, ShakePosition, Stop). Each tween is a component on its object, moved each frame of the
// engine stand-in along its ease; "oncomplete"/"onupdate" call the named method on "...target" (default: the object).
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuint, easeInSine, easeOutSine, easeOutExpo, easeOutCirc, linear, easeInElastic, easeOutElastic }

	enum Kind { Move, Scale, Rotate, Value, Shake }

	Hashtable m_Args;
	Kind m_Kind;
	float m_Time, m_Delay, m_Elapsed;
	bool m_IsLocal;
	EaseType m_Ease = EaseType.easeOutExpo;
	Vector3 m_From, m_To;
	float m_FromValue, m_ToValue;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[((string)args[i]).ToLowerInvariant()] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, false, false); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, true, false); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, false, false); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, false, true); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate, false, false); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value, false, false); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, Kind.Shake, false, false); }

	public static void Stop(GameObject target)
	{
		if (target == null)
			return;
		foreach (iTween tween in target.GetComponents<iTween>())
			Destroy(tween);
	}

	static void Launch(GameObject target, Hashtable args, Kind kind, bool relative, bool from)
	{
		if (target == null)
			return;
		// Tweens already on the object keep running, so two of the same kind both write each
		// frame; iTween itself ends a running tween of the same kind when a new one starts.
		iTween tween = target.AddComponent<iTween>();
		tween.m_Args = args;
		tween.m_Kind = kind;
		tween.m_IsLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
		tween.m_Delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
		if (args.ContainsKey("easetype"))
			tween.m_Ease = (EaseType)args["easetype"];
		Transform t = target.transform;
		if (kind == Kind.Value)
		{
			// Only numbers work here: Convert.ToSingle throws for the Vector2, Vector3, Color or
			// Rect values that iTween's ValueTo also takes.
			tween.m_FromValue = Convert.ToSingle(args["from"]);
			tween.m_ToValue = Convert.ToSingle(args["to"]);
		}
		else if (kind != Kind.Shake)
		{
			Vector3 current = kind == Kind.Move ? (tween.m_IsLocal ? t.localPosition : t.position) : kind == Kind.Scale ? t.localScale : (tween.m_IsLocal ? t.localEulerAngles : t.eulerAngles);
			Vector3 end = current;
			if (args.ContainsKey("position"))
				end = args["position"] is Transform ? ((Transform)args["position"]).position : (Vector3)args["position"];
			if (args.ContainsKey("x")) end.x = relative ? current.x + Convert.ToSingle(args["x"]) : Convert.ToSingle(args["x"]);
			if (args.ContainsKey("y")) end.y = relative ? current.y + Convert.ToSingle(args["y"]) : Convert.ToSingle(args["y"]);
			if (args.ContainsKey("z")) end.z = relative ? current.z + Convert.ToSingle(args["z"]) : Convert.ToSingle(args["z"]);
			tween.m_From = from ? end : current;
			tween.m_To = from ? current : end;
			if (from)
				t.localScale = end;
		}
		else
		{
			tween.m_From = tween.m_IsLocal ? t.localPosition : t.position;
			tween.m_To = args.ContainsKey("amount") ? (Vector3)args["amount"] : Vector3.zero;
		}
		if (args.ContainsKey("speed") && kind != Kind.Value)
			tween.m_Time = Vector3.Distance(tween.m_From, tween.m_To) / Convert.ToSingle(args["speed"]);
		else
			tween.m_Time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
	}

	void Update()
	{
		m_Elapsed += Time.deltaTime;
		if (m_Elapsed < m_Delay)
			return;
		float linear = m_Time <= 0f ? 1f : Mathf.Clamp01((m_Elapsed - m_Delay) / m_Time);
		float eased = Ease(m_Ease, linear);
		Transform t = transform;
		switch (m_Kind)
		{
			case Kind.Move:
				Vector3 p = m_From + (m_To - m_From) * eased;
				if (m_IsLocal) t.localPosition = p; else t.position = p;
				break;
			case Kind.Scale:
				t.localScale = m_From + (m_To - m_From) * eased;
				break;
			case Kind.Rotate:
				// Euler angles are blended directly, so going from 350 to 10 degrees turns back
				// through 340 degrees; iTween's RotateTo takes the shorter way round.
				Vector3 r = m_From + (m_To - m_From) * eased;
				if (m_IsLocal) t.localEulerAngles = r; else t.eulerAngles = r;
				break;
			case Kind.Value:
				// Only a Value tween calls onupdate here; iTween calls it each frame for every
				// kind of tween.
				Callback("onupdate", m_FromValue + (m_ToValue - m_FromValue) * eased);
				break;
			case Kind.Shake:
				Vector3 offset = linear < 1f ? Vector3.Scale(UnityEngine.Random.insideUnitSphere, m_To) * (1f - linear) : Vector3.zero;
				if (m_IsLocal) t.localPosition = m_From + offset; else t.position = m_From + offset;
				break;
		}
		// Keys such as looptype are never read, so each tween runs once; iTween can loop or
		// ping-pong a tween.
		if (linear >= 1f)
		{
			Destroy(this);
			Callback("oncomplete", m_Args.ContainsKey("oncompleteparams") ? m_Args["oncompleteparams"] : null);
		}
	}

	// Calls the method named by args[key] on the components of args[key + "target"] (or this object).
	void Callback(string key, object value)
	{
		if (!m_Args.ContainsKey(key))
			return;
		GameObject target = m_Args.ContainsKey(key + "target") ? (GameObject)m_Args[key + "target"] : gameObject;
		if (target == null)
			return;
		string name = (string)m_Args[key];
		foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
		{
			// Like a message sent by name: the overload that takes one value, else the one that takes none.
			MethodInfo method = null;
			foreach (MethodInfo m in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (m.Name == name && m.GetParameters().Length <= 1 && (method == null || m.GetParameters().Length == 1))
					method = m;
			if (method == null)
				continue;
			ParameterInfo[] info = method.GetParameters();
			object[] parms = info.Length == 0 ? null : new object[] { value is IConvertible ? Convert.ChangeType(value, info[0].ParameterType) : value };
			method.Invoke(behaviour, parms);
		}
	}

	static float Ease(EaseType type, float t)
	{
		const float halfPi = Mathf.PI / 2f;
		switch (type)
		{
			case EaseType.linear: return t;
			case EaseType.easeOutQuad: return -t * (t - 2f);
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: t -= 1f; return t * t * t + 1f;
			case EaseType.easeInOutCubic: t *= 2f; if (t < 1f) return 0.5f * t * t * t; t -= 2f; return 0.5f * (t * t * t + 2f);
			case EaseType.easeInQuart: return t * t * t * t;
			case EaseType.easeOutQuart: t -= 1f; return -(t * t * t * t - 1f);
			case EaseType.easeInOutQuint: t *= 2f; if (t < 1f) return 0.5f * t * t * t * t * t; t -= 2f; return 0.5f * (t * t * t * t * t + 2f);
			case EaseType.easeInSine: return 1f - Mathf.Cos(t * halfPi);
			case EaseType.easeOutSine: return Mathf.Sin(t * halfPi);
			case EaseType.easeOutCirc: t -= 1f; return Mathf.Sqrt(1f - t * t);
			case EaseType.easeInElastic:
				if (t <= 0f || t >= 1f) return t;
				return -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * (2f * Mathf.PI) / 0.3f);
			case EaseType.easeOutElastic:
				if (t <= 0f || t >= 1f) return t;
				return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f) + 1f;
			default: // easeOutExpo, iTween's default
				return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		}
	}
}
