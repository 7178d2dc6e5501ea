/*
 * Drives a scrolling list of stored buildings where each row is a unit template with a count, and
 * clicking a row starts placing one stored instance of that template on the map. Slot components
 * are collected once when the list graphics are built, then filled or emptied as the base list
 * reuses content items. The display rows come from outside, and the selected row index is kept
 * here between clicks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Robot;

/// <summary>
/// One stored entry: the instance GUID of a building, decoration or trap that is not placed, plus
/// the unit template it currently uses.
/// </summary>
public class BuildingStorageData
{
	public int BuindingGUID;
	public S_Unit_Tmp Tmp;
}

/// <summary>
/// One list row: a template and how many stored entries share it.
/// </summary>
public class BuildingShowData
{
    public S_Unit_Tmp Tmp;
    public int Amount;
}

[System.Serializable]
public class BuilingListDynamicListController : DynamicListController
{
	/// <summary>
	/// Real time of the last accepted slot click. Zero means no click has been accepted yet, so the
	/// first click is never blocked.
	/// </summary>
	float m_LastSlotButtonClickTime = 0.0f;
	/// <summary>
	/// Index into m_DisplayData counted from the start of the whole list, not from the visible
	/// items.
	/// </summary>
	public int m_NowClickID { get; private set; }
	/// <summary>
	/// Filled in CreateListGraphics and searched by button transform whenever the base list
	/// customizes or clears a content item.
	/// </summary>
	public List<cUI_BuildingStorageSlot> m_SlotList = new List<cUI_BuildingStorageSlot>();
	/// <summary>
	/// RefreshSlotAll in GUIBuildingStorage replaces this with its own row list, so the rows read
	/// here are the ones that refresh last built.
	/// </summary>
	public List<BuildingShowData> m_DisplayData = new List<BuildingShowData>();
	public tk2dSprite m_Arrow_L;
	public tk2dSprite m_Arrow_R;

	public BuilingListDynamicListController()
	{
		m_NowClickID = 0;
	}

	/// <summary>
	/// Negative values are ignored and the previous selection stays. There is no upper bound check
	/// here.
	/// </summary>
	public void SetNowClickID(int ClickID)
	{
		if (ClickID < 0)
		{
			return;
		}

		m_NowClickID = ClickID;
	}

	//================================================================
	//
	//Function: GetDisplayDataCount
	//
	//Description: 取得列表顯示的數量
	//
	//================================================================
	public override int GetDisplayDataCount()
	{
		return m_DisplayData.Count; 
	}

	//================================================================
	//
	//Function: CreateListGraphics
	//
	//Description: 建立List的遊戲物件
	//
	//================================================================
	public override void CreateListGraphics()
	{
		// The base call has to run first because the loop reads m_UnusedContentItems. Each slot's
		// click is hooked to OnSlotButtonClick once here.
		base.CreateListGraphics();

		int slotIndex = 0;
		foreach (Transform uSlot in m_UnusedContentItems)
		{
			cUI_BuildingStorageSlot newSlot = uSlot.GetComponent<cUI_BuildingStorageSlot>();
			newSlot.m_SlotButton.OnClickUIItem += OnSlotButtonClick;
			m_SlotList.Add(newSlot);
			slotIndex++;
		}
	}

	//================================================================
	//
	//Function: CustomizeListObject
	//
	//Description: 自訂List的遊戲物件屬性
	//
	//================================================================
	protected override void CustomizeListObject(Transform contentRoot, int itemId)
	{
		base.CustomizeListObject(contentRoot, itemId);

		// The content root is matched against each slot's button transform. A root with no
		// registered slot is left as the base class set it.
		int slotIndex = m_SlotList.FindIndex(x => x.m_SlotButton.transform.Equals(contentRoot));
		if (slotIndex < 0)
		{
			return;
		}

		m_SlotList[slotIndex].SetData(m_DisplayData[itemId]);
	}

	//================================================================
	//
	//Function: ClearListObject
	//
	//Description: 清除List的遊戲物件屬性
	//
	//================================================================
	protected override void ClearListObject(Transform contentRoot)
	{
		base.ClearListObject(contentRoot);
		
		int slotIndex = m_SlotList.FindIndex(x => x.m_SlotButton.transform.Equals(contentRoot));
		if (slotIndex < 0)
		{
			return;
		}

		m_SlotList[slotIndex].SetEmpty();
	}

	//================================================================
	//
	//Function: UpdateListGraphics
	//
	//Description: 更新List的遊戲物件
	//
	//================================================================
	public override void UpdateListGraphics()
	{
		base.UpdateListGraphics();
		
		// Both arrows start visible and are hidden case by case. If all content fits, both are
		// hidden. At a scroll value of 0 or less, only the left one is hidden. At 1 or more, only
		// the right one is hidden. In between, both stay shown.
		m_Arrow_L.gameObject.SetActive(true);
		m_Arrow_R.gameObject.SetActive(true);

		//內容長度小於顯示長度
		if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
		{
			m_Arrow_L.gameObject.SetActive(false);
			m_Arrow_R.gameObject.SetActive(false);
			return;
		}

		//最左邊
		if (m_ScrollableArea.Value <= 0f)
		{
			m_Arrow_L.gameObject.SetActive(false);
			return;
		}

		//最右邊
		if (m_ScrollableArea.Value >= 1f)
		{
			m_Arrow_R.gameObject.SetActive(false);
			return;
		}
	}
	
	//================================================================
	//
	//Function: RefreshSelectContent
	//
	//Description: 更新選中內容
	//
	//================================================================
	public void RefreshSelectContent()
	{
		// Returns at once on an empty list, so m_NowClickID is only read when at least one row
		// exists.
		if (m_DisplayData == null || m_DisplayData.Count == 0)
		{
			return;
		}
		
		S_Unit_Tmp pUnitTemplete = m_DisplayData[m_NowClickID].Tmp;
		if (pUnitTemplete == null)
		{
			return;
		}

		int slotIndex = m_SlotList.FindIndex(r => r.m_GUID.Equals(pUnitTemplete.GUID));
	}

	//================================================================
	//
	//Function: OnSlotButtonClick
	//
	//Description: 物件按鈕按下
	//
	//================================================================
	void OnSlotButtonClick(tk2dUIItem uiItem)
	{
		float now = Time.realtimeSinceStartup;
		// A click that comes sooner than cSingleton.m_BlockDoubleClickTime after the last accepted
		// one is dropped without updating the time, so the block is measured from the accepted
		// click.
		if (m_LastSlotButtonClickTime != 0 && now - m_LastSlotButtonClickTime < cSingleton.m_BlockDoubleClickTime)
		{
			return;
		}
		m_LastSlotButtonClickTime = now;

		Debug.Log("GUIBuildNew::OnSlotButtonClick()");

		int id = 0;
		int clickId = -1;
		// Finds which cached content root holds the clicked button, then adds m_FirstCachedItem to
		// get a list index. For example, cached item 2 with m_FirstCachedItem 10 gives row 12.
		foreach (Transform contentItemRoot in m_CachedContentItems)
		{
			if (uiItem.transform.IsChildOf(contentItemRoot))
			{
				clickId = id;
				break;
			}
			id++;
		}

		this.m_NowClickID = m_FirstCachedItem + clickId;
		
		if (this.m_NowClickID < 0 || this.m_NowClickID >= m_DisplayData.Count)
		{
			return;
		}
		
		RefreshSelectContent();
		
		S_Unit_Tmp pUnitTemplete = m_DisplayData[m_NowClickID].Tmp;
		if (pUnitTemplete == null)
		{
			return;
		}

		// The row only names a template, so the storage menu supplies one instance GUID that uses
		// it. Traps and all other units go to different placement calls.
		int buildingGUID = Singleton<GUIBuildingStorage>.instance.GetBuildingGUIDByUnitTmp(pUnitTemplete);
		if (pUnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Trap)
		{
			Project2App.instance.mapManager.PlaceStorageTrap(buildingGUID);
			return;
		}

		Project2App.instance.mapManager.PlaceStorageUnit(buildingGUID);
	}
}
