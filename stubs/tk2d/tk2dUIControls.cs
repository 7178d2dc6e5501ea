// Stand-in for the 2D Toolkit (tk2d) UI controls: tk2dUIToggleButton, tk2dUIToggleControl, tk2dUIToggleButtonGroup,
// tk2dUIScrollableArea, tk2dUIScrollbar, tk2dUIProgressBar, tk2dUITextInput and tk2dUIMask. They hold their
// state and raise their change events; a click on the toggle's or the input's tk2dUIItem acts as a touch would.
using System;
using UnityEngine;

public class tk2dUIToggleButton : MonoBehaviour
{
	public tk2dUIItem uiItem;
	[SerializeField] internal bool isOn;
	internal tk2dUIToggleButtonGroup m_Group;

	public event Action<tk2dUIToggleButton> OnToggle { add { tk2dHandlers.Add(this, value); } remove { tk2dHandlers.Remove(this, value); } }

	public bool IsOn
	{
		get { return isOn; }
		set
		{
			if (isOn == value) return;
			isOn = value;
			tk2dHandlers.Get<Action<tk2dUIToggleButton>>(this, nameof(OnToggle))?.Invoke(this);
			if (m_Group != null && isOn) m_Group.ButtonOn(this);
		}
	}

	void OnEnable()
	{
		if (uiItem == null) uiItem = GetComponent<tk2dUIItem>();
		if (uiItem != null) { uiItem.OnClick -= ButtonClick; uiItem.OnClick += ButtonClick; }
	}
	void OnDisable() { if (uiItem != null) uiItem.OnClick -= ButtonClick; }
	// In a group a click only turns a button on; alone it flips it.
	void ButtonClick() { if (m_Group == null || !isOn) IsOn = !isOn; }
}

public class tk2dUIToggleControl : tk2dUIToggleButton { }

public class tk2dUIToggleButtonGroup : MonoBehaviour
{
	[SerializeField] tk2dUIToggleButton[] toggleBtns = new tk2dUIToggleButton[0];
	[SerializeField] int selectedIndex;

	public event Action<tk2dUIToggleButtonGroup> OnChange { add { tk2dHandlers.Add(this, value); } remove { tk2dHandlers.Remove(this, value); } }

	public tk2dUIToggleButton[] ToggleBtns
	{
		get { Join(); return toggleBtns; }
		set { toggleBtns = value ?? new tk2dUIToggleButton[0]; Join(); }
	}
	public int SelectedIndex
	{
		get { return selectedIndex; }
		set
		{
			Join();
			if (value >= 0 && value < toggleBtns.Length && toggleBtns[value] != null) toggleBtns[value].IsOn = true;
			else Select(value);
		}
	}

	// The serialized choice shows from the start, without a change event.
	void Awake()
	{
		Join();
		for (int i = 0; i < toggleBtns.Length; i++) if (toggleBtns[i] != null) toggleBtns[i].isOn = i == selectedIndex;
	}
	// A group given no buttons takes the toggle buttons below it.
	void Join()
	{
		if (toggleBtns.Length == 0) toggleBtns = GetComponentsInChildren<tk2dUIToggleButton>(true);
		// A group on a blank object (its prefab is not in the repo) gets 4 blank tabs, as many as most windows' code indexes (the
		// build window's 7 come from start/Prefabs.cs).
		if (toggleBtns.Length == 0 && gameObject.m_Placeholder)
		{
			toggleBtns = new tk2dUIToggleButton[4];
			for (int i = 0; i < toggleBtns.Length; i++) toggleBtns[i] = transform.Find("Tab" + i).GetComponent<tk2dUIToggleButton>();
		}
		foreach (tk2dUIToggleButton b in toggleBtns) if (b != null) b.m_Group = this;
	}

	internal void ButtonOn(tk2dUIToggleButton button) { Select(Array.IndexOf(toggleBtns, button)); }
	void Select(int index)
	{
		for (int i = 0; i < toggleBtns.Length; i++)
			if (i != index && toggleBtns[i] != null && toggleBtns[i].IsOn) toggleBtns[i].IsOn = false;
		if (index == selectedIndex) return;
		selectedIndex = index;
		tk2dHandlers.Get<Action<tk2dUIToggleButtonGroup>>(this, nameof(OnChange))?.Invoke(this);
	}
}

