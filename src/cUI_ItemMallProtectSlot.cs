/*
 * Store slot for protection offers. After base.SetData it clears the disable overlay and checks
 * the player's protectCD. While that cooldown runs, the slot is greyed and shows the time left;
 * otherwise it shows the duration the offer grants.
 */
using System;
using UnityEngine;

public class cUI_ItemMallProtectSlot : cUI_ItemMallBaseSlot
{
	public TextMesh m_CoolDownTitleText;

	public TextMesh m_CoolDownTimeText;

	public override void Init(GameObject GameObjectParent)
	{
		base.Init(GameObjectParent);
		m_CoolDownTitleText = GameObjectParent.transform.Find("ButtonGraphic/CoolDownContent/CoolDownTitleText").GetComponent<TextMesh>();
		m_CoolDownTimeText = GameObjectParent.transform.Find("ButtonGraphic/CoolDownContent/CoolDownTimeText").GetComponent<TextMesh>();
	}

	public override void SetData(S_ItemMall_Tmp sData)
	{
		if (sData == null)
		{
			return;
		}
		base.SetData(sData);
		// Cleared here, so any time-card overlay set by the base is dropped for this slot.
		m_BaseSprite_Disable.gameObject.SetActive(value: false);
		TimeSpan timeSpan = WelriNia.RemainTime(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectCD);
		if (timeSpan.TotalSeconds > 0.0)
		{
			m_BaseSprite_Disable.gameObject.SetActive(value: true);
			m_CoolDownTitleText.text = GameDataDB.StrID(1416);
			m_CoolDownTimeText.text = $"{WelriNia.TimeSpanToString(timeSpan)}";
		}
		else
		{
			// Each unit of Count grants five hours; for example, Count 3 gives a 15-hour span
			// passed to TimeSpanToString.
			TimeSpan timeSpan2 = new TimeSpan(sData.Count * 5, 0, 0);
			m_CoolDownTitleText.text = GameDataDB.StrID(1417);
			m_CoolDownTimeText.text = $"{WelriNia.TimeSpanToString(timeSpan2)}";
		}
	}

	public override void SetEmpty()
	{
		base.SetEmpty();
	}
}
