// Stand-in for DOTween (DG.Tweening): the chained settings and callbacks (TweenSettingsExtensions),
// the tween controls (TweenExtensions) and the DO... shortcuts on Transform (ShortcutExtensions).
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.overshoot = 1.70158f; t.period = 0f; return t; }
		public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween { t.ease = ease; t.overshoot = amplitude; t.period = period; return t; }
		public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween { t.ease = Ease.INTERNAL_Custom; t.curve = animCurve; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			if (t.started) return t;
			t.loops = loops == 0 ? 1 : loops; t.loopType = loopType;
			return t;
		}
		public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.delay = delay; return t; }
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
		public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { if (!t.started) t.speedBased = isSpeedBased; return t; }
		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { if (!t.started) t.relative = isRelative; return t; }
		public static T SetAs<T>(this T t, TweenParams tweenParams) where T : Tween
		{
			t.id = tweenParams.id; t.onComplete = tweenParams.onComplete; t.unscaled = tweenParams.unscaled;
			return t;
		}
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }

		// The colour tween moves all four channels unless alphaOnly is set.
		public static Tweener SetOptions(this TweenerCore<Color> t, bool alphaOnly) { t.plug = alphaOnly ? Plug.Alpha : Plug.Color; return t; }

		// Jumps the target to the given value now and tweens it back to where it was.
		public static TweenerCore<T> From<T>(this TweenerCore<T> t, bool isRelative = false)
		{
			if (t.started) return t;
			t.started = true;
			T current = t.getter();
			t.startValue = isRelative ? t.plug.Add(current, t.endValue) : t.endValue;
			t.endValue = current;
			t.changeValue = t.plug.Sub(current, t.startValue);
			if (t.speedBased) t.duration = t.duration > 0f ? t.plug.Length(t.changeValue) / t.duration : 0f;
			t.setter(t.startValue);
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t) { s.DoAppend(t); return s; }
		public static Sequence Join(this Sequence s, Tween t) { s.DoJoin(t); return s; }
		public static Sequence AppendInterval(this Sequence s, float interval) { s.Add(s.duration + interval, null, null); return s; }
		public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.Add(s.duration, null, callback); return s; }
		public static Sequence PrependInterval(this Sequence s, float interval) { s.Prepend(interval); return s; }
	}

	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false) { t.DoKill(complete); }
		public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }
	}

	public static class ShortcutExtensions
	{
		static TweenerCore<T> Make<T>(Component target, DG.Tweening.Core.DOGetter<T> getter, DG.Tweening.Core.DOSetter<T> setter, T end, float duration, Plug<T> plug)
		{
			TweenerCore<T> t = new TweenerCore<T>(getter, setter, end, duration, plug);
			t.target = target;
			return DOTween.Make(t);
		}

		static Vector3 Snap(Vector3 v, bool snapping) { return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v; }
		static float Snap(float v, bool snapping) { return snapping ? Mathf.Round(v) : v; }

		public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{ return Make(target, () => target.position, v => target.position = Snap(v, snapping), endValue, duration, Plug.Vector3); }

		public static TweenerCore<Vector3> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{ return Make(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration, Plug.Vector3); }

		public static TweenerCore<float> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Make(target, () => target.localPosition.x, x =>
			{
				Vector3 p = target.localPosition; p.x = Snap(x, snapping); target.localPosition = p;
			}, endValue, duration, Plug.Float);
		}

		public static TweenerCore<float> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Make(target, () => target.localPosition.y, y =>
			{
				Vector3 p = target.localPosition; p.y = Snap(y, snapping); target.localPosition = p;
			}, endValue, duration, Plug.Float);
		}

		public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
		{ return Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Plug.Vector3); }

		public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration)
		{ return DOScale(target, new Vector3(endValue, endValue, endValue), duration); }

		public static TweenerCore<float> DOScaleX(this Transform target, float endValue, float duration)
		{
			return Make(target, () => target.localScale.x, x => { Vector3 s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration, Plug.Float);
		}

		public static TweenerCore<float> DOScaleY(this Transform target, float endValue, float duration)
		{
			return Make(target, () => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration, Plug.Float);
		}

		public static TweenerCore<Vector3> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			if (mode == RotateMode.LocalAxisAdd)
			{
				// The euler value added about the local axes, on top of the rotation at start.
				Quaternion baseRot = Quaternion.identity;
				return Make(target, () => { baseRot = target.localRotation; return Vector3.zero; },
					v => target.localRotation = baseRot * Quaternion.Euler(v), endValue, duration, Plug.Vector3);
			}
			TweenerCore<Vector3> t = Make(target, () => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v), endValue, duration, Plug.Vector3);
			// Fast takes the shorter way round on each axis, so a whole turn is no turn at all.
			t.onStartup = c => c.changeValue = new Vector3(Shortest(c.changeValue.x), Shortest(c.changeValue.y), Shortest(c.changeValue.z));
			return t;
		}

		static float Shortest(float d)
		{
			float a = d > 0f ? d : -d;
			return a > 180f ? (d > 0f ? -(360f - a) : 360f - a) : d;
		}

		// Shakes the local position around where it was, vibrato shakes a second, then returns there.
		public static TweenerCore<float> DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			// This stub ignores randomness, unlike DOTween, where it limits how far each shake's
			// direction may turn from the last. Here each offset is drawn on its own within the
			// strength box. For example, vibrato 10 over 0.5 s gives n = 5 points.
			int n = Mathf.Max(2, (int)(vibrato * duration));
			Vector3[] offsets = new Vector3[n + 1];
			for (int i = 1; i < n; i++)
			{
				float f = fadeOut ? 1f - (float)i / n : 1f;
				offsets[i] = Vector3.Scale(strength, new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f))) * f;
			}
			Vector3 origin = Vector3.zero;
			TweenerCore<float> t = Make(target, () => { origin = target.localPosition; return 0f; }, p =>
			{
				float x = Mathf.Clamp01(p) * n;
				int i = Mathf.Min((int)x, n - 1);
				target.localPosition = Snap(origin + Vector3.Lerp(offsets[i], offsets[i + 1], x - i), snapping);
			}, 1f, duration, Plug.Float);
			t.ease = Ease.Linear;
			return t;
		}

		public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
		public static int DOPause(this Component target) { return DOTween.Pause(target); }
		public static int DOPlay(this Component target) { return DOTween.Play(target); }
	}
}
