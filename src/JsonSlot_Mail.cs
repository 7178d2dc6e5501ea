/*
 * Handles mail attachment claims and serial code redemption. GetMailAttachment sends a mail
 * position, after rejecting mail that has no gift box and a Priceless money type. The attachment
 * listener resolves the mail from role mailData by iPos. If the position is not there and the type
 * is a serial reward, it builds an S_MailData from emMailType and iGiftBoxID instead. It then pops
 * one HUD message per reward item from WelriNia.GetRewardItemList. GetSerialReward sends the
 * serial string unchecked, and its listener maps failure codes to texts or calls RedeemInput on
 * success.
 */
using UnityEngine;
using System.Collections.Generic;
using GameFramework;

public class JSONPG_CtoS_GetMailAttachment {
	public int PKID = 800;
	/// <summary>
	/// Key into the role's mailData. The result echoes it so the listener can find the same mail.
	/// </summary>
	public int iPos;
}

public class JSONPG_StoC_GetMailAttachmentResult {
	public int PKID = 801;
	public ENUM_GetMailAttachmentResult emResult;
	public int iPos;
    public ENUM_MailType emMailType;//新增 服务器API需求
    /// <summary>
    /// Read only when iPos is not in mailData and emMailType is the serial reward type.
    /// </summary>
    public int iGiftBoxID;
}

public class JSONPG_CtoS_GetSerialReward {
	public int PKID = 802;
	/// <summary>
	/// Sent exactly as given, with no trimming or validation.
	/// </summary>
	public string strSerial;
}

public class JSONPG_StoC_GetSerialRewardResult {
	public int PKID = 803;
	public ENUM_GetSerialRewardResult emResult;
}

public class JsonSlot_Mail : BaseHandler
{
	public JsonSlot_Mail(NetGameApplication gameApplication) : base(gameApplication){}

