/*
 * Drives one mail row in the message list. Init hooks a row click to the detail box and the get
 * button to the claim flow. SetData fills the text, chooses how the get button looks, and stores
 * the MailShowData that both handlers read later. A claim first checks reward limits. If no limit
 * is exceeded, it requests the attachment at once. Otherwise it opens a confirmation box: its OK
 * button claims anyway, or, for citizen gifts, the two buttons close GUIMessage with a store flag
 * or a citizen-list flag set.
 */
using UnityEngine;

public class cUI_MessageMailSlot
{
	public tk2dUIItem m_Base;

	public TextMesh m_Title;

	public SmartTextMesh m_ContentText;

	public tk2dUIItem m_GetButton;

	public tk2dSprite m_GetBtnDisableSprite;

	private MailShowData m_MailShowData;

	public tk2dSprite m_NewIcon;

	public int m_SlotGUID;

	/// <summary>
	/// The handlers are added with +=, so running Init twice on the same object would fire each
	/// handler twice per click.
	/// </summary>
	public void Init(GameObject GameObjectParent)
	{
		m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
		m_Base.OnClickUIItem += ShowMessageContent;
		m_Title = m_Base.transform.Find("ButtonGraphic/TitleText").GetComponent<TextMesh>();
		m_ContentText = m_Base.transform.Find("ButtonGraphic/NoPicContent/Text").GetComponent<SmartTextMesh>();
		m_GetButton = m_Base.transform.Find("ButtonGraphic/GetButton").GetComponent<tk2dUIItem>();
		m_GetBtnDisableSprite = m_GetButton.transform.Find("ButtonGraphic_Disable").GetComponent<tk2dSprite>();
		m_NewIcon = GameObjectParent.transform.Find("ButtonGraphic/NewIcon").GetComponent<tk2dSprite>();
		m_GetButton.OnClickUIItem += GetGiftItem;
	}

	public void SetData(MailShowData sData, bool ifIsNew)
	{
		// Null data only logs, leaving the previous text and m_MailShowData in place.
		if (sData == null)
		{
			WelriNia.DebugErrorLogForUnityEditor("傳入資料為空資料");
			return;
		}
		// A mail without a title takes its name and note from the gift box template for giftBoxID.
		// Otherwise the mail's own text is used, converted from traditional to simplified Chinese
		// when the language is ZHCN.
		if (string.IsNullOrEmpty(sData.mailData.title))
		{
			S_GiftBox_Tmp data = GameDataDB.GiftBoxDB.GetData(sData.mailData.giftBoxID);
			m_Title.text = data.Name_CH;
			m_ContentText.UnwrappedText = data.Note_CH;
		}
		else if (Project2App.GetGameSystemData().languageType == ENUM_LanguageType.ENUM_LanguageType_ZHCN)
		{
			m_Title.text = ChineseConvertor.TCtoSC(sData.mailData.title);
			m_ContentText.UnwrappedText = ChineseConvertor.TCtoSC(sData.mailData.content);
		}
		else
		{
			m_Title.text = sData.mailData.title;
			m_ContentText.UnwrappedText = sData.mailData.content;
		}
		// The get button is hidden only when there is no gift box (-1) and the money type is
		// Priceless. Otherwise it is shown, but it is clickable only when attachState is 1; any
		// other value shows the disabled overlay instead.
		if (sData.mailData.giftBoxID == -1 && sData.mailData.moneyType == ENUM_MoneyType.ENUM_MoneyType_Priceless)
		{
			m_GetButton.gameObject.SetActive(value: false);
		}
		else
		{
			m_GetButton.gameObject.SetActive(value: true);
			if (sData.mailData.attachState == 1)
			{
				m_GetButton.enabled = true;
				m_GetBtnDisableSprite.gameObject.SetActive(value: false);
			}
			else
			{
				m_GetButton.enabled = false;
				m_GetBtnDisableSprite.gameObject.SetActive(value: true);
			}
		}
		if (ifIsNew)
		{
			m_NewIcon.gameObject.SetActive(value: true);
		}
		else
		{
			m_NewIcon.gameObject.SetActive(value: false);
		}
		// Layout is forced after the content changes so the wrapped text matches the new mail.
		m_ContentText.NeedsLayout = true;
		m_ContentText.ForceUpdate();
		// Stored last. GetGiftItem and ShowMessageContent read it, so they need at least one
		// SetData call with non-null data.
		m_MailShowData = sData;
	}

