// Stand-in for DOTween (DG.Tweening): Tween, Tweener, Sequence and the typed tweener core that
// interpolates a value through its getter and setter along an ease, with loops, delay and callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
	public abstract class Tween
	{
		internal object target, id;
		internal float duration, delay, delayDone, elapsed;
		internal int loops = 1, renderedLoop = -1;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal float overshoot = 1.70158f, period;
		internal AnimationCurve curve;
		internal bool active = true, playing = true, started, unscaled, speedBased, relative, completeFired;
		internal bool nested;
		internal TweenCallback onComplete, onKill;

		internal float FullDuration { get { return duration * (loops < 0 ? 1 : loops); } }

		internal virtual void Startup() { }
		internal abstract void Render(int loop, float t);

		// Puts the tween at a time of its own timeline; true once the last loop is over.
		internal bool Goto(float time)
		{
			if (!started) { started = true; Startup(); }
			bool end = loops >= 0 && time >= FullDuration;
			int k = end || duration <= 0f ? Math.Max(loops, 1) - 1 : (int)(time / duration);
			// A loop that was passed over is first played to its end, so nothing in it is skipped.
			if (k > renderedLoop && renderedLoop >= 0) Render(renderedLoop, 1f);
			renderedLoop = k;
			Render(k, end || duration <= 0f ? 1f : (time - k * duration) / duration);
			return end || (duration <= 0f && loops >= 0);
		}

		internal void Advance(float dt)
		{
			if (!playing) return;
			if (delayDone < delay)
			{
				delayDone += dt;
				if (delayDone < delay) return;
				dt = delayDone - delay;
			}
			elapsed += dt;
			if (Goto(elapsed)) { FireComplete(); DoKill(false); }
		}

		internal void FireComplete()
		{
			if (completeFired) return;
			completeFired = true;
			if (onComplete != null) onComplete();
		}

		internal virtual void DoKill(bool complete)
		{
			if (!active) return;
			if (complete && loops >= 0) { Goto(FullDuration); FireComplete(); }
			active = false;
			if (onKill != null) onKill();
		}

		internal float Evaluate(float t)
		{
			const float PI = (float)Math.PI;
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - (float)Math.Cos(t * PI / 2f);
				case Ease.OutSine: return (float)Math.Sin(t * PI / 2f);
				case Ease.InOutSine: return -0.5f * ((float)Math.Cos(PI * t) - 1f);
				case Ease.OutQuad: return -t * (t - 2f);
				case Ease.InCubic: return t * t * t;
				case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
				case Ease.InQuart: return t * t * t * t;
				case Ease.OutQuart: t -= 1f; return -(t * t * t * t - 1f);
				case Ease.InOutQuint:
					t *= 2f;
					if (t < 1f) return 0.5f * t * t * t * t * t;
					t -= 2f; return 0.5f * (t * t * t * t * t + 2f);
				case Ease.InBack: return t * t * ((overshoot + 1f) * t - overshoot);
				case Ease.InElastic:
				case Ease.OutElastic:
				{
					if (t <= 0f) return 0f;
					if (t >= 1f) return 1f;
					float p = period == 0f ? 0.3f : period / Math.Max(duration, 1e-6f), a = overshoot, s;
					if (a < 1f) { a = 1f; s = p / 4f; }
					else s = p / (2f * PI) * (float)Math.Asin(1f / a);
					if (ease == Ease.InElastic)
					{
						t -= 1f;
						return -(a * (float)Math.Pow(2, 10f * t) * (float)Math.Sin((t - s) * (2f * PI) / p));
					}
					return a * (float)Math.Pow(2, -10f * t) * (float)Math.Sin((t - s) * (2f * PI) / p) + 1f;
				}
				case Ease.INTERNAL_Custom: return curve != null ? curve.Evaluate(t) : t;
				// Every ease not handled above, such as InQuad, InOutQuad, OutBack, InOutElastic
				// and the bounce eases, falls through to this default and runs linear in this
				// stub. DOTween instead gives each of those eases its own curve.
				default: return t;
			}
		}
	}

	public abstract class Tweener : Tween { }

	// The arithmetic a tweener needs for one value type.
	internal abstract class Plug<T>
	{
		public abstract T Add(T a, T b);
		public abstract T Sub(T a, T b);
		public abstract T Mul(T a, float f);
		public virtual float Length(T a) { return 0f; }
	}

	internal static class Plug
	{
		public static readonly Plug<float> Float = new FloatPlug();
		public static readonly Plug<Vector3> Vector3 = new Vector3Plug();
		public static readonly Plug<Color> Color = new ColorPlug(false);
		public static readonly Plug<Color> Alpha = new ColorPlug(true);

		sealed class FloatPlug : Plug<float>
		{
			public override float Add(float a, float b) { return a + b; }
			public override float Sub(float a, float b) { return a - b; }
			public override float Mul(float a, float f) { return a * f; }
			public override float Length(float a) { return Math.Abs(a); }
		}
		sealed class Vector3Plug : Plug<UnityEngine.Vector3>
		{
			public override UnityEngine.Vector3 Add(UnityEngine.Vector3 a, UnityEngine.Vector3 b) { return a + b; }
			public override UnityEngine.Vector3 Sub(UnityEngine.Vector3 a, UnityEngine.Vector3 b) { return a - b; }
			public override UnityEngine.Vector3 Mul(UnityEngine.Vector3 a, float f) { return a * f; }
			public override float Length(UnityEngine.Vector3 a) { return a.magnitude; }
		}
		sealed class ColorPlug : Plug<UnityEngine.Color>
		{
			readonly bool alphaOnly;
			public ColorPlug(bool alphaOnly) { this.alphaOnly = alphaOnly; }
			public override UnityEngine.Color Add(UnityEngine.Color a, UnityEngine.Color b) { return new UnityEngine.Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
			public override UnityEngine.Color Sub(UnityEngine.Color a, UnityEngine.Color b)
			{
				return alphaOnly ? new UnityEngine.Color(0f, 0f, 0f, a.a - b.a) : new UnityEngine.Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
			}
			public override UnityEngine.Color Mul(UnityEngine.Color a, float f) { return new UnityEngine.Color(a.r * f, a.g * f, a.b * f, a.a * f); }
		}
	}

	public sealed class TweenerCore<T> : Tweener
	{
		internal readonly DOGetter<T> getter;
		internal readonly DOSetter<T> setter;
		internal Plug<T> plug;
		internal T startValue, endValue, changeValue;
		internal Action<TweenerCore<T>> onStartup;

		internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Plug<T> plug)
		{
			this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration; this.plug = plug;
		}

		internal override void Startup()
		{
			startValue = getter();
			if (relative) endValue = plug.Add(startValue, endValue);
			changeValue = plug.Sub(endValue, startValue);
			if (onStartup != null) onStartup(this);
			// A speed-based tween was given units per second; its duration follows from the distance.
			if (speedBased) duration = duration > 0f ? plug.Length(changeValue) / duration : 0f;
		}

		internal override void Render(int loop, float t)
		{
			if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
			T from = loopType == LoopType.Incremental ? plug.Add(startValue, plug.Mul(changeValue, loop)) : startValue;
			setter(plug.Add(from, plug.Mul(changeValue, Evaluate(t))));
		}
	}

	public sealed class Sequence : Tween
	{
		sealed class Item { public float start; public Tween tween; public TweenCallback callback; }
		readonly List<Item> items = new List<Item>();
		float lastStart, prevTime = -1f;
		int lastLoop = -1;

		internal Sequence() { ease = Ease.Linear; }

		internal void Add(float start, Tween t, TweenCallback cb)
		{
			if (t != null)
			{
				t.nested = true;
				DOTween.s_Tweens.Remove(t);
				duration = Math.Max(duration, start + t.FullDuration);
			}
			else duration = Math.Max(duration, start);
			if (t != null || cb != null) items.Add(new Item { start = start, tween = t, callback = cb });
		}

		internal void DoAppend(Tween t) { lastStart = duration; Add(duration, t, null); }
		internal void DoJoin(Tween t) { Add(lastStart, t, null); }
		internal void Prepend(float interval)
		{
			foreach (Item i in items) i.start += interval;
			duration += interval; lastStart += interval;
		}

		internal override void Render(int loop, float t)
		{
			if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
			float time = Evaluate(t) * duration;
			if (loop != lastLoop)
			{
				// A new loop rewinds the nested tweens to their start, last first.
				if (lastLoop >= 0)
					for (int i = items.Count - 1; i >= 0; i--)
						if (items[i].tween != null && items[i].tween.started) { items[i].tween.Goto(0f); items[i].tween.completeFired = false; }
				lastLoop = loop; prevTime = -1f;
			}
			foreach (Item i in items.ToArray())
			{
				if (!active) return;
				if (i.callback != null) { if (prevTime < i.start && i.start <= time) i.callback(); }
				else if (time >= i.start && i.tween.active && i.tween.Goto(time - i.start)) i.tween.FireComplete();
			}
			prevTime = time;
		}

		internal override void DoKill(bool complete)
		{
			base.DoKill(complete);
			foreach (Item i in items) if (i.tween != null) i.tween.active = false;
		}
	}
}
