/*
 * One message object with two layouts. SetMessage fills the reward layout with a gift icon, star
 * sprite and amount, and scales the icon by gift type. SetTextMessage shows a plain text line
 * instead, and each method turns its own layout on and the other one off.
 */
using UnityEngine;

/// <summary>
/// Systematic Message (CrystalReward.icon_ hide by default)
/// </summary>
public class PopRewardMessage : MonoBehaviour
{
	public tk2dSprite m_BG;
	// Reward
	public GameObject m_RewardContent;
	public TextMesh m_Title;
	public tk2dSprite m_Icon;
	public tk2dSprite m_StarLv;
	public TextMesh m_Amount;
	
	// OnlyTextContent
	public GameObject m_OnlyTextContent;
	public TextMesh m_Message;

	protected virtual void Awake()
	{
		m_Title.text = GameDataDB.StrID(177);
	}

	public void SetMessage(ENUM_GiftType giftType, int giftID, int amount, int gachaCitizenGUID)
	{
		SpriteHelper.SetGiftIconSprite(m_Icon, m_StarLv, giftType, giftID, gachaCitizenGUID);
		// amount
		SetAmount(amount);
		// Gift types not listed here keep whatever icon scale they already had.
		switch (giftType)
		{
			case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
				m_Icon.transform.localScale = new Vector3(0.9f, 0.9f, 1);
				break;
			case ENUM_GiftType.ENUM_GiftType_Gold:
				m_Icon.transform.localScale = new Vector3(0.8f, 0.8f, 1);
				break;
			case ENUM_GiftType.ENUM_GiftType_SP:
				m_Icon.transform.localScale = new Vector3(0.8f, 0.8f, 1);
				break;
			case ENUM_GiftType.ENUM_GiftType_GachaTicket:
				{
					S_ItemMall_Tmp dataRef = GameDataDB.ItemMallDB.GetData(giftID);
					// Any gachaCitizenGUID other than -1 gives 0.5; otherwise the ticket's
					// IconResID chooses between 0.9 and 0.5.
					if (gachaCitizenGUID != -1)
					{
						m_Icon.transform.localScale = new Vector3(0.5f, 0.5f, 1);
					}
					else
					{
						if (dataRef.IconResID == "Icon_Ticket_new")
						{
							m_Icon.transform.localScale = new Vector3(0.9f, 0.9f, 1);
						}
						else
						{
							m_Icon.transform.localScale = new Vector3(0.5f, 0.5f, 1);
						}
					}
				}
				break;
			case ENUM_GiftType.ENUM_GiftType_Item:
				// 公会专属道具
				if (giftID >= 14000 && giftID <= 14999)
				{
					// IDs 14000 to 14999 inclusive get a 0.5 icon, with the star sprite replaced
					// by Icon_Fragment_2 at 0.84 and shown; other items use 0.8.
					m_Icon.transform.localScale = new Vector3(0.5f, 0.5f, 1);
					m_StarLv.SetSprite("Icon_Fragment_2");
					m_StarLv.transform.localScale = new Vector3(0.84f, 0.84f, 1);
					m_StarLv.gameObject.SetActive(true);
				}
				else
				{
					m_Icon.transform.localScale = new Vector3(0.8f, 0.8f, 1);
				}
				break;
			case ENUM_GiftType.ENUM_GiftType_Citizen:
				m_Icon.transform.localScale = new Vector3(0.5f, 0.5f, 1);
				break;
			case ENUM_GiftType.ENUM_GiftType_EP_STR:
			case ENUM_GiftType.ENUM_GiftType_EP_AGI:
			case ENUM_GiftType.ENUM_GiftType_EP_INT:
			case ENUM_GiftType.ENUM_GiftType_EP_ETC:
				m_Icon.transform.localScale = new Vector3(0.8f, 0.8f, 1);
				break;
		}
		m_RewardContent.gameObject.SetActive(true);
		m_OnlyTextContent.gameObject.SetActive(false);
	}

	public void SetAmount(int amount)
	{
		// An amount of 5 shows as "X5".
		m_Amount.text = "X" + amount.ToString();
	}

	public void SetTextMessage(string message)
	{
		m_Message.text = message;
		// UpdateFont is called after the text changes so the outline text follows the new content.
		m_Message.GetComponent<MitOutlineText>().UpdateFont();
		m_RewardContent.gameObject.SetActive(false);
		m_OnlyTextContent.gameObject.SetActive(true);
	}
}
