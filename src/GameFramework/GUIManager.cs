/*
 * Keeps named IChildGUI panels in one shared instance and passes lifecycle calls, per-frame
 * updates and input checks on to them. GetGUI and ShowGUI initialize a panel on first use. Update,
 * ForceUpdate and Disconnect only reach panels that are visible or already initialized, and they
 * do nothing until Initialize or SetEnable(true) sets the enable flag. Opened panels are tracked
 * by name with a summed open count, and once that sum exceeds 2 the oldest entry is hidden.
 * Separate lists limit which panels may show, hide or be dragged.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace GameFramework
{
public class UIPerformance
{
	/// <summary>
	/// MaxTime starts at -1 and MinTime at 9999999, so any time between them counts as both a new
	/// maximum and a new minimum.
	/// </summary>
	public float UpdateCount, MaxTime, MinTime;
	public UIPerformance()
	{
		MaxTime = -1;
		MinTime = 9999999;
		UpdateCount = 0;
	}
}
public class GUIManager
{
	
	private static GUIManager _instance;
	/// <summary>
	/// The instance is created lazily on first access, with no locking; because the constructor is
	/// private, this getter is the only way to get one.
	/// </summary>
	public static GUIManager instance {
		get {
			if (_instance == null) {
				_instance = new GUIManager ();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Keyed by the name passed to AddGUI; the enumeration order of this dictionary decides which
	/// panel DetecteMouseOnUI reports first.
	/// </summary>
	private Dictionary <string, IChildGUI> m_GuiList = new Dictionary<string, IChildGUI> ();
	
	
	
	bool m_IsRefresh = false;
	bool m_Enable;
	
	//UI堆疊
	List <string> m_OpenUIList = new List <string> ();
	//鎖定移動GUI
	List <IChildGUI> m_LockMoveGui = new List <IChildGUI> ();
	//可見GUI，存放所有可顯示的UI
	List <IChildGUI> m_CanShowUI = new List<IChildGUI> ();	
	//不可關閉數量
	List <IChildGUI> m_CanNotCloseUI = new List<IChildGUI> ();
	//不可拖動數量
	List <IChildGUI> m_CanNotDragUI = new List<IChildGUI> ();
	public delegate void MouseClickOnUI (IChildGUI TargetUI);
	public delegate void MouseClickNotOnUI ();
	public MouseClickOnUI onMouseClickOnUI;
	public MouseClickNotOnUI onMouseClickNotOnUI;
	/// <summary>
	/// Sum of GetOpenCount over the names in m_OpenUIList, raised by AddOpenedUI and lowered by
	/// RemoveOpenedUI.
	/// </summary>
	int m_TotalOpenCount = 0;
	private object OpenCannotShowUIParam = null;
	
	/// <summary>
	/// The _Now field remembers the last delegate added, so AddCannotShowUICallback and
	/// ClearCanShowUI can unsubscribe it; that keeps at most one callback registered through them.
	/// </summary>
	OpenCannotShowUICallback onOpenCannotShowUI = null;
	OpenCannotShowUICallback onOpenCannotShowUI_Now = null;
	private string m_UseTipUIName = "";
	
	private GUIManager ()
	{// GUIManager不允許有實體	
	}
	/// <summary>
	/// Panels registered after this call are not initialized here; GetGUI or ShowGUI initializes
	/// them when first used.
	/// </summary>
	public void Initialize ()
	{
		foreach (IChildGUI gui in m_GuiList.Values) {
			if (!gui.IsInitialize ()) {
				gui.Initialize ();
			}
		}
		m_Enable = true;
	}
	public void SetEnable (bool Value)
	{
		m_Enable = Value;
	}
	
	public void Update ()
	{
		if (!m_Enable) {
			return;
		}
		float startTime;
		foreach (IChildGUI gui in m_GuiList.Values) {
			if (gui.IsVisible ()) {
				startTime = Time.realtimeSinceStartup;
				gui.Update ();

				// realtimeSinceStartup is in seconds, so multiplying the difference by 1000 gives
				// milliseconds; for example, 0.0042 s becomes 4.2 ms.
				float processTime = (Time.realtimeSinceStartup - startTime) * 1000f;
				gui.SetPerformanceInfo_Update (processTime);
			}
		}
	}

	//強制更新
	public void ForceUpdate ()
	{
		if (!m_Enable) {
			return;
		}
		float startTime;
		foreach (IChildGUI gui in m_GuiList.Values) {
			// Unlike Update, this also reaches hidden panels, as long as they are initialized.
			if (gui.IsInitialize()) {
				startTime = Time.realtimeSinceStartup;
				gui.ForceUpdate ();

				float processTime = (Time.realtimeSinceStartup - startTime) * 1000f;
				gui.SetPerformanceInfo_ForceUpdate (processTime);
			}
		}
	}

	//顯示 Update Performance
	public void ShowUpdatePerformance()
	{
		if (!m_Enable) {
			return;
		}
		foreach (IChildGUI gui in m_GuiList.Values) {
			if (gui.IsInitialize ())
			{
				gui.ShowPerformanceInfo ();
			}
		}
	}

	public void OnGUI ()
	{
		// This only clears the flag that RefreshRoot sets.
		if (m_IsRefresh) {
			m_IsRefresh = false;
		}
	}
	
	public void RefreshRoot ()
	{
		m_IsRefresh = true;
	}
	public void DestroyAll ()
	{
		
		foreach (IChildGUI gui in m_GuiList.Values) {
			gui.Destroy ();
		}
		m_GuiList.Clear ();
	}
	
	public void AddGUI (string guiName, IChildGUI gui, int OpenCount)
	{
		if (guiName == null || guiName.Length == 0 || gui == null) {
			return;
		}
		// On a duplicate name the warning is logged, then Dictionary.Add throws, so SetOpenCount
		// and SetUIName are not reached.
		if (m_GuiList.ContainsKey (guiName)) {
			Debug.LogWarning ("Has The same Key GUI in GUIList");
		}
		
		m_GuiList.Add (guiName, gui);
		
		
		gui.SetOpenCount (OpenCount);
		gui.SetUIName (guiName);
	}

	//添加需要鎖定移動的GUI
	public void AddLockMoveGUI (IChildGUI gui)
	{
		if (gui != null) {
			m_LockMoveGui.Add (gui);
		}
	}

	//檢查是否有鎖定移動 GUI 啟動
	public bool IsLockMoveGUI ()
	{
		foreach (IChildGUI gui in m_LockMoveGui) {
			if (gui.IsVisible ()) {
				return true;
			}
		}
		return false;
	}
	
	public void DeleteGUI (string guiName)
	{
		if (guiName == null || guiName.Length == 0) {
			return;
		}
		if (m_GuiList.ContainsKey (guiName)) {
			IChildGUI gui = m_GuiList [guiName];
			// The panel is removed from the registry before Destroy runs, so any lookup by name
			// made during Destroy no longer finds it.
			m_GuiList.Remove (guiName);
			gui.Destroy ();
		}
	}
	
	public void LockGUI (bool isLock)
	{
		foreach (IChildGUI gui in m_GuiList.Values) {
			if (gui.IsVisible ()) {
				gui.LockGUI (isLock);
			}
		}
	}
	
	public IChildGUI GetGUI (string guiName)
	{
		if (guiName == null || guiName.Length == 0) {
			return null;
		}
		if (m_GuiList.ContainsKey (guiName)) {
			IChildGUI gui = m_GuiList [guiName];
			if (gui.IsInitialize () == false) {
				gui.Initialize ();
			}
			return gui;
		}
		return null;
	}
	
	public void ShowGUI (string guiName)
	{
		if (guiName == null || guiName.Length == 0) {
			return;
		}
		
		if (m_GuiList.ContainsKey (guiName)) {
			IChildGUI gui = m_GuiList [guiName];
			
			if (gui.IsInitialize () == false) {
				gui.Initialize ();
			}
			gui.Show ();
		}
	}
	public void HideAllGUI ()
	{
		foreach (IChildGUI gui in m_GuiList.Values) {
			if (gui.IsInitialize ()) {
				gui.Hide ();
			}
		}
	}
	
	public void HideGUI (string guiName)
	{
		if (guiName == null || guiName.Length == 0) {
			return;
		}
		if (m_GuiList.ContainsKey (guiName)) {
			IChildGUI gui = m_GuiList [guiName];
			
			// A panel that was never initialized is treated as already hidden and left alone.
			if (gui.IsInitialize () == false) {
				return;
			}

			gui.Hide ();
		}
	}

	//檢測滑鼠是否點擊到 UI
	public  bool DetecteMouseOnUI (bool TriggerEvent)
	{
		// 檢查是否有點擊到 UI 
		// 如果有點到 UI ，通知遊戲不判斷滑鼠行為的 Action
		foreach (IChildGUI gui in m_GuiList.Values) {
			// The loop stops at the first visible panel under the mouse, so only that panel goes
			// to onMouseClickOnUI; GetMouseOnUI returns every such panel.
			if (gui.IsVisible () && gui.MouseOnUI ()) {
				if (TriggerEvent && onMouseClickOnUI != null) {
					onMouseClickOnUI (gui);
				}
				return true;
			}
		}

		if (TriggerEvent && onMouseClickNotOnUI != null) {
			onMouseClickNotOnUI ();
		}
		return false;
	}
	
	public List <IChildGUI> GetMouseOnUI ()
	{
		List<IChildGUI> list = new List<IChildGUI> ();
		foreach (IChildGUI gui in m_GuiList.Values) {
			if (gui.IsVisible () && gui.MouseOnUI ()) {
				list.Add (gui);
			}
		}
		return list;
	}
	
	public void AddCanShowUI (IChildGUI gui)
	{
		if (gui != null) {
			m_CanShowUI.Add (gui);
		}
	}

	public void AddCannotShowUICallback (OpenCannotShowUICallback callbackFunc, object Param)
	{
		// Removes the callback added by the previous call, so each call replaces the last one
		// instead of stacking it.
		if (onOpenCannotShowUI != null) {
			onOpenCannotShowUI -= onOpenCannotShowUI_Now;
		}
		onOpenCannotShowUI += callbackFunc;
		onOpenCannotShowUI_Now = callbackFunc;
		OpenCannotShowUIParam = Param;
	}

	//當將要打開不具有顯示 Layer 時的 UI 所執行的。
	public void OpenCannotShowUI ()
	{
		if (onOpenCannotShowUI != null) {
			onOpenCannotShowUI (OpenCannotShowUIParam);
		}
	}
	
	public void ClearCanShowUI ()
	{
		m_CanShowUI.Clear ();
		if (onOpenCannotShowUI != null) {
			onOpenCannotShowUI -= onOpenCannotShowUI_Now;
		}
		onOpenCannotShowUI_Now = null;
		OpenCannotShowUIParam = null;
	}

	//檢查可顯示 UI 清單內是否有存在的 UI，若無則不顯示，若有則顯示。
	public bool CheckCanShow (IChildGUI gui)
	{
		// An empty list means no restriction, so every panel may show; otherwise the match is by
		// reference.
		if (m_CanShowUI.Count == 0) {
			return true;
		}

		foreach (IChildGUI guiItem in m_CanShowUI) {
			if (guiItem == gui) {
				return true;
			}
		}

		return false;
	}

	//取得可顯示 UI 清單
	public List <string> GetCanShowUIList ()
	{
		List <string> UIList = new List<string> ();
		foreach (IChildGUI _gui in m_CanShowUI) {
			UIList.Add (_gui.UIName ());
		}
		
		return UIList;
	}
	
	public void AddOpenedUI (string UIName)
	{
		IChildGUI gui = GetGUI (UIName);
		if (gui == null) {
			return;
		}
		
		// Panels with an open count of 0 never enter the open stack.
		if (gui.GetOpenCount () == 0) {
			return;
		}

		if (m_OpenUIList.Contains (UIName)) {
			return;
		}

		m_OpenUIList.Add (UIName);
		m_TotalOpenCount += gui.GetOpenCount ();

		var Count = 0;
		// Example with open counts of 1: opening A gives a total of 1, B gives 2, and C gives 3,
		// which hides A. Nothing in this loop lowers the total or shortens the list. It ends once
		// RemoveOpenedUI does so, when one entry remains, or after 100 passes.
		while (m_TotalOpenCount > 2) {
			if (m_OpenUIList.Count == 1) {
				break;
			}
			string uiName = m_OpenUIList [0];
			IChildGUI hideGui = GetGUI (uiName);
			if (hideGui != null) {
				hideGui.Hide ();
			}
			Count++;
			if (Count > 100) {
				Debug.LogError ("介面開啟管理出錯");
				foreach (string openedUIName in m_OpenUIList) {
					Debug.LogError ("介面:" + openedUIName);
				}
				//強制退出
				break;
			}
		}
	}
	
	public void RemoveOpenedUI (string UIName)
	{
		IChildGUI gui = GetGUI (UIName);
		if (gui == null) {
			return;
		}
		if (gui.GetOpenCount () == 0) {
			return;
		}
		
		if (m_OpenUIList.Contains (UIName)) {
			m_OpenUIList.Remove (UIName);
		} else {
			return;
		}

		// The count is only subtracted for a name that was actually in the list, so the total
		// stays equal to the sum over the listed names.
		m_TotalOpenCount -= gui.GetOpenCount ();
	}
	
	//關閉全部開啟的 UI
	public void HideAllOpenedUI ()
	{
		// Iterates over a copy, so hiding a panel can change m_OpenUIList without breaking this
		// enumeration.
		List <string> temp_UIList = new List<string> (m_OpenUIList);
		foreach (string uiName in temp_UIList) {
			IChildGUI gui = GetGUI (uiName);
			if(gui == null)
			{
				Debug.Log("介面null:" + uiName);
				continue;
			}
			if (gui.IsInitialize ()) {
				gui.Hide ();
			}
		}
	}
	
	public void AddCanNotCloseUI (IChildGUI gui)
	{
		if (gui != null) {
			m_CanNotCloseUI.Add (gui);
		}
	}
	
	public void DelCanNotCloseUI (IChildGUI gui)
	{
		if (gui == null) {
			return;
		}
		m_CanNotCloseUI.Remove (gui);
	}
	
	public void ClearCanNotCloseUIList ()
	{
		m_CanNotCloseUI.Clear ();
	}

	//檢查加入可以關閉 UI 是否有存在的 UI
	public bool CheckCanHide (IChildGUI gui)
	{
		// An empty list means every panel may be hidden; a panel in the list returns false.
		if (m_CanNotCloseUI.Count == 0) {
			return true;
		}
		
		foreach (IChildGUI guiItem in m_CanNotCloseUI) {
			if (guiItem == gui) {
				return false;
			}
		}
		
		return true;
	}
	
	public  void AddCanNotDragUI (IChildGUI gui)
	{
		if (gui != null) {
			m_CanNotDragUI.Add (gui);
			// Dragging is turned off when the panel is added, and ClearCanNotDragUIList turns it
			// back on for every listed panel.
			gui.SetUIDraggable (false);
		}
	}
	
	public void ClearCanNotDragUIList ()
	{
		foreach (IChildGUI gui in m_CanNotDragUI) {
			gui.SetUIDraggable (true);
		}
		m_CanNotDragUI.Clear ();
	}
	
	//取得開啟的 UI 清單
	public List <string> GetOpenedUIList ()
	{
		// Returns the live list rather than a copy, so changes made by the caller alter the open
		// stack.
		return m_OpenUIList;
	}
	
	public void Disconnect ()
	{
		if (!m_Enable) {
			return;
		}
		
		foreach (IChildGUI gui in m_GuiList.Values) {
			if (gui.IsInitialize ()) {
				gui.Disconnect ();
			}
		}
	}
	
	public void SetUseTipUIName (string guiName)
	{
		m_UseTipUIName = guiName;
	}
	
	public string GetUseTipUIName ()
	{
		return m_UseTipUIName;
	}
}
}
