// Stand-in for the 2D Toolkit (tk2d) UI: tk2dUIItem, the touchable button with its events, the project's
// drag/drop events and global button lock; tk2dUICamera, tk2dUIAudioManager, tk2dUITweenItem; and the handler
// table that all the tk2d stand-ins keep their events in.
// Nothing is drawn or raycast; SimulateClick() raises a touch's events so a test can press a button.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	static bool s_Locked;
	bool m_IgnoreLock;

	public event Action OnClick { add { tk2dHandlers.Add(this, value); } remove { tk2dHandlers.Remove(this, value); } }
	public event Action<tk2dUIItem> OnDownUIItem { add { tk2dHandlers.Add(this, value); } remove { tk2dHandlers.Remove(this, value); } }
	public event Action<tk2dUIItem> OnClickUIItem { add { tk2dHandlers.Add(this, value); } remove { tk2dHandlers.Remove(this, value); } }
	public event Action<tk2dUIItem> OnReleaseUIItem { add { tk2dHandlers.Add(this, value); } remove { tk2dHandlers.Remove(this, value); } }
	public event Action<tk2dUIItem> OnDragUIItem { add { tk2dHandlers.Add(this, value); } remove { tk2dHandlers.Remove(this, value); } }
	public event Action<tk2dUIItem> OnDropUIItem { add { tk2dHandlers.Add(this, value); } remove { tk2dHandlers.Remove(this, value); } }

	// While locked, only items given SetIgnoreLock(true) take touches.
	public static void SetLockButton(bool locked) { s_Locked = locked; }
	public void SetIgnoreLock(bool ignore) { m_IgnoreLock = ignore; }
	public bool CheckIfDropUIItemNull() { return tk2dHandlers.Get<Action<tk2dUIItem>>(this, nameof(OnDropUIItem)) == null; }

	// A touch reaches an active, enabled item whose collider (if it has one) is enabled, unless buttons are locked.
	public bool IsTouchable
	{
		get
		{
			if (!isActiveAndEnabled || (s_Locked && !m_IgnoreLock)) return false;
			Collider c = GetComponent<Collider>();
			return c == null || c.enabled;
		}
	}

	// A press and release over the item: down, click (plain, then with the item), release.
	// Returns false (and raises nothing) if the item cannot be touched.
	public bool SimulateClick()
	{
		if (!IsTouchable) return false;
		Raise(null, nameof(OnDownUIItem));
		Raise(nameof(OnClick), nameof(OnClickUIItem));
		Raise(null, nameof(OnReleaseUIItem));
		return true;
	}
	void Raise(string plain, string withItem)
	{
		if (plain != null) tk2dHandlers.Get<Action>(this, plain)?.Invoke();
		tk2dHandlers.Get<Action<tk2dUIItem>>(this, withItem)?.Invoke(this);
	}
}

// Event handlers live beside their component, not in its fields: the engine stand-in copies a stand-in
// component's fields to a clone, but a clone must start with no handlers (the engine serializes no delegates).
internal static class tk2dHandlers
{
	static readonly ConditionalWeakTable<object, Dictionary<string, Delegate>> s_Table = new ConditionalWeakTable<object, Dictionary<string, Delegate>>();

	internal static void Add(object owner, Delegate d, [CallerMemberName] string evt = null)
	{
		Dictionary<string, Delegate> m = s_Table.GetOrCreateValue(owner);
		Delegate c;
		m.TryGetValue(evt, out c);
		m[evt] = Delegate.Combine(c, d);
	}
	internal static void Remove(object owner, Delegate d, [CallerMemberName] string evt = null)
	{
		Dictionary<string, Delegate> m;
		Delegate c;
		if (s_Table.TryGetValue(owner, out m) && m.TryGetValue(evt, out c)) m[evt] = Delegate.Remove(c, d);
	}
	internal static T Get<T>(object owner, string evt) where T : Delegate
	{
		Dictionary<string, Delegate> m;
		Delegate c;
		return s_Table.TryGetValue(owner, out m) && m.TryGetValue(evt, out c) ? (T)c : null;
	}
}

public class tk2dUICamera : MonoBehaviour
{
	public LayerMask raycastLayerMask = -1;
	public Camera HostCamera { get { return GetComponent<Camera>(); } }
	public LayerMask FilteredMask { get { return raycastLayerMask; } }
}

public class tk2dUIAudioManager : MonoBehaviour
{
	static tk2dUIAudioManager s_Instance;
	public static tk2dUIAudioManager Instance
	{
		get
		{
			if (s_Instance == null) s_Instance = FindObjectOfType<tk2dUIAudioManager>();
			if (s_Instance == null) s_Instance = new GameObject("tk2dUIAudioManager").AddComponent<tk2dUIAudioManager>();
			return s_Instance;
		}
	}
	void Awake()
	{
		if (s_Instance == null) s_Instance = this;
		if (GetComponent<AudioSource>() == null) gameObject.AddComponent<AudioSource>();
	}
}

public class tk2dUITweenItem : MonoBehaviour
{
	public Vector3 onDownScale = new Vector3(0.9f, 0.9f, 0.9f);
}
