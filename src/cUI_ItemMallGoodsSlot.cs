/*
 * Extends the base slot for ordinary goods. After base.SetData it adds a quantity label, a
 * required-level notice, a sale-date window, purchase-limit text and a line with the owned count
 * or the current maximum. The caller passes buyCount, the number bought so far, which is shown
 * against the limit when the limit is above 1. The level check uses barrack level for the
 * BarrackStarLv service and castle level for every other service. Its result decides the disable
 * overlay at the end, replacing whatever the base set.
 */
using System;
using TMPro;
using UnityEngine;
using Robot;

public class cUI_ItemMallGoodsSlot : cUI_ItemMallBaseSlot
{
	public TextMeshPro m_SellCountText;

	public TextMesh m_NeedText;

	public GameObject m_LimitContent;

	public GameObject m_LimitTimeContent;

	public TextMesh m_LimitTimeText;

	public TextMesh m_RemainTimeText;

	public TextMesh m_LimitBuyText;

	public TextMesh m_LimitBuyCount;

	public TextMesh m_HaveCountText;

	public tk2dSlicedSprite m_MaxContent;

	public TextMesh m_MaxTxt;

	public override void Init(GameObject GameObjectParent)
	{
		base.Init(GameObjectParent);
		// Runs after base.Init, and the same rule applies: each path must exist in the prefab.
		m_SellCountText = GameObjectParent.transform.Find("ButtonGraphic/IconSprite/SellCountText").GetComponent<TextMeshPro>();
		m_NeedText = GameObjectParent.transform.Find("ButtonGraphic/NeedText").GetComponent<TextMesh>();
		m_LimitContent = GameObjectParent.transform.Find("ButtonGraphic/LimitContent").gameObject;
		m_LimitTimeContent = GameObjectParent.transform.Find("ButtonGraphic/LimitContent/LimitTimeContent").gameObject;
		m_LimitTimeText = m_LimitTimeContent.transform.Find("LimitTimeText").GetComponent<TextMesh>();
		m_RemainTimeText = m_LimitTimeContent.transform.Find("RemainTimeText").GetComponent<TextMesh>();
		m_RemainTimeText.gameObject.SetActive(value: false);
		m_LimitBuyText = m_LimitContent.transform.Find("LimitBuyText").GetComponent<TextMesh>();
		m_LimitBuyCount = m_LimitContent.transform.Find("LimitBuyCount").GetComponent<TextMesh>();
		m_HaveCountText = GameObjectParent.transform.Find("ButtonGraphic/HaveContent/HaveCountText").GetComponent<TextMesh>();
		m_MaxContent = GameObjectParent.transform.Find("ButtonGraphic/HaveContent/MaxContent").GetComponent<tk2dSlicedSprite>();
		m_MaxTxt = m_MaxContent.transform.Find("MaxText").GetComponent<TextMesh>();
		// The max label text is set once here; SetData only toggles it.
		m_MaxTxt.text = GameDataDB.StrID(174);
	}

