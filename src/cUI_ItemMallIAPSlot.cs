/*
 * Store slot for real-money offers. After base.SetData it shows the sale window with a countdown,
 * the purchase limit and a newbie-sale banner. Its price text comes from the first PurchasableItem
 * in GUIItemMall's m_IAP_Items whose LocalId equals the record's GooglePlayID. A discounted offer
 * also shows a pre-discount price, worked back by dividing the store price by Discount/100.
 * UpdateRemainTime recomputes the countdown from m_EndTime, and m_DoUpdate marks the slots that
 * have a countdown.
 */
using System;
using UnityEngine;

public class cUI_ItemMallIAPSlot : cUI_ItemMallBaseSlot
{
	public GameObject m_LimitContent;

	public GameObject m_TimeLimitedContent;

	public TMPro.TextMeshPro m_TimeLimitedText;

	public GameObject m_LimitTimeContent;

	public TextMesh m_LimitTimeText;

	public TextMesh m_RemainTimeText;

	public TextMesh m_LimitBuyText;

	public TextMesh m_LimitBuyCount;

	public TextMesh PriceTextMesh;

	public TextMesh PrediscountedPriceTextMesh;

	/// <summary>
	/// End of the shown countdown: either the record's end time in local time, or the role's create
	/// time plus one day for newbie sales.
	/// </summary>
	private DateTime m_EndTime;

	/// <summary>
	/// True only when SetData found a sale end time or a newbie sale; false otherwise.
	/// </summary>
	public bool m_DoUpdate { get; private set; }

	public override void Init(GameObject GameObjectParent)
	{
		base.Init(GameObjectParent);
		m_TimeLimitedContent = GameObjectParent.transform.Find("ButtonGraphic/TimeLimited").gameObject;
		m_TimeLimitedText = m_TimeLimitedContent.transform.Find("BG/Limited").GetComponent<TMPro.TextMeshPro>();
		m_LimitContent = GameObjectParent.transform.Find("ButtonGraphic/LimitContent").gameObject;
		m_LimitTimeContent = GameObjectParent.transform.Find("ButtonGraphic/LimitContent/LimitTimeContent").gameObject;
		m_LimitTimeText = m_LimitTimeContent.transform.Find("LimitTimeText").GetComponent<TextMesh>();
		m_RemainTimeText = m_LimitTimeContent.transform.Find("RemainTimeText").GetComponent<TextMesh>();
		m_LimitBuyText = m_LimitContent.transform.Find("LimitBuyText").GetComponent<TextMesh>();
		m_LimitBuyCount = m_LimitContent.transform.Find("LimitBuyCount").GetComponent<TextMesh>();
		PriceTextMesh = GameObjectParent.transform.Find("ButtonGraphic/MoneyBGSprite/MoneyIcon/PriceTextMesh").GetComponent<TextMesh>();
		PrediscountedPriceTextMesh = GameObjectParent.transform.Find("ButtonGraphic/MoneyBGSprite/MoneyIcon/PrediscountedPriceTextMesh").GetComponent<TextMesh>();
	}