	private void GetGiftItem(tk2dUIItem uiItem)
	{
		WelriNia.CheckMailRewardLimitEnough(m_MailShowData.mailData, out var giftType, out var amount);
		// A Null gift type means no limit would be exceeded, so the claim goes ahead with no
		// prompt. Types not listed below return without doing anything.
		if (giftType == ENUM_GiftType.ENUM_GiftType_Null)
		{
			GetReward(null);
			return;
		}
		switch (giftType)
		{
		default:
			return;
		// For currencies and EP, the box's OK button claims anyway. For gold and SP, user guide 40
		// is also started if it has not been played yet.
		case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
		case ENUM_GiftType.ENUM_GiftType_Gold:
		case ENUM_GiftType.ENUM_GiftType_SP:
		case ENUM_GiftType.ENUM_GiftType_EP_STR:
		case ENUM_GiftType.ENUM_GiftType_EP_AGI:
		case ENUM_GiftType.ENUM_GiftType_EP_INT:
		case ENUM_GiftType.ENUM_GiftType_EP_ETC:
			Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
			Singleton<GUIOKCancelBox>.instance.SetMessage(WelriNia.GetRewardOverString(giftType, amount));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(GetReward);
			Singleton<GUIOKCancelBox>.instance.OpenEX();
			if (giftType == ENUM_GiftType.ENUM_GiftType_Gold || giftType == ENUM_GiftType.ENUM_GiftType_SP)
			{
				if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(40))
				{
					break;
				}
				Singleton<GUIUserGuide>.instance.PlayByGUID(40);
			}
			break;
		// For citizens, neither button claims. Cancel sends the player to the store and OK to the
		// citizen list, each by closing GUIMessage.
		case ENUM_GiftType.ENUM_GiftType_Citizen:
			Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
			Singleton<GUIOKCancelBox>.instance.SetMessage(WelriNia.GetRewardOverString(giftType, amount));
			Singleton<GUIOKCancelBox>.instance.SetCancelButtonText(GameDataDB.StrID(1424));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonText(GameDataDB.StrID(3601));
			Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(SetCallStore);
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(SetCallCitizenList);
			Singleton<GUIOKCancelBox>.instance.OpenEX();
			break;
		case ENUM_GiftType.ENUM_GiftType_GachaTicket:
		case ENUM_GiftType.ENUM_GiftType_Item:
			Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
			Singleton<GUIOKCancelBox>.instance.SetMessage(WelriNia.GetRewardOverString(giftType, amount));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(GetReward);
			Singleton<GUIOKCancelBox>.instance.OpenEX();
			break;
		}
	}

	private void GetReward(tk2dUIItem uiItem)
	{
		// The wait indicator appears only when GetMailAttachment returns true.
		if (JsonSlot_Mail.GetMailAttachment(m_MailShowData.Key))
		{
			Singleton<GUIWaitServerResponse>.instance.Show();
		}
	}

	private void ShowMessageContent(tk2dUIItem uiItem)
	{
		Singleton<GUIMessageMenuBox>.instance.Show(m_MailShowData);
	}

	public void SetCallStore(tk2dUIItem uiItem)
	{
		// The flag is set before CloseEX, so it is already in place when the message window starts
		// closing.
		Singleton<GUIMessage>.instance.m_callStore = true;
		Singleton<GUIMessage>.instance.CloseEX();
	}

	public void SetCallCitizenList(tk2dUIItem uiItem)
	{
		Singleton<GUIMessage>.instance.m_callCitizenList = true;
		Singleton<GUIMessage>.instance.CloseEX();
	}
}