	protected override void initServerHandler()
	{
		registerServerListener(PacketID.ENUM_JSONPG_StoC_GetMailAttachmentResult, typeof(JSONPG_StoC_GetMailAttachmentResult), _JSONPG_StoC_GetMailAttachmentResult);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_GetSerialRewardResult, typeof(JSONPG_StoC_GetSerialRewardResult), _JSONPG_StoC_GetSerialRewardResult);
	}

    // 后端移除iMessageConfigDBFID和byContentDBFID两个字段
    // 服务器api更新 移除iMessageConfigDBFID和byContentDBFID两个字段 以及常用的两个字段 emMailType, iGiftBoxID
    // emMailType = ENUM_MailType_Sys_SerialReward,
    // iGiftBoxID = iSerialReward
    private void _JSONPG_StoC_GetMailAttachmentResult(object data)
	{
		JSONPG_StoC_GetMailAttachmentResult jSONPG_StoC_GetMailAttachmentResult = data as JSONPG_StoC_GetMailAttachmentResult;
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		// Every failure shows the same prefix text followed by the numeric result code.
		if (jSONPG_StoC_GetMailAttachmentResult.emResult != ENUM_GetMailAttachmentResult.ENUM_GetMailAttachmentRs_Success)
		{
			string info = "";
			switch(jSONPG_StoC_GetMailAttachmentResult.emResult)
			{
				case ENUM_GetMailAttachmentResult.ENUM_GetMailAttachmentRs_NotExist:
				case ENUM_GetMailAttachmentResult.ENUM_GetMailAttachmentRs_NoProcess:
				case ENUM_GetMailAttachmentResult.ENUM_GetMailAttachmentRs_HasReceived:
				case ENUM_GetMailAttachmentResult.ENUM_GetMailAttachmentRs_ItemNotExist:
					info = GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7183);
					break;
				default:
					info = GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7183);
					break;
			}
			info += string.Format(GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7106), (int)jSONPG_StoC_GetMailAttachmentResult.emResult);

			Singleton<GUIMessageBox>.instance.Show(info, GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7101), ENUM_MessageBoxType.OK);
			return;
		}

		// 顯示獲選到什麼
		S_MailData mailData = null;
        //先從正常信件資料(首頁信件)檢查
		if (Project2App.instance.roleSystem.GetRoleData().mailData.ContainsKey(jSONPG_StoC_GetMailAttachmentResult.iPos))
		{
			// A key that is present but maps to null logs in the editor and stops without any HUD
			// message.
			mailData = Project2App.instance.roleSystem.GetRoleData().mailData[jSONPG_StoC_GetMailAttachmentResult.iPos];
			if (mailData == null)
			{
				WelriNia.DebugErrorLogForUnityEditor("Client端信件資料錯誤");
				return;
			}
		}
        //再看是否是兌換碼 ENUM_MailType_Sys_SerialReward
        else if (jSONPG_StoC_GetMailAttachmentResult.emMailType == ENUM_MailType.ENUM_MailType_Sys_SerialReward)
        {
            // Builds mail data only from the packet's type and gift box id, with money type
            // Priceless.
            mailData = new S_MailData();
            mailData.mailType = jSONPG_StoC_GetMailAttachmentResult.emMailType;
            mailData.giftBoxID = jSONPG_StoC_GetMailAttachmentResult.iGiftBoxID;
			mailData.moneyType = ENUM_MoneyType.ENUM_MoneyType_Priceless;
        }

		// Reached when iPos is not in mailData and the type is not a serial reward. It logs and
		// returns.
		if (mailData == null)
		{
			WelriNia.DebugErrorLogForUnityEditor("mailData 錯誤");
			return;
		}
        
		S_GiftBox_Tmp giftBoxData = null;
		// A giftBoxID of -1 means no gift box. A missing template logs but continues, so the pop
		// messages then use citizen GUID -1.
		if (mailData.giftBoxID != -1)
		{
			giftBoxData = GameDataDB.GiftBoxDB.GetData(mailData.giftBoxID);
			if (giftBoxData == null)
			{
				WelriNia.DebugErrorLogForUnityEditor("無法取得禮包樣版");
			}
		}

		S_GiftBox_Tmp newGiftBoxData = new S_GiftBox_Tmp();

        //获得信件奖励道具列表头像以及主公百扯需求
		List<RewardItemData> rewardItemList = WelriNia.GetRewardItemList(mailData, ref newGiftBoxData);

		// One HUD pop message per reward item. The citizen GUID comes from the gift box template
		// when it exists, and is -1 otherwise.
		for(int index = 0; index < rewardItemList.Count; index++)
		{
			RewardItemData rewardItem = rewardItemList[index];
			if (giftBoxData == null)
			{
                GUIHUD.instance.AddPopMessage(rewardItem.m_GiftType, rewardItem.m_GiftID, rewardItem.m_Amount, -1);
			}
			else
			{
				GUIHUD.instance.AddPopMessage(rewardItem.m_GiftType, rewardItem.m_GiftID, rewardItem.m_Amount, giftBoxData.CitizenGUID);
            }
        }
        
	}

	/// <summary>
	/// ScopeFail, PlayerNotExist and ItemNotExist show the generic text plus the numeric code.
	/// SerialNotExist, HasReceived and GroupHasReceived each have their own text. Other failures
	/// show the generic text without a code.
	/// </summary>
	private void _JSONPG_StoC_GetSerialRewardResult(object data)
	{
		JSONPG_StoC_GetSerialRewardResult jSONPG_StoC_GetSerialRewardResult = data as JSONPG_StoC_GetSerialRewardResult;
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		if (jSONPG_StoC_GetSerialRewardResult.emResult != ENUM_GetSerialRewardResult.ENUM_GetSerialRewardRs_Success)
		{
			string info = "";
			switch(jSONPG_StoC_GetSerialRewardResult.emResult)
			{
				case ENUM_GetSerialRewardResult.ENUM_GetSerialRewardRs_ScopeFail:
				case ENUM_GetSerialRewardResult.ENUM_GetSerialRewardRs_PlayerNotExist:
				case ENUM_GetSerialRewardResult.ENUM_GetSerialRewardRs_ItemNotExist:
					info = GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7184) + 
							string.Format(GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7106), (int)jSONPG_StoC_GetSerialRewardResult.emResult);
					break;
				case ENUM_GetSerialRewardResult.ENUM_GetSerialRewardRs_SerialNotExist:
					info = GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7185);
					break;
				case ENUM_GetSerialRewardResult.ENUM_GetSerialRewardRs_HasReceived:
					info = GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7186);
					break;
				case ENUM_GetSerialRewardResult.ENUM_GetSerialRewardRs_GroupHasReceived:
					info = GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7187);
					break;
				default:
					info = GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7184);
					break;
			}

			Singleton<GUIMessageBox>.instance.Show(info, GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7101), ENUM_MessageBoxType.OK);
			return;
		}
        
        Singleton<RedeemInput>.instance.GetRedeemSuccess();
	}

	static public bool GetMailAttachment(int pos)
	{
		// A giftBoxID of -1 with a Priceless money type is rejected with a literal message box.
		// Any other mail is sent without showing the waiting overlay.
		S_MailData mailData = Project2App.instance.roleSystem.GetRoleData().mailData[pos];
		if (mailData.giftBoxID == -1 && mailData.moneyType == ENUM_MoneyType.ENUM_MoneyType_Priceless)
		{
			Singleton<GUIMessageBox>.instance.Show("信件錯誤", "信件錯誤", ENUM_MessageBoxType.OK);
			return false;
		}
		JSONPG_CtoS_GetMailAttachment Packet = new JSONPG_CtoS_GetMailAttachment();
		Packet.iPos = pos;
		SwdServerService.send(Packet);


		return true;
	}

	static public bool GetSerialReward(string serial)
	{
        // No local validation, so this always returns true once the packet is handed to
        // SwdServerService.send.
        JSONPG_CtoS_GetSerialReward Packet = new JSONPG_CtoS_GetSerialReward();
        Packet.strSerial = serial;
        SwdServerService.send(Packet);
        return true;
    }
}