public class tk2dUIScrollbar : MonoBehaviour
{
	float m_Value;
	public event Action<tk2dUIScrollbar> OnScroll { add { tk2dHandlers.Add(this, value); } remove { tk2dHandlers.Remove(this, value); } }
	public float Value
	{
		get { return m_Value; }
		set { value = Mathf.Clamp01(value); if (value == m_Value) return; m_Value = value; tk2dHandlers.Get<Action<tk2dUIScrollbar>>(this, nameof(OnScroll))?.Invoke(this); }
	}
	internal void SetWithoutEvent(float value) { m_Value = Mathf.Clamp01(value); }
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public enum Axes { XAxis, YAxis }

	public GameObject contentContainer;
	public tk2dUIScrollbar scrollBar;
	public Axes scrollAxes = Axes.YAxis;
	[SerializeField] float contentLength, visibleAreaLength = 1f;
	float m_Percent;

	// A scroll area on a blank object (its prefab is not in the repo) gets the empty content container that every scroll area has.
	void Awake()
	{
		if (contentContainer != null || !gameObject.m_Placeholder) return;
		contentContainer = new GameObject("Content");
		contentContainer.transform.SetParent(transform, false);
	}

	public event Action<tk2dUIScrollableArea> OnScroll { add { tk2dHandlers.Add(this, value); } remove { tk2dHandlers.Remove(this, value); } }

	public float ContentLength { get { return contentLength; } set { contentLength = value; Place(); } }
	public float VisibleAreaLength { get { return visibleAreaLength; } set { visibleAreaLength = value; Place(); } }
	// The scroll position, 0 (start) to 1 (end); a change moves the content and raises OnScroll.
	public float Value
	{
		get { return m_Percent; }
		set
		{
			value = Mathf.Clamp01(value);
			if (value != m_Percent) { m_Percent = value; tk2dHandlers.Get<Action<tk2dUIScrollableArea>>(this, nameof(OnScroll))?.Invoke(this); }
			Place();
		}
	}

	// The extent of the content's sprites and texts along the scroll axis (their local positions and sizes).
	public float MeasureContentLength()
	{
		if (contentContainer == null) return 0f;
		float min = 0f, max = 0f;
		bool x = scrollAxes == Axes.XAxis;
		foreach (tk2dBaseSprite s in contentContainer.GetComponentsInChildren<tk2dBaseSprite>())
		{
			Vector3 p = contentContainer.transform.InverseTransformPoint(s.transform.position);
			Vector3 half = s.GetBounds().extents;
			float c = x ? p.x : -p.y, h = x ? half.x : half.y;
			min = Mathf.Min(min, c - h); max = Mathf.Max(max, c + h);
		}
		return max - min;
	}

	void Place()
	{
		if (scrollBar != null) scrollBar.SetWithoutEvent(m_Percent);
		if (contentContainer == null) return;
		float d = Mathf.Max(0f, contentLength - visibleAreaLength) * m_Percent;
		Vector3 p = contentContainer.transform.localPosition;
		if (scrollAxes == Axes.XAxis) p.x = -d; else p.y = d;
		contentContainer.transform.localPosition = p;
	}
}

public class tk2dUIProgressBar : MonoBehaviour
{
	float m_Value;
	public float Value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
}

public class tk2dUITextInput : MonoBehaviour
{
	public tk2dUIItem selectionBtn;
	public int maxCharacterLength = 30;
	public string emptyDisplayText = "";
	string m_Text = "";
	bool m_Focus;

	public event Action<tk2dUITextInput> OnTextChange { add { tk2dHandlers.Add(this, value); } remove { tk2dHandlers.Remove(this, value); } }

	public string Text
	{
		get { return m_Text; }
		set
		{
			value = value ?? "";
			if (value.Length > maxCharacterLength) value = value.Substring(0, maxCharacterLength);
			if (value == m_Text) return;
			m_Text = value;
			tk2dHandlers.Get<Action<tk2dUITextInput>>(this, nameof(OnTextChange))?.Invoke(this);
		}
	}
	public bool IsFocus { get { return m_Focus; } }
	public void SetFocus() { SetFocus(true); }
	public void SetFocus(bool focus) { m_Focus = focus; }

	// A blank input (from a prefab the repo does not hold) gets the blank button that its prefab would hold.
	void Awake() { if (selectionBtn == null) selectionBtn = GetComponent<tk2dUIItem>(); }
	void OnEnable() { if (selectionBtn != null) { selectionBtn.OnClick -= Focus; selectionBtn.OnClick += Focus; } }
	void OnDisable() { if (selectionBtn != null) selectionBtn.OnClick -= Focus; m_Focus = false; }
	void Focus() { SetFocus(true); }
}

public class tk2dUIMask : MonoBehaviour
{
	public Vector2 size = new Vector2(1f, 1f);
}
