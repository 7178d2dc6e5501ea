/*
 * Keeps a stack of open panels and closes the topmost one when the player clicks on empty space.
 * Panels register through AddOpenUI with a close callback and a close condition, and unregister
 * through RemoveOpenUI. m_UIOpenDic holds each panel's data, while m_UIOpenOrder keeps the order
 * in which panels were added. Update watches mouse press and release and calls CloseUpperUI with
 * the MouseUp condition, which either closes the top panel or leaves it open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Robot;

[Prefab("Prefabs/HUD/Menu/RootMenu")]
public class GUIRoot : Singleton<GUIRoot>
{
	public class UICloseData
	{
		public Action m_UICloseCB;

		public UICloseCondition m_CloseCondition = UICloseCondition.Both;
	}

	private Dictionary<GameObject, GUIRoot.UICloseData> m_UIOpenDic = new Dictionary<GameObject, GUIRoot.UICloseData>();

	private List<GameObject> m_UIOpenOrder = new List<GameObject>();

	private tk2dUIItem m_KeyDownUIItem;

	protected virtual void Awake()
	{
	}

	private void Start()
	{
	}

	/// <summary>
	/// Click handling is skipped while the exchange info view has a source type set, the user guide
	/// is active or the server wait view is active.
	/// </summary>
	private void Update()
	{
		if (Singleton<GUIExchangeInfo>.m_IsAwake && Singleton<GUIExchangeInfo>.instance.m_Info.m_From_type != ENUM_EXCHANGE_TYPE.NULL)
		{
			this.m_KeyDownUIItem = null;
			return;
		}
		if (Singleton<GUIUserGuide>.m_IsAwake && Singleton<GUIUserGuide>.instance.gameObject.activeInHierarchy)
		{
			return;
		}
		if (Singleton<GUIWaitServerResponse>.m_IsAwake && Singleton<GUIWaitServerResponse>.instance.gameObject.activeInHierarchy)
		{
			return;
		}
		// A release closes a panel only when the press landed on no UI item and the release also
		// hits none. A press on an item, such as a button, swallows its own release.
		if (Input.GetKeyDown(KeyCode.Mouse0))
		{
			tk2dUIItem tk2dUIItem = GUIExchangeInfo.RaycastForUIItemIgnoreUIMask();
			if (tk2dUIItem != null)
			{
				this.m_KeyDownUIItem = tk2dUIItem;
			}
		}
		else if (Input.GetKeyUp(KeyCode.Mouse0))
		{
			if (this.m_KeyDownUIItem != null)
			{
				this.m_KeyDownUIItem = null;
			}
			else
			{
				if (GUIExchangeInfo.RaycastForUIItemIgnoreUIMask() == null)
				{
					this.CloseUpperUI(UICloseCondition.MouseUp);
				}
				this.m_KeyDownUIItem = null;
			}
		}
		else
		{
			Input.GetKeyDown(KeyCode.Backspace);
		}
	}

	public override void Open()
	{
		base.gameObject.SetActive(true);
	}

	public override void Close()
	{
		base.Close();
	}

	/// <summary>
	/// Uses the panel's own CloseEX as its close callback.
	/// </summary>
	public void AddOpenUI(cSingleton gui, UICloseCondition closeCondition = UICloseCondition.Both)
	{
		Action action = delegate
		{
			gui.CloseEX();
		};
		this.AddOpenUI(gui.gameObject, action, closeCondition);
	}

	public void AddOpenUI(GameObject uiObj, Action closeUICB, UICloseCondition closeCondition)
	{
		// A panel that is already registered keeps its first entry and its place in the order.
		if (this.m_UIOpenDic.ContainsKey(uiObj))
		{
			return;
		}
		GUIRoot.UICloseData uICloseData = new GUIRoot.UICloseData();
		uICloseData.m_CloseCondition = closeCondition;
		uICloseData.m_UICloseCB = closeUICB;
		this.m_UIOpenDic.Add(uiObj, uICloseData);
		this.m_UIOpenOrder.Add(uiObj);
	}

	public void RemoveOpenUI(cSingleton gui)
	{
		this.RemoveOpenUI(gui.gameObject);
	}

	public void RemoveOpenUI(GameObject uiObj)
	{
		if (!this.m_UIOpenDic.ContainsKey(uiObj))
		{
			return;
		}
		this.m_UIOpenDic.Remove(uiObj);
		this.m_UIOpenOrder.Remove(uiObj);
	}

	/// <summary>
	/// Closes only the most recently added panel, found as the last entry in the order list. That
	/// list keeps the order entries were added.
	/// </summary>
	public void CloseUpperUI(UICloseCondition closeCondition)
	{
		int count = this.m_UIOpenDic.Count;
		if (count == 0)
		{
			return;
		}
		int num = 0;
		GameObject gameObject = null;
		foreach (GameObject current in this.m_UIOpenOrder)
		{
			num++;
			if (num == count)
			{
				gameObject = current;
			}
		}
		if (gameObject == null)
		{
			UnityEngine.Debug.LogError("錯誤，關閉的介面不存在!!");
			return;
		}
		GUIRoot.UICloseData uICloseData = this.m_UIOpenDic[gameObject];
		if (uICloseData == null)
		{
			UnityEngine.Debug.LogError("錯誤，closeData資料不存在!!");
			return;
		}
		// A Both condition closes on any trigger. Otherwise the trigger must match, so a panel
		// registered with another condition stays open on MouseUp.
		if (uICloseData.m_CloseCondition != UICloseCondition.Both && uICloseData.m_CloseCondition != closeCondition)
		{
			ZalleNo.Log(MsgLv.ENUM_UIRoot, "關閉條件不同(目前關閉方式 = {0},此頁面關閉條件 = {1})，此頁面 {2} 不關閉", new object[]
			{
				closeCondition.ToString(),
				uICloseData.m_CloseCondition.ToString(),
				gameObject.name
			});
		}
		else if (gameObject.name == "CitizenListNew_MiniMenu(Clone)" && Singleton<GUIBuilding>.instance.m_UnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker && !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(16) && !Singleton<GUIBuilding>.instance.isHaveguard)
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1719), GameDataDB.StrID(1718), ENUM_MessageBoxType.OK);
		}
		else
		{
			// A panel that is already hidden is dropped, and the call recurses to the next panel
			// down. The recursion ends once the list is empty.
			if (!gameObject.activeInHierarchy)
			{
				ZalleNo.Log(MsgLv.ENUM_UIRoot, " 此面板 {0}，在場景中已經是關閉狀態因此移除此面板關閉下一個面板", new object[]
				{
					gameObject.name
				});
				this.m_UIOpenDic.Remove(gameObject);
				this.m_UIOpenOrder.Remove(gameObject);
				this.CloseUpperUI(closeCondition);
				return;
			}
			// The entries are removed before the callback runs, so a callback that calls
			// RemoveOpenUI for the same panel finds nothing to remove.
			Action uICloseCB = uICloseData.m_UICloseCB;
			this.m_UIOpenDic.Remove(gameObject);
			this.m_UIOpenOrder.Remove(gameObject);
			if (uICloseCB != null)
			{
				uICloseCB();
			}
		}
	}
}
