/*
 * Holds event data types and a list controller that shows EventSlotData rows. The controller
 * tracks the selected row index and shares it with EventList.m_NowClickID. SetListToShow clamps
 * the selection, CreateListGraphics hooks slot buttons, and CustomizeListObject fills each slot
 * and its highlight. OnSlotButtonClick maps a click back to a data index and reports it, and
 * CheckIfShowNew records events as seen once their rows are visible.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

//列表用
public class EventSlotData
{
	public int m_TmpID;				//TmpID
	public string m_Name;			//名字
	public string m_IconID;			//圖案 ID
	public int m_PveProgress;		//關卡進度
	public int m_PveLv;				//關卡名稱換算過的名稱
	public int m_Cycle;				//持續時間 (天)
	public int m_BeginHour;			//開始時間 (0 - 23)
	public DateTime m_EndTime;		//結束時間
	public int m_NowProgress;		//目前進度
	public int m_MaxProgress;		//總進度 等同 m_PveProgress 但為了錯誤保險 也用這欄位 
	public bool m_IsNew;			//是否為新活動
	public int m_IsChallenge;		//是否可以挑戰
}
//詳細資料
public class EventInfoData
{
	public string m_Info;						//基本資訊
	public int m_PassCondition;					//過關條件
	public int m_CastleTmpID;					//對應古堡 TmpID
	public int m_GoldReward;					//填獎勵金銀幣
	public int m_SoulReward;					//填獎勵魂
	public List<ENUM_GiftType> m_BonusType = new List<ENUM_GiftType>();		//填獎勵類型
}
//最後傳到 UI 上顯示的資料
public class EventShowData
{
	public EventSlotData m_SlotData = new EventSlotData();			//列表上有到的資料
	public EventInfoData m_InfoData = new EventInfoData();			//資訊類型的資料
}
//存在 以得到 NEW
public class EventNewData
{
	public int m_TmpID;
	public DateTime m_EndTime;
}
[System.Serializable]
public class EventDynamicListController : DynamicListController
{
	#region General Member
	public tk2dSprite m_ArrowTop;
	public tk2dSprite m_ArrowBottom;

	public int m_NowClickID { get; private set; }
	public Action<int> m_CallBackFunc;
	#endregion
	#region General Functions
	public EventDynamicListController()
	{
		// Selection starts from the static EventList.m_NowClickID, and clicks write it back, so
		// the choice persists across controller instances.
		m_NowClickID = EventList.m_NowClickID;
	}
	/// <summary>
	/// Example: an empty list sets -1; a list of 3 with a saved index of 5 resets it to 0. Stores
	/// the list reference as given.
	/// </summary>
	public void SetListToShow(List<EventSlotData> list)
	{
		m_DataToShow = list;

		//越界檢查
		if (m_DataToShow.Count == 0)
		{
			m_NowClickID = -1;
			return;
		}
		if (m_NowClickID < 0 || m_NowClickID >= m_DataToShow.Count)
		{
			m_NowClickID = 0;
		}
	}
	public override void CreateListGraphics()
	{
		base.CreateListGraphics();

		// Hooks the click handler on each pooled slot present after base creation.
		foreach (var eventSlot in m_UnusedContentItems)
		{
			eventSlot.GetComponent<cUI_EventListSlot>().m_ItemButton.OnClickUIItem += OnSlotButtonClick;
		}
	}
	protected override void CustomizeListObject(Transform contentRoot, int itemId)
	{
		base.CustomizeListObject(contentRoot, itemId);
		cUI_EventListSlot eventSlot = contentRoot.gameObject.GetComponent<cUI_EventListSlot>();
		eventSlot.SetData(m_DataToShow[itemId]);
		if (itemId == m_NowClickID)
		{
			eventSlot.SetSelected(true);
		}
		else
		{
			eventSlot.SetSelected(false);
		}
	}
	protected override void ClearListObject(Transform contentRoot)
	{
		base.ClearListObject(contentRoot);
	}
	public override void UpdateListGraphics()
	{
		base.UpdateListGraphics();
		m_ArrowTop.gameObject.SetActive(true);
		m_ArrowBottom.gameObject.SetActive(true);
		// Both arrows are hidden when the content fits. Otherwise the top arrow hides at scroll
		// value ≤ 0 and the bottom at ≥ 1; at 0.5 both show.
		if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
		{
			m_ArrowTop.gameObject.SetActive(false);
			m_ArrowBottom.gameObject.SetActive(false);
			return;
		}
		if (m_ScrollableArea.Value <= 0f)
		{
			m_ArrowTop.gameObject.SetActive(false);
			return;
		}
		if (m_ScrollableArea.Value >= 1f)
		{
			m_ArrowBottom.gameObject.SetActive(false);
			return;
		}
	}
	public override int GetDisplayDataCount()
	{
		return m_DataToShow.Count;
	}
	/// <summary>
	/// Clears every cached highlight, then finds the cached row that contains the clicked button.
	/// Its position plus m_FirstCachedItem gives the data index; for example, first cached item 4
	/// and the third cached row give 6. An out-of-range index returns without calling back.
	/// </summary>
	public void OnSlotButtonClick(tk2dUIItem uiItem)
	{
		int index = 0;
		int findIndex = -1;

		//解除之\選取
		foreach (var value in m_CachedContentItems)
		{
			value.GetComponent<cUI_EventListSlot>().SetSelected(false);
		}
		//設定選取
		foreach (var value in m_CachedContentItems)
		{
			//瀏覽所有的 項目 然後確認 此項目是否是 ui 上面的孩子
			if (uiItem.transform.IsChildOf(value))
			{
				findIndex = index;
				break;
			}
			index++;
		}
		m_NowClickID = m_FirstCachedItem + findIndex;
		//越界檢查
		if (m_NowClickID < 0 || m_NowClickID >= m_DataToShow.Count)
		{
			return;
		}

		m_CallBackFunc.Invoke(m_NowClickID);
		EventList.m_NowClickID = m_NowClickID;
	}
	private List<EventSlotData> m_DataToShow;
	#endregion
	/// <summary>
	/// For each cached row whose event is still new, its Background position, with z set to the
	/// collider centre, is tested against the scroll area's BoxCollider bounds. If inside, the
	/// event and its end time are recorded and saved.
	/// </summary>
	public void CheckIfShowNew(tk2dUIScrollableArea scrollableArea)
	{
		var bounds = scrollableArea.gameObject.GetComponent<BoxCollider>().bounds;
		int index = 0;
		foreach (var value in m_CachedContentItems)
		{
			EventSlotData eventSlotData = m_DataToShow[index + m_FirstCachedItem];
			if (Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfNewEvent(eventSlotData.m_TmpID))
			{
				var mark = value.Find("Background").transform;
				var markedPos = new Vector3(mark.position.x, mark.position.y, bounds.center.z);
				if (bounds.Contains(markedPos))
				{
					Project2App.instance.m_GameDataManager.m_GameSystemData.AddNewEvent(eventSlotData.m_TmpID, eventSlotData.m_EndTime);
					Project2App.instance.m_GameDataManager.SaveData();
				}
			}

			index += 1;
		}
	}
}
