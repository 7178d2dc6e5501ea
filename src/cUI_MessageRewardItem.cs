/*
 * Shows one reward entry: icon, optional star or badge sprite, and an "X" amount. SpriteHelper
 * picks the sprites from the gift type, ID and gacha citizen GUID. The icon is then rescaled per
 * gift type so different kinds of art fit the same slot.
 */
using UnityEngine;

public class cUI_MessageRewardItem : MonoBehaviour
{
	public tk2dSprite m_Icon;

	public tk2dSprite m_StarLv;

	public TextMesh m_Amount;

	public void SetData(ENUM_GiftType giftType, int giftID, int amount, int gachaCitizenGUID)
	{
		SpriteHelper.SetGiftIconSprite(m_Icon, m_StarLv, giftType, giftID, gachaCitizenGUID);
		SetAmount(amount);
		// Scale is set after the sprite is chosen. Gift types not listed here keep whatever scale
		// the icon already had, so a reused item can keep 0.6 from an earlier binding.
		switch (giftType)
		{
		case ENUM_GiftType.ENUM_GiftType_SP:
			m_Icon.transform.localScale = new Vector3(1f, 1f, 1f);
			break;
		case ENUM_GiftType.ENUM_GiftType_Gold:
			m_Icon.transform.localScale = new Vector3(1f, 1f, 1f);
			break;
		case ENUM_GiftType.ENUM_GiftType_GachaTicket:
		{
			S_ItemMall_Tmp data = GameDataDB.ItemMallDB.GetData(giftID);
			// Any gachaCitizenGUID other than -1 shrinks the icon to 0.6, the same as citizen
			// gifts.
			if (gachaCitizenGUID != -1)
			{
				m_Icon.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
			}
			else if (data.IconResID == "Icon_Ticket_new")
			{
				m_Icon.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			else
			{
				m_Icon.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			break;
		}
		case ENUM_GiftType.ENUM_GiftType_Item:
			// IDs 14000–14999 inclusive get a 0.6 icon plus a fragment badge at full scale in the
			// star slot: 14005 gets the badge, 15000 a plain full-size icon.
			if (giftID >= 14000 && giftID <= 14999)
			{
				m_Icon.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
				m_StarLv.SetSprite("Icon_Fragment_2");
				m_StarLv.transform.localScale = new Vector3(1f, 1f, 1f);
				m_StarLv.gameObject.SetActive(value: true);
			}
			else
			{
				m_Icon.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			break;
		case ENUM_GiftType.ENUM_GiftType_Citizen:
			m_Icon.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
			break;
		case ENUM_GiftType.ENUM_GiftType_EP_STR:
		case ENUM_GiftType.ENUM_GiftType_EP_AGI:
		case ENUM_GiftType.ENUM_GiftType_EP_INT:
		case ENUM_GiftType.ENUM_GiftType_EP_ETC:
			m_Icon.transform.localScale = new Vector3(1f, 1f, 1f);
			break;
		case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
			m_Icon.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
			break;
		}
	}

	public void SetAmount(int amount)
	{
		// Amount 12 shows "X12". The outline font is refreshed only when a MitOutlineText is
		// attached.
		m_Amount.text = "X" + amount;
		MitOutlineText component = m_Amount.GetComponent<MitOutlineText>();
		if (!(component == null))
		{
			component.UpdateFont();
		}
	}
}
