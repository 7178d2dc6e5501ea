/*
 * Shows one citizen slot in a message view. Init must run first: it stores the parent and finds
 * the frame and its child sprites and text by fixed names. SetData then draws the citizen and its
 * star level, SetGodPowerData shows a power icon with its count, and SetEmpty hides all of these.
 */
using UnityEngine;

public class cUI_MessageCitizenSlot
{
	public tk2dSprite m_Frame;

	public tk2dSprite m_CitizenIcon;

	public tk2dSprite m_StarLV;

	public tk2dSprite m_GodPowerIcon;

	public TMPro.TextMeshPro m_GodPowerCount;

	private GameObject m_ParentObj;

	/// <summary>
	/// Each lookup uses a fixed child path. If a child is missing, Find returns null and the
	/// GetComponent call after it throws.
	/// </summary>
	public void Init(GameObject GameObjectParent)
	{
		m_ParentObj = GameObjectParent;
		m_Frame = GameObjectParent.transform.Find("Frame").GetComponent<tk2dSprite>();
		m_CitizenIcon = m_Frame.transform.Find("CitizenSprite").GetComponent<tk2dSprite>();
		m_StarLV = m_Frame.transform.Find("StarLV").GetComponent<tk2dSprite>();
		m_GodPowerIcon = m_Frame.transform.Find("GodPowerSprite").GetComponent<tk2dSprite>();
		m_GodPowerCount = m_Frame.transform.Find("GodPowerCount").GetComponent<TMPro.TextMeshPro>();
	}

	public void SetData(S_Citizen_Tmp sData)
	{
		if (sData == null)
		{
			SetEmpty();
			return;
		}
		// A null ResID leaves the citizen sprite from the previous binding. Both star sprite names
		// come from StarLV: for example, StarLV 3 gives "Icon_Star3" and "Frame1_Star3".
		if (sData.ResID != null)
		{
			m_CitizenIcon.SetSprite(sData.ResID);
		}
		m_StarLV.SetSprite("Icon_Star" + sData.StarLV);
		m_Frame.SetSprite("Frame1_Star" + sData.StarLV);
		m_CitizenIcon.gameObject.SetActive(value: true);
		m_StarLV.gameObject.SetActive(value: true);
	}

	public void SetGodPowerData(int powerIndex, int count)
	{
		// Only indexes 0–4 are drawn, and the sprite name is one-based: powerIndex 2 with count 5
		// shows "Icon_PlayerSkill3_new" and "X5". An index outside that range changes nothing.
		if (powerIndex >= 0 && powerIndex < 5)
		{
			m_GodPowerIcon.SetSprite($"Icon_PlayerSkill{powerIndex + 1}_new");
			m_GodPowerCount.text = "X" + count;
			m_GodPowerIcon.gameObject.SetActive(value: true);
			m_GodPowerCount.gameObject.SetActive(value: true);
		}
	}

	/// <summary>
	/// SetData does not re-show the power icon or count, so a slot reused after SetEmpty needs
	/// SetGodPowerData again.
	/// </summary>
	public void SetEmpty()
	{
		m_Frame.SetSprite("Frame1_new");
		m_CitizenIcon.gameObject.SetActive(value: false);
		m_StarLV.gameObject.SetActive(value: false);
		m_GodPowerIcon.gameObject.SetActive(value: false);
		m_GodPowerCount.gameObject.SetActive(value: false);
	}

	public void SetParentActive(bool isActive)
	{
		m_ParentObj.SetActive(isActive);
	}
}