	public void SetData(S_ItemMall_Tmp sData, int buyCount)
	{
		if (sData == null)
		{
			return;
		}
		base.SetData(sData);
		m_LimitTimeContent.SetActive(value: false);
		m_RemainTimeText.gameObject.SetActive(value: false);
		// Reset before the checks below so a reused slot loses its old countdown.
		m_DoUpdate = false;
		if (sData.BeginTime != "-1" && sData.EndTime != "-1")
		{
			m_LimitTimeContent.SetActive(value: true);
			DateTime beginTime = sData.GetBeginTime();
			DateTime endTime = sData.GetEndTime();
			// Both bounds are converted to local time before display and before the countdown.
			beginTime = beginTime.ToLocalTime();
			endTime = endTime.ToLocalTime();
			if (m_IsBigSlot)
			{
				m_LimitTimeText.text = TextMeshHelper.WarpWord($"{beginTime.Year}/{beginTime.Month}/{beginTime.Day}~[L]{endTime.Year}/{endTime.Month}/{endTime.Day}", 12);
			}
			else
			{
				m_LimitTimeText.text = TextMeshHelper.WarpWord($"{beginTime.Year}/{beginTime.Month}/{beginTime.Day}~[L]{endTime.Year}/{endTime.Month}/{endTime.Day}", 12);
			}
			TimeSpan timeSpan = WelriNia.RemainTime(endTime);
			m_EndTime = endTime;
			m_DoUpdate = true;
			// The countdown text shows only while time remains, but m_DoUpdate is already true
			// even if the end has passed.
			if (timeSpan.TotalSeconds > 0.0)
			{
				m_RemainTimeText.gameObject.SetActive(value: true);
				m_RemainTimeText.text = string.Format(GameDataDB.StrID(1406), WelriNia.TimeSpanToString(timeSpan));
			}
		}
		bool flag = WelriNia.CheckIfNewbieOnSale(sData.GetGUID());
		m_LimitBuyText.gameObject.SetActive(value: false);
		m_LimitBuyCount.gameObject.SetActive(value: false);
		// Any limit above 0 hides the sale countdown text. A limit above 1, or a newbie sale, adds
		// a second line and lifts the limit text to y 25; for a newbie sale that line is fixed
		// text rather than bought/max.
		if (sData.MaxBuyCount > 0)
		{
			m_RemainTimeText.gameObject.SetActive(value: false);
			m_LimitBuyText.text = string.Format(GameDataDB.StrID(1405), sData.MaxBuyCount);
			m_LimitBuyText.gameObject.SetActive(value: true);
			Vector3 localPosition = m_LimitBuyText.transform.localPosition;
			if (sData.MaxBuyCount > 1 || flag)
			{
				m_LimitBuyCount.gameObject.SetActive(value: true);
				if (flag)
				{
					m_LimitBuyCount.text = string.Format(GameDataDB.StrID(1457));
				}
				else
				{
					m_LimitBuyCount.text = string.Format(GameDataDB.StrID(1452), buyCount, sData.MaxBuyCount);
				}
				localPosition.y = 25f;
			}
			else
			{
				localPosition.y = 0f;
			}
			m_LimitBuyText.transform.localPosition = localPosition;
		}
		m_TimeLimitedContent.gameObject.SetActive(value: false);
		// A newbie sale shows the banner and a countdown to the role's create time plus one day.
		// It replaces the date text in the same position and overrides the hiding done in the
		// limit block. It also overwrites m_EndTime.
		if (flag)
		{
			m_TimeLimitedContent.gameObject.SetActive(value: true);
			m_TimeLimitedText.text = string.Format(GameDataDB.StrID(1456));
			TimeSpan timeSpan2 = WelriNia.RemainTime(Project2App.instance.roleSystem.GetRoleData().baseRoleData.createTime.AddDays(1.0));
			m_LimitTimeContent.SetActive(value: true);
			m_RemainTimeText.gameObject.SetActive(value: true);
			m_LimitTimeText.gameObject.SetActive(value: false);
			m_RemainTimeText.text = string.Format(GameDataDB.StrID(1406), WelriNia.TimeSpanToString(timeSpan2));
			m_RemainTimeText.gameObject.transform.localPosition = m_LimitTimeText.gameObject.transform.localPosition;
			m_EndTime = Project2App.instance.roleSystem.GetRoleData().baseRoleData.createTime.AddDays(1.0);
			m_DoUpdate = true;
		}
		m_LocalID = sData.GooglePlayID;
		string text = "";
		float num = 0f;
		// No match leaves an empty price string and a price of 0, which hides PriceTextMesh below.
		foreach (PurchasableItem iAP_Item in Singleton<GUIItemMall>.instance.m_IAP_Items)
		{
			if (iAP_Item.LocalId == sData.GooglePlayID)
			{
				text = iAP_Item.localizedPriceString;
				num = iAP_Item.priceInLocalCurrency;
				break;
			}
		}
		// A zero fractional part is trimmed, so "$4.00" becomes "$4". The trim is skipped if the part
		// after the dot is not purely numeric.
		string[] array = text.Split('.');
		if (array.Length >= 2 && int.TryParse(array[1], out int result) && result == 0)
		{
			text = text.Replace(".00", "");
		}
		m_NormalMoneyText.gameObject.SetActive(value: false);
		if (!string.IsNullOrEmpty(text))
		{
			PriceTextMesh.text = text;
			PriceTextMesh.gameObject.SetActive(value: true);
			PriceTextMesh.GetComponent<MitOutlineText>().UpdateFont();
		}
		else
		{
			PriceTextMesh.gameObject.SetActive(value: false);
		}
		// Discount is the percent paid, so 100 means no discount. Example: price 4.99 with
		// Discount 50 gives a badge of "50%" and a pre-discount value of 4.99 / 0.5 = 9.98.
		if (sData.Discount < 100)
		{
			if (!m_FlareEffect.activeInHierarchy)
			{
				m_FlareEffect.SetActive(value: true);
			}
			m_PercentContent.SetActive(value: true);
			m_PercentText.text = $"{100 - sData.Discount:N0}%";
			PrediscountedPriceTextMesh.gameObject.SetActive(value: true);
			float num2 = num / ((float)sData.Discount / 100f);
			float num3 = (float)Math.Floor(num);
			num3 = num - num3;
			if (num3 == 0f)
			{
				Math.Floor(num2);
			}
			// The number is formatted with no decimals when the store string had a zero fraction,
			// and with two decimals otherwise; removing it from the store string leaves the
			// currency symbol when both format the number alike.
			string text2 = $"{num:N0}";
			if (array.Length >= 2)
			{
				if (int.TryParse(array[1], out int result2) && result2 == 0)
				{
					text2 = $"{num:N0}";
				}
				else
				{
					text2 = $"{num:N2}";
				}
			}
			string oldValue = text.Replace(text2, "");
			// Example: "$4.99" at Discount 50 becomes "$9.98", while a trimmed "$4" at Discount 50
			// becomes "$8".
			if (text.Split('.').Length >= 2)
			{
				PrediscountedPriceTextMesh.text = $"{oldValue}{num2:N}";
			}
			else
			{
				PrediscountedPriceTextMesh.text = $"{oldValue}{num2:N0}";
			}
			PriceTextMesh.text = $"{text:N0}";
			PriceTextMesh.GetComponent<MitOutlineText>().UpdateFont();
			PrediscountedPriceTextMesh.GetComponent<MitOutlineText>().UpdateFont();
		}
		else
		{
			PrediscountedPriceTextMesh.gameObject.SetActive(value: false);
		}
	}

	public override void SetEmpty()
	{
		base.SetEmpty();
	}

	public bool UpdateRemainTime()
	{
		// Refreshes the text even after the end has passed, and returns true only once the
		// remaining span is negative; exactly zero still returns false.
		TimeSpan timeSpan = WelriNia.RemainTime(m_EndTime);
		m_RemainTimeText.text = string.Format(GameDataDB.StrID(1406), WelriNia.TimeSpanToString(timeSpan));
		if (timeSpan.TotalSeconds < 0.0)
		{
			return true;
		}
		return false;
	}
}