	public void SetData(S_ItemMall_Tmp sData, int buyCount)
	{
		if (sData == null)
		{
			return;
		}
		base.SetData(sData);
		// The three AddMax services show "+N" and all others show "xN"; N0 adds the current
		// culture's group separators, so Count 1200 becomes "x1,200" in en-US.
		if (sData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Worker || sData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Citizen || sData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_BarrackStarLv)
		{
			m_SellCountText.text = $"+{sData.Count:N0}";
		}
		else
		{
			m_SellCountText.text = $"x{sData.Count:N0}";
		}
		m_SellCountText.gameObject.SetActive(value: true);
		// Hidden for priceless offers and for any offer with a purchase limit.
		if (sData.MoneyType == ENUM_MoneyType.ENUM_MoneyType_Priceless || sData.MaxBuyCount >= 0)
		{
			m_SellCountText.gameObject.SetActive(value: false);
		}
		// Read at the end to decide the disable overlay.
		bool hasRequiredLevel = true;
		if (sData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_BarrackStarLv)
		{
			int barrackLv = Project2App.instance.roleSystem.GetRoleData().GetBarrackLv();
			m_NeedText.gameObject.SetActive(value: false);
			if (barrackLv < sData.RequireLV)
			{
				hasRequiredLevel = false;
				m_NeedText.text = string.Format(GameDataDB.StrID(169), sData.RequireLV);
				m_NeedText.gameObject.SetActive(value: true);
			}
		}
		else
		{
			int castleLv = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();
			m_NeedText.gameObject.SetActive(value: false);
			if (castleLv < sData.RequireLV)
			{
				hasRequiredLevel = false;
				m_NeedText.text = string.Format(GameDataDB.StrID(106), sData.RequireLV);
				m_NeedText.gameObject.SetActive(value: true);
			}
		}
		m_LimitTimeContent.SetActive(value: false);
		// "-1" marks a missing bound. With either bound set, the date window replaces the level
		// notice in the same space. With both missing, the window stays hidden and any level
		// notice remains.
		if (sData.BeginTime != "-1" && sData.EndTime != "-1")
		{
			m_NeedText.gameObject.SetActive(value: false);
			m_LimitTimeContent.SetActive(value: true);
			DateTime beginTime = sData.GetBeginTime();
			DateTime endTime = sData.GetEndTime();
			// Formatted as year/month/day with "~" between the bounds; the text is wrapped at
			// width 12.
			m_LimitTimeText.text = TextMeshHelper.WarpWord($"{beginTime.Year}/{beginTime.Month}/{beginTime.Day}~[L]{endTime.Year}/{endTime.Month}/{endTime.Day}", 12);
		}
		else if (sData.BeginTime != "-1" && sData.EndTime == "-1")
		{
			m_NeedText.gameObject.SetActive(value: false);
			m_LimitTimeContent.SetActive(value: true);
			DateTime beginTime = sData.GetBeginTime();
			m_LimitTimeText.text = TextMeshHelper.WarpWord($"{beginTime.Year}/{beginTime.Month}/{beginTime.Day}~", 12);
		}
		else if (sData.BeginTime == "-1" && sData.EndTime != "-1")
		{
			m_NeedText.gameObject.SetActive(value: false);
			m_LimitTimeContent.SetActive(value: true);
			DateTime endTime = sData.GetEndTime();
			m_LimitTimeText.text = TextMeshHelper.WarpWord($"~{endTime.Year}/{endTime.Month}/{endTime.Day}", 12);
		}
		m_MaxContent.gameObject.SetActive(value: false);
		// A negative MaxBuyCount means no limit and shows the owned line. A limit of 0 hides both
		// limit labels. A limit of 1 shows the limit text at y 0. Above 1, the count line is added
		// and the limit text moves to y 25; for example, max 3 with 1 bought formats StrID(1452)
		// with 1 and 3.
		if (sData.MaxBuyCount < 0)
		{
			m_HaveCountText.gameObject.SetActive(value: true);
			m_LimitBuyText.gameObject.SetActive(value: false);
			m_LimitBuyCount.gameObject.SetActive(value: false);
		}
		else
		{
			m_HaveCountText.gameObject.SetActive(value: false);
			if (sData.MaxBuyCount > 0)
			{
				m_LimitBuyText.text = string.Format(GameDataDB.StrID(1405), sData.MaxBuyCount);
				m_LimitBuyText.gameObject.SetActive(value: true);
			}
			else
			{
				m_LimitBuyText.gameObject.SetActive(value: false);
			}
			Vector3 localPosition = m_LimitBuyText.transform.localPosition;
			if (sData.MaxBuyCount > 1)
			{
				m_LimitBuyCount.gameObject.SetActive(value: true);
				m_LimitBuyCount.text = string.Format(GameDataDB.StrID(1452), buyCount, sData.MaxBuyCount);
				localPosition.y = 25f;
			}
			else
			{
				m_LimitBuyCount.gameObject.SetActive(value: false);
				localPosition.y = 0f;
			}
			m_LimitBuyText.transform.localPosition = localPosition;
		}
		if (sData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_Item_Normal)
		{
			int ownedCount = 0;
			// A missing item entry counts as 0 owned.
			S_ItemData itemData_ByItemDBFID = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(sData.GetGUID());
			if (itemData_ByItemDBFID != null)
			{
				ownedCount += itemData_ByItemDBFID.count;
			}
			m_HaveCountText.text = $"{GameDataDB.StrID(1423)}{ownedCount:N0}";
			// A MaxHeap of -1 means no cap; otherwise MAX shows once the owned count reaches it.
			// Example: MaxHeap 99 with 99 owned shows it.
			if (sData.MaxHeap != -1 && ownedCount >= sData.MaxHeap)
			{
				m_MaxContent.gameObject.SetActive(value: true);
			}
		}
		else
		{
			// A service outside the three AddMax types shows 0.
			int currentMax = 0;
			if (sData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Worker)
			{
				currentMax = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Worker);
			}
			else if (sData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Citizen)
			{
				currentMax = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen);
			}
			else if (sData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_BarrackStarLv)
			{
				currentMax = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv);
			}
			m_HaveCountText.text = $"{GameDataDB.StrID(1423)}{currentMax:N0}";
		}
		// Set from the level check alone, so a time-card overlay from base.SetData is cleared
		// here.
		m_BaseSprite_Disable.gameObject.SetActive(value: false);
		if (!hasRequiredLevel)
		{
			m_BaseSprite_Disable.gameObject.SetActive(value: true);
		}
	}

	public override void SetEmpty()
	{
		base.SetEmpty();
	}
}
