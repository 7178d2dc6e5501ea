// Stand-in for DOTween (DG.Tweening): the DOTween entry class, its enums, delegates and TweenParams,
// and the hidden component that advances every live tween once a frame.
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease { Linear = 1, InSine = 2, OutSine = 3, InOutSine = 4, OutQuad = 6, InCubic = 8, OutCubic = 9, InQuart = 11, OutQuart = 12, InOutQuint = 16, InElastic = 23, OutElastic = 24, InBack = 26, INTERNAL_Custom = 37 }
	public enum LoopType { Restart, Yoyo, Incremental }
	public enum RotateMode { Fast, LocalAxisAdd = 3 }
	public enum LogBehaviour { Default, Verbose, ErrorsOnly }

	public class TweenParams
	{
		internal object id;
		internal TweenCallback onComplete;
		internal bool unscaled;
		public TweenParams SetId(object id) { this.id = id; return this; }
		public TweenParams OnComplete(TweenCallback action) { onComplete = action; return this; }
		public TweenParams SetUpdate(bool isIndependentUpdate) { unscaled = isIndependentUpdate; return this; }
	}

	public static class DOTween
	{
		internal static readonly List<Tween> s_Tweens = new List<Tween>();
		static DOTweenComponent s_Runner;

		/// <summary>
		/// This stub ignores all three arguments and only creates the runner, unlike DOTween, which
		/// applies the recycling, safe-mode and log settings. Whatever useSafeMode says, Step here
		/// always drops a tween that throws.
		/// </summary>
		public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour) { EnsureRunner(); }

		internal static void Add(Tween t)
		{
			EnsureRunner();
			s_Tweens.Add(t);
		}

		static void EnsureRunner()
		{
			if (s_Runner != null) return;
			GameObject go = new GameObject("[DOTween]");
			go.hideFlags = HideFlags.HideAndDontSave;
			Object.DontDestroyOnLoad(go);
			s_Runner = go.AddComponent<DOTweenComponent>();
		}

		public static Sequence Sequence() { Sequence s = new Sequence(); Add(s); return s; }

		public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{ return Make(new TweenerCore<float>(getter, setter, endValue, duration, Plug.Float)); }
		public static TweenerCore<Color> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{ return Make(new TweenerCore<Color>(getter, setter, endValue, duration, Plug.Color)); }
		public static TweenerCore<float> To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{ return Make(new TweenerCore<float>(() => startValue, setter, endValue, duration, Plug.Float)); }
		// Only the alpha moves; the colour's other channels stay as they were when the tween started.
		public static TweenerCore<Color> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
		{ return Make(new TweenerCore<Color>(getter, setter, new Color(0f, 0f, 0f, endValue), duration, Plug.Alpha)); }

		internal static T Make<T>(T t) where T : Tween { Add(t); return t; }

		public static int Kill(object targetOrId, bool complete = false)
		{
			int n = 0;
			foreach (Tween t in s_Tweens.ToArray())
				if (t.active && (ReferenceEquals(t.target, targetOrId) || (t.id != null && t.id.Equals(targetOrId)))) { t.DoKill(complete); n++; }
			return n;
		}

		internal static int Pause(object target) { return SetPlaying(target, false); }
		internal static int Play(object target) { return SetPlaying(target, true); }

		static int SetPlaying(object target, bool playing)
		{
			int n = 0;
			foreach (Tween t in s_Tweens)
				if (t.active && ReferenceEquals(t.target, target)) { t.playing = playing; n++; }
			return n;
		}

		/// <summary>
		/// With no tween playing, this stub returns an empty list, unlike DOTween, which returns
		/// null.
		/// </summary>
		public static List<Tween> PlayingTweens(List<Tween> fillableList = null)
		{
			List<Tween> list = fillableList ?? new List<Tween>();
			list.Clear();
			foreach (Tween t in s_Tweens) if (t.active && t.playing) list.Add(t);
			return list;
		}

		internal static void Step()
		{
			foreach (Tween t in s_Tweens.ToArray())
			{
				if (!t.active) continue;
				if (t.target is Object uo && uo == null) { t.active = false; continue; }
				try { t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime); }
				catch (System.Exception e)
				{
					// Safe mode: a tween whose target has gone is dropped instead of breaking the loop.
					Debug.LogWarning("DOTween: tween killed after an error: " + e.Message);
					t.active = false;
				}
			}
			s_Tweens.RemoveAll(t => !t.active);
		}
	}

	internal sealed class DOTweenComponent : MonoBehaviour
	{
		void Update() { DOTween.Step(); }
	}
}
