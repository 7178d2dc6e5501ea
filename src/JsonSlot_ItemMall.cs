/*
 * Defines the JSON packet classes for item mall, gacha, in-app purchase, time card bonus and item
 * use traffic, plus a handler that binds one listener per server-to-client packet and offers
 * static helpers that build and send the client-to-server ones. Each send helper fills a packet
 * object and passes it to SwdServerService.send. ItemMallBuy first runs local checks; if they
 * pass, it shows the wait-for-server overlay (except for DBFID 2105) and marks a point transfer on
 * GUIWaitServerResponse. The result listeners close that overlay with CloseEX and report failures
 * through GUIMessageBox, using the result enum's integer value. On success they update role data
 * and refresh the GUI singletons that are awake and active in the hierarchy. The buy history
 * listeners keep the role's itemMallBuyHistory list in step with the server, with at most one
 * entry per item DBFID.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;
using GameFramework;
using Holoville.HOTween;
using Robot;

public class JSONPG_StoC_ItemMallBuyHistory
{
	/// <summary>
	/// Packet id carried in the JSON body. Each packet class sets its own default, and nothing in
	/// these files reassigns it.
	/// </summary>
	public int PKID = 400;
	/// <summary>
	/// Key for the history list. The listener adds no entry when this DBFID is already present.
	/// </summary>
	public int iItemDBFID;
	/// <summary>
	/// Copied into S_ItemMallBuyHistory.count only when the entry is new.
	/// </summary>
	public int iCount;
}

public class JSONPG_StoC_DelItemMallBuyHistory
{
	public int PKID = 401;
	/// <summary>
	/// The value -1 clears the whole history list. Any other value removes the one matching entry,
	/// and does nothing if no entry matches.
	/// </summary>
	public int iItemDBFID;
}

public class JSONPG_StoC_GachaResult
{
	public int PKID = 402;
	public ENUM_GachaResult emResult;
	public ENUM_GachaType emType;
	/// <summary>
	/// Only forwarded to GUISummon.AddSummonResultData, never stored.
	/// </summary>
	public int iGachaLv;
    /// <summary>
    /// For the citizen gacha types this is the citizen id passed to CreateCitizen and
    /// AddNewSummonCitizen. For the GiftBox type it is only forwarded to GUISummon.
    /// </summary>
    public int iArgument;
}

public class JSONPG_StoC_IAPBuyResult {
    public int PKID = 403;
    public ENUM_IAPBuyResult emResult;
    /// <summary>
    /// Looked up in GameDataDB.ItemMallDB to choose between time card and gift box handling. It is
    /// also passed to WelriNia.AddItemMallBuyCount when the mall window is open.
    /// </summary>
    public int iTmpID;//開始遊戲初期是否已收到IAP驗證成功，用TmpID提供Client端判別最後處理
}

public class JSONPG_CtoS_QueryItemMallPoint
{
    public int PKID = 410;
}

public class JSONPG_CtoS_ItemMallBuy {
    public int PKID = 420;
    /// <summary>
    /// The item mall template id. ItemMallBuy rejects it before sending if ItemMallDB has no
    /// template for it.
    /// </summary>
    public int iItemDBFID;
    /// <summary>
    /// ItemMallBuy only sends values from 1 to 100.
    /// </summary>
    public int iCount;
    /// <summary>
    /// The four values are sent as given and echoed in the result. The result listener reads
    /// iValue1 as a building id for DBFID 2107 and casts iValue3 to ENUM_ItemMallUseType for
    /// ProcessUseData.
    /// </summary>
    public int iValue1;
    public int iValue2;
    public int iValue3;
    public int iValue4;
}

public class JSONPG_StoC_ItemMallBuyResult { 
    public int PKID = 421;
    public ENUM_ItemMallBuyResult emResult;
    /// <summary>
    /// The listener dispatches on this id through independent range and equality tests, so a single
    /// value can trigger several blocks.
    /// </summary>
    public int iItemDBFID;
    public int iCount;
    public int iValue1;
    public int iValue2;
    public int iValue3;
    public int iValue4;
}

public class JSONPG_CtoS_GetTimeCardBonus {
	public int PKID = 422;
}

public class JSONPG_StoC_GetTimeCardBonusResult {
	public int PKID = 423;
	public ENUM_GetTimeCardBonusResult emResult;
	/// <summary>
	/// Forwarded to GUILoginReward.GotCardRewardCallback when that window is showing.
	/// </summary>
	public int iTimeCard_TmpID;
}

public class JSONPG_CtoS_UseItem {
    public int PKID = 424;
    /// <summary>
    /// Item id sent as given. UseItem does no local check on it.
    /// </summary>
    public int iGUID;
}
	
public class JSONPG_StoC_UseItemResult { 
    public int PKID = 425;
    public ENUM_UseItemResult emResult;
    public int iGUID;
}


/// <summary>
/// The listeners are private instance methods that receive the deserialized packet as object. The
/// send helpers are static, so callers use them without a handler instance.
/// </summary>
public class JsonSlot_ItemMall : BaseHandler
{
	public JsonSlot_ItemMall(NetGameApplication gameApplication) : base(gameApplication){}

	/// <summary>
	/// Binds each server-to-client packet id to the class its JSON is read into and to the listener
	/// that receives the object.
	/// </summary>
	protected override void initServerHandler()
	{
		registerServerListener(PacketID.ENUM_JSONPG_StoC_ItemMallBuyHistory, typeof(JSONPG_StoC_ItemMallBuyHistory), _JSONPG_StoC_ItemMallBuyHistory);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_DelItemMallBuyHistory, typeof(JSONPG_StoC_DelItemMallBuyHistory), _JSONPG_StoC_DelItemMallBuyHistory);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_GachaResult, typeof(JSONPG_StoC_GachaResult), _JSONPG_StoC_GachaResult);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_IAPBuyResult, typeof(JSONPG_StoC_IAPBuyResult), _JSONPG_StoC_IAPBuyResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_ItemMallBuyResult, typeof(JSONPG_StoC_ItemMallBuyResult), _JSONPG_StoC_ItemMallBuyResult);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_GetTimeCardBonusResult, typeof(JSONPG_StoC_GetTimeCardBonusResult), _JSONPG_StoC_GetTimeCardBonusResult);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_UseItemResult, typeof(JSONPG_StoC_UseItemResult), _JSONPG_StoC_UseItemResult);
	}

	/// <summary>
	/// Adds one history entry per item DBFID. A second packet for a DBFID already in the list is
	/// logged in the editor and dropped, so the existing entry's count is left as it was.
	/// </summary>
	private void _JSONPG_StoC_ItemMallBuyHistory(object data)
	{
		JSONPG_StoC_ItemMallBuyHistory jSONPG_StoC_ItemMallBuyHistory = data as JSONPG_StoC_ItemMallBuyHistory;
        S_ItemMallBuyHistory sitemMallBuyHistory = new S_ItemMallBuyHistory();
        sitemMallBuyHistory.itemDBFID = jSONPG_StoC_ItemMallBuyHistory.iItemDBFID;
        sitemMallBuyHistory.count = jSONPG_StoC_ItemMallBuyHistory.iCount;

        // This is the role's live list, so Add and Find act directly on role state.
        List<S_ItemMallBuyHistory> dataItemMallBuyHistory = Project2App.instance.roleSystem.GetRoleData().itemMallBuyHistory;
        if (dataItemMallBuyHistory.Find(x => x.itemDBFID.Equals(sitemMallBuyHistory.itemDBFID)) == null)
        {
            dataItemMallBuyHistory.Add(sitemMallBuyHistory);
        }
        else 
        {
			WelriNia.DebugErrorLogForUnityEditor("_JSONPG_StoC_ItemMallBuyHistory 資料已存在,DBFID:" + sitemMallBuyHistory.itemDBFID.ToString());
		}
	}

	private void _JSONPG_StoC_DelItemMallBuyHistory(object data)
	{
		JSONPG_StoC_DelItemMallBuyHistory jSONPG_StoC_DelItemMallBuyHistory = data as JSONPG_StoC_DelItemMallBuyHistory;
        List<S_ItemMallBuyHistory> itemMallBuyHistory = Project2App.instance.roleSystem.GetRoleData().itemMallBuyHistory;
        // The value -1 is the clear-all marker. It is checked before any lookup, so no entry with
        // DBFID -1 is ever searched for.
        if (jSONPG_StoC_DelItemMallBuyHistory.iItemDBFID == -1)
        {
            itemMallBuyHistory.Clear();
        }
        else
        {
            S_ItemMallBuyHistory remove = itemMallBuyHistory.Find(x => x.itemDBFID.Equals(jSONPG_StoC_DelItemMallBuyHistory.iItemDBFID));
            if (remove != null)
            {
                itemMallBuyHistory.Remove(remove);
            }
        }
	}

	//抽到公民後,才塞到client端
	private void _JSONPG_StoC_GachaResult(object data)
	{
        // Only a success result changes state. The three citizen gacha types spawn the citizen on
        // the map, record it in game system data, then feed the summon and mall windows if they
        // are open. Plain GiftBox gacha only feeds the summon window. Other success types do
        // nothing.
        JSONPG_StoC_GachaResult jSONPG_StoC_GachaResult = data as JSONPG_StoC_GachaResult;
        if (jSONPG_StoC_GachaResult.emResult == ENUM_GachaResult.ENUM_GachaRs_Success)
        {
            if (jSONPG_StoC_GachaResult.emType == ENUM_GachaType.ENUM_GachaType_Advanced || 
                jSONPG_StoC_GachaResult.emType == ENUM_GachaType.ENUM_GachaType_Citizen_GM || 
                jSONPG_StoC_GachaResult.emType == ENUM_GachaType.ENUM_GachaType_Citizen_GiftBox)
            {
                // AgentManager may be null, and in that case no citizen object is created on the
                // map.
                if (Project2App.instance.mapManager.AgentManager != null)
                {
                    Project2App.instance.mapManager.AgentManager.CreateCitizen(jSONPG_StoC_GachaResult.iArgument);
                }

                // Runs whether or not AgentManager exists, so the summon record is kept even when
                // nothing is spawned.
                Project2App.instance.m_GameDataManager.m_GameSystemData.AddNewSummonCitizen(jSONPG_StoC_GachaResult.iArgument);
                
                //要先判断是否已记下公民资料再打开GUISummon顯示
                if (Singleton<GUISummon>.m_IsAwake && Singleton<GUISummon>.instance.gameObject.activeInHierarchy)
                {
                    Singleton<GUISummon>.instance.AddSummonResultData(jSONPG_StoC_GachaResult.emType, jSONPG_StoC_GachaResult.iArgument, jSONPG_StoC_GachaResult.iGachaLv);
                }
                if (Singleton<GUIItemMall>.m_IsAwake && Singleton<GUIItemMall>.instance.gameObject.activeInHierarchy)
                {
                    //特殊公民召喚結果
                    Singleton<GUIItemMall>.instance.ShowSpecialCitizenSummon(jSONPG_StoC_GachaResult.emType, jSONPG_StoC_GachaResult.iArgument);
                }
            }
            else if (jSONPG_StoC_GachaResult.emType == ENUM_GachaType.ENUM_GachaType_GiftBox)
            {
                if (Singleton<GUISummon>.m_IsAwake && Singleton<GUISummon>.instance.gameObject.activeInHierarchy)
                {
                    Singleton<GUISummon>.instance.AddSummonResultData(jSONPG_StoC_GachaResult.emType, jSONPG_StoC_GachaResult.iArgument, jSONPG_StoC_GachaResult.iGachaLv);
                }
            }
        }
        else
        {
			// The message is a fixed prefix followed by a format text filled with the numeric
			// result. For example, a result value of 3 gives the prefix plus that text formatted
			// with 3.
			string info = GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7178) + string.Format(GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7106), (int)jSONPG_StoC_GachaResult.emResult);
            Singleton<GUIMessageBox>.instance.Show(info, GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7101), ENUM_MessageBoxType.OK);
        }
	}
	
	//開始遊戲初期是否已收到IAP驗證成功，用TmpID提供Client端判別最後處理
	private void _JSONPG_StoC_IAPBuyResult(object data)
	{
		JSONPG_StoC_IAPBuyResult jSONPG_StoC_IAPBuyResult = data as JSONPG_StoC_IAPBuyResult;
        
		// Closed before the result check, so the waiting overlay goes away on failure as well as
		// on success.
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		
        // if from Server is error
        if (jSONPG_StoC_IAPBuyResult.emResult != ENUM_IAPBuyResult.ENUM_IAPBuyRs_Success) { 
            string info = GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7189) + string.Format(GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7106), (int)jSONPG_StoC_IAPBuyResult.emResult);
			Singleton<GUIMessageBox>.instance.Show(info, GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7101), ENUM_MessageBoxType.OK);
			return;
		}

		// This refresh runs before the template lookup, so it happens even when iTmpID has no
		// template.
		if (Singleton<GUIItemMall>.m_IsAwake && Singleton<GUIItemMall>.instance.gameObject.activeInHierarchy)
		{
			Project2App.PlaySoundEffectOneShotByGUID(20201);
			Singleton<GUIItemMall>.instance.RefreshSlotAll();
			Singleton<GUIItemMall>.instance.RefreshDescText();
            Singleton<GUIItemMall>.instance.OnScaleButtonCompleteRefreshData();
        }

        // A missing template logs and returns. It skips the time card message, the gift box pop
        // messages and the second mall refresh.
        S_ItemMall_Tmp itemMallData = GameDataDB.ItemMallDB.GetData(jSONPG_StoC_IAPBuyResult.iTmpID);
        if (itemMallData == null)
        {
            Debug.LogError("_JSONPG_StoC_IAPBuyResult 取不到 S_ItemMall_Tmp");
            return;
        }

        // if from buy timeCard ,server api first and before this function
        if (itemMallData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_15 ||
            itemMallData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_30 ||
            itemMallData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_90
            ) {

            // The three time card service types update the login reward notice and show a fixed
            // message box instead of per-gift pop messages.
            GUIHUD.instance.UpdateLoginRewardNotify();

            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_1458), GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_1453), ENUM_MessageBoxType.OK);
		}
        else if (GameDataDB.GiftBoxDB.GetData(itemMallData.RelationGUID) != null)
        {
            // Reached only when RelationGUID resolves in GiftBoxDB. The lookup repeats the one in
            // the condition above.
            S_GiftBox_Tmp GiftBoxData = GameDataDB.GiftBoxDB.GetData(itemMallData.RelationGUID);

            for (int index = 0; index < GiftBoxData.Gifts.Count; index++)
            {
                S_GiftData gift = GiftBoxData.Gifts[index];
                // One HUD pop message per gift, each tagged with the box's CitizenGUID.
                GUIHUD.instance.AddPopMessage(gift.Type, gift.ID, gift.Count, GiftBoxData.CitizenGUID);
            }
        }

        // With the mall open, RefreshSlotAll, OnScaleButtonCompleteRefreshData and sound 20201 run
        // here a second time for the same packet, this time after the buy count call.
        if (Singleton<GUIItemMall>.m_IsAwake && Singleton<GUIItemMall>.instance.gameObject.activeInHierarchy)
        {
            WelriNia.AddItemMallBuyCount(jSONPG_StoC_IAPBuyResult.iTmpID);
            Singleton<GUIItemMall>.instance.RefreshSlotAll();
            Singleton<GUIItemMall>.instance.OnScaleButtonCompleteRefreshData();
            Project2App.PlaySoundEffectOneShotByGUID(20201);
        }
    }

	/// <summary>
	/// Closes the overlay first. On failure, the two combat system results get dedicated texts
	/// without a code, and every other result gets the generic prefix plus the numeric code. On
	/// success, no branch returns, so ProcessUseData and the point transfer log run for every
	/// successful purchase.
	/// </summary>
	private void _JSONPG_StoC_ItemMallBuyResult(object data)
	{
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		JSONPG_StoC_ItemMallBuyResult jSONPG_StoC_ItemMallBuyResult = data as JSONPG_StoC_ItemMallBuyResult;
		if (jSONPG_StoC_ItemMallBuyResult.emResult != ENUM_ItemMallBuyResult.ENUM_ItemMallBuyRs_Success)
		{
			string info = "";
			switch (jSONPG_StoC_ItemMallBuyResult.emResult) {
				case ENUM_ItemMallBuyResult.ENUM_ItemMallBuyRs_CombatSysShutdown:
					info = GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7176);
					break;
				case ENUM_ItemMallBuyResult.ENUM_ItemMallBuyRs_CombatSysReset:
					info = GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7177);
					break;
				default:
					info = GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7175) + string.Format(GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7106), (int)jSONPG_StoC_ItemMallBuyResult.emResult);
					break;
			}

			Singleton<GUIMessageBox>.instance.Show(info, GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7101), ENUM_MessageBoxType.OK);
			return;
		}

		//抽卡GachaPackage
		if ((jSONPG_StoC_ItemMallBuyResult.iItemDBFID >= 100 && jSONPG_StoC_ItemMallBuyResult.iItemDBFID <= 999) || 
            jSONPG_StoC_ItemMallBuyResult.iItemDBFID == 2108 || jSONPG_StoC_ItemMallBuyResult.iItemDBFID == 2109)
        {
            // DBFIDs 100 to 999 inclusive are gacha packages. Example: with
            // gachaNewbieFreeProgress 3, a DBFID of 222 equals 220 + 3 - 1 and cancels the newbie
            // gacha notification for 222.
            if (jSONPG_StoC_ItemMallBuyResult.iItemDBFID >= 100 && jSONPG_StoC_ItemMallBuyResult.iItemDBFID <= 999)
            {
                if(Singleton<GUISummon>.instance.gameObject.activeInHierarchy)
                {
					Singleton<GUISummon>.instance.StartSummonResultShow();
                }
				if (jSONPG_StoC_ItemMallBuyResult.iItemDBFID == 220 + Project2App.instance.roleSystem.GetRoleData().tempRoleData.gachaNewbieFreeProgress - 1)
				{
					Project2App.instance.LocalNotificationSys.localNotificationData.CancelNewbieGachaNotification(jSONPG_StoC_ItemMallBuyResult.iItemDBFID);
				}
            }
            else if (jSONPG_StoC_ItemMallBuyResult.iItemDBFID == 2108)
            {
                // DBFID 2108 drives the soul list controller inside GUISummon. DBFID 2109 drives
                // GUISummon itself.
                Singleton<GUISummon>.instance.m_SoulDynamicListController.AutoClickSlotAfterBuyUpgrade();
            }
            else if (jSONPG_StoC_ItemMallBuyResult.iItemDBFID == 2109)
            {
				Singleton<GUISummon>.instance.AutoClickSlotAfterBuyUpgrade();
            }
		}

        if (jSONPG_StoC_ItemMallBuyResult.iItemDBFID == 2107)//熱血升級
        {
            // iValue1 carries the building id. A building that is not found only logs a warning,
            // and processing continues to the later blocks.
            Building building = Project2App.instance.mapManager.FindBuilding(jSONPG_StoC_ItemMallBuyResult.iValue1);// ID
            if (building == null)
            {
                Debug.LogWarning("building = null!!");
            }
            else
            {
                building.LightingUpgrade();
            }
        }

        // DBFIDs 2102, 2103, 2104 and 2110 are handled by game state name. In MainState, the first
        // three call their own GUITemple method, and any of the four refreshes an open temple
        // window. In FightState, only 2102 and 2104 act, and 2104 also notifies GUIHUDFight. Any
        // other state does nothing here.
        if (
            jSONPG_StoC_ItemMallBuyResult.iItemDBFID == 2102
            || jSONPG_StoC_ItemMallBuyResult.iItemDBFID == 2103
            || jSONPG_StoC_ItemMallBuyResult.iItemDBFID == 2104
            || jSONPG_StoC_ItemMallBuyResult.iItemDBFID == 2110
            )//GodPower
        {
            //If Scene is Main
            if (Project2App.instance.GetCurrentGameState().name == "MainState")
            {
                if (jSONPG_StoC_ItemMallBuyResult.iItemDBFID == 2102)
                {
					Singleton<GUITemple>.instance.GodPowerUpgradeComplete();
                }
                else if (jSONPG_StoC_ItemMallBuyResult.iItemDBFID == 2103)
                {
                    Singleton<GUITemple>.instance.GodPowerCreate_ItemMallComplete();
                }
                else if (jSONPG_StoC_ItemMallBuyResult.iItemDBFID == 2104)
                {
                    Singleton<GUITemple>.instance.GodPowerCreate_ItemMallFill();
                }

                if (Singleton<GUITemple>.m_IsAwake && Singleton<GUITemple>.instance.gameObject.activeInHierarchy)
                {
                    Singleton<GUITemple>.instance.RefreshDataAll();
                }
            }
            //if Scene is Fight
            else if (Project2App.instance.GetCurrentGameState().name == "FightState")
            {
                if (jSONPG_StoC_ItemMallBuyResult.iItemDBFID == 2102)
                {
                    Singleton<GUITemple>.instance.GodPowerUpgradeComplete();
                }
                else if (jSONPG_StoC_ItemMallBuyResult.iItemDBFID == 2104)
                {
                    //馬上把MP補滿
                    Singleton<GUITemple>.instance.GodPowerCreate_ItemMallFill();
                    GUIHUDFight.instance.OnServerConfirmGodPowerFillUp();
                }
            }
            
        }

        if (jSONPG_StoC_ItemMallBuyResult.iItemDBFID == 2106)
        {
            // DBFID 2106 resets the PvP refresh flag, rebuilds the slots, updates the refresh
            // button and hides the diamond hint. It then sends a RefreshPvP event that carries the
            // role's game level as a string.
            Singleton<GUIPVP>.instance.ResetRefreshingFlag();
            Singleton<GUIPVP>.instance.CreateAllSlot(false);
            Singleton<GUIPVP>.instance.UpdateRefreshButton();
			Singleton<GUIPVP>.instance.HideDiamondRefreshHint();
			Dictionary<string, object> customDataMapEvent = new Dictionary<string, object>();
			customDataMapEvent.Add("Level", Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv.ToString());
			Project2App.instance.m_TalkingDataManager.OnEvent("RefreshPvP", customDataMapEvent);
        }

        // Both bounds from GameDefine are inclusive.
        if (jSONPG_StoC_ItemMallBuyResult.iItemDBFID >= GameDefine.ITEMMALL_MAP_UNLOCK_STARTID && jSONPG_StoC_ItemMallBuyResult.iItemDBFID <= GameDefine.ITEMMALL_MAP_UNLOCK_ENDID)
        {
            if (Singleton<GUIBuildNew>.m_IsAwake && Singleton<GUIBuildNew>.instance.gameObject.activeInHierarchy)
            {
                Singleton<GUIBuildNew>.instance.RefreshSlotAll();
            }
        }

        if (Singleton<GUIItemMall>.m_IsAwake && Singleton<GUIItemMall>.instance.gameObject.activeInHierarchy)
        {
            // The buy count is recorded only while the mall window is awake and active.
            WelriNia.AddItemMallBuyCount(jSONPG_StoC_ItemMallBuyResult.iItemDBFID);
            Singleton<GUIItemMall>.instance.RefreshSlotAll();
            Singleton<GUIItemMall>.instance.OnScaleButtonCompleteRefreshData();
            Project2App.PlaySoundEffectOneShotByGUID(20201);
        }

        // DBFIDs 1200 to 1217 inclusive refresh the barrack star level, but only while the barrack
        // window is awake and active.
        if (Singleton<GUIBarrack>.m_IsAwake && Singleton<GUIBarrack>.instance.gameObject.activeInHierarchy && 
            (jSONPG_StoC_ItemMallBuyResult.iItemDBFID >= 1200 && 
             jSONPG_StoC_ItemMallBuyResult.iItemDBFID <= 1217)
        ) {
            Singleton<GUIBarrack>.instance.RefreshStarLv();
        }

        // iValue3 is cast to ENUM_ItemMallUseType here. This call runs for every success,
        // whichever blocks above matched.
        Project2App.instance.m_ItemMallManager.ProcessUseData(
            jSONPG_StoC_ItemMallBuyResult.iItemDBFID, 
            jSONPG_StoC_ItemMallBuyResult.iCount, 
            jSONPG_StoC_ItemMallBuyResult.iValue1, 
            jSONPG_StoC_ItemMallBuyResult.iValue2, 
            (ENUM_ItemMallUseType)jSONPG_StoC_ItemMallBuyResult.iValue3, 
            jSONPG_StoC_ItemMallBuyResult.iValue4
        );

		//Log, server response buy success
		Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer(jSONPG_StoC_ItemMallBuyResult.iItemDBFID);
	}

	/// <summary>
	/// On failure, shows the prefix plus the numeric code. On success, sets both time card state
	/// flags to 1 for the current role, then updates the login reward window if it is showing.
	/// </summary>
	private void _JSONPG_StoC_GetTimeCardBonusResult(object data)
	{
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		JSONPG_StoC_GetTimeCardBonusResult jSONPG_StoC_GetTimeCardBonusResult = data as JSONPG_StoC_GetTimeCardBonusResult;
		if (jSONPG_StoC_GetTimeCardBonusResult.emResult != ENUM_GetTimeCardBonusResult.ENUM_GetTimeCardBonusRs_Success)
		{
			string info = GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7183) +
							string.Format(GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7106), (int)jSONPG_StoC_GetTimeCardBonusResult.emResult);
			Singleton<GUIMessageBox>.instance.Show(info, GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7101), ENUM_MessageBoxType.OK);
			return;
		}

		//update data
        Project2App.instance.roleSystem.UpdateRoleTimeCard_State(Project2App.instance.roleSystem.GetRoleData().roleDBID, 1);
        // Both the regular and the Ninety state are set to 1 whatever iTimeCard_TmpID is.
        Project2App.instance.roleSystem.UpdateRoleTimeCard_Ninety_State(Project2App.instance.roleSystem.GetRoleData().roleDBID, 1);

        // The UI is updated before GotCardRewardCallback, so the callback runs against the
        // refreshed window.
        if (Singleton<GUILoginReward>.m_IsAwake && Singleton<GUILoginReward>.instance.gameObject.activeInHierarchy)
		{
			Singleton<GUILoginReward>.instance.UpdateUI();
			Singleton<GUILoginReward>.instance.GotCardRewardCallback(jSONPG_StoC_GetTimeCardBonusResult.iTimeCard_TmpID);
		}
	}

    private void _JSONPG_StoC_UseItemResult(object data)
    {
        // Closes the overlay before the result check. On success it only refreshes the open mall
        // window.
        Singleton<GUIWaitServerResponse>.instance.CloseEX();
        JSONPG_StoC_UseItemResult jSONPG_StoC_UseItemResult = data as JSONPG_StoC_UseItemResult;
        if (jSONPG_StoC_UseItemResult.emResult != ENUM_UseItemResult.ENUM_UseItemRs_Success)
        {
            string info = GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7200) +
                            string.Format(GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7106), (int)jSONPG_StoC_UseItemResult.emResult);
            Singleton<GUIMessageBox>.instance.Show(info, GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7101), ENUM_MessageBoxType.OK);
            return;
        }

        if (Singleton<GUIItemMall>.m_IsAwake && Singleton<GUIItemMall>.instance.gameObject.activeInHierarchy)
        {
            Singleton<GUIItemMall>.instance.OnScaleButtonCompleteRefreshData();
        }
    }

    //查詢IAP可購買次數
    static public void QueryItemMallPoint()
    {
        // The packet holds only its PKID. No waiting overlay is shown.
        JSONPG_CtoS_QueryItemMallPoint Packet = new JSONPG_CtoS_QueryItemMallPoint();
        SwdServerService.send(Packet);
    }

    //消費
    static public bool ItemMallBuy(int itemDBFID, int count, int value1, int value2, int value3, int value4)
    {
		// The checks run in this order: ItemMallManager.CheckCanItemMallBuy, template lookup,
		// count range, level requirement, sell time. The first failure shows a message and returns
		// false, and nothing is sent.
		if (!ItemMallManager.CheckCanItemMallBuy(itemDBFID, count, value1, value2, (ENUM_ItemMallUseType)value3)) {
			return false;
		}

        S_ItemMall_Tmp dataRaw = GameDataDB.ItemMallDB.GetData(itemDBFID);
        if (dataRaw == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得商品樣版", "JSONPG_CtoS_ItemMallBuy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Accepts 1 to 100 inclusive. For example, 0 and 101 are both rejected.
        if (count <= 0 || count > 100)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("數量不正確", "JSONPG_CtoS_ItemMallBuy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

		// RequireLV is compared against the barrack level for the BarrackStarLv service, the map
		// expand level for the Road service, and the castle level otherwise. For example,
		// RequireLV 5 with castle level 4 fails.
		if (dataRaw.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_BarrackStarLv) {
			if (dataRaw.RequireLV > Project2App.instance.roleSystem.GetRoleData().GetBarrackLv()) {
				Singleton<GUIMessageBox>.instance.DebugShow("兵營等級不足", "JSONPG_CtoS_ItemMallBuy Failed!", ENUM_MessageBoxType.OK);
				return false;
			};
		} else if (dataRaw.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Road) {
			if (dataRaw.RequireLV > Project2App.instance.roleSystem.GetRoleData().baseRoleData.mapExpandLv) {
				Singleton<GUIMessageBox>.instance.DebugShow("擴地等級不足", "JSONPG_CtoS_ItemMallBuy Failed!", ENUM_MessageBoxType.OK);
				return false;
			};
		} else {
			if (dataRaw.RequireLV > Project2App.instance.roleSystem.GetRoleData().GetCastleLv())
			{
				Singleton<GUIMessageBox>.instance.DebugShow("主堡等級不足", "JSONPG_CtoS_ItemMallBuy Failed!", ENUM_MessageBoxType.OK);
				return false;
			}
		}
        
		

        // Checked last, after the level requirement.
        if (!Project2App.instance.roleSystem.GetRoleData().CheckSellTime(dataRaw))
        {
            Singleton<GUIMessageBox>.instance.DebugShow("非販售期間", "JSONPG_CtoS_ItemMallBuy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        JSONPG_CtoS_ItemMallBuy Packet = new JSONPG_CtoS_ItemMallBuy();
        Packet.iItemDBFID = itemDBFID;
        Packet.iCount = count;
        Packet.iValue1 = value1;
        Packet.iValue2 = value2;
        Packet.iValue3 = value3;
        Packet.iValue4 = value4;
        SwdServerService.send(Packet);

		// Only DBFID 2105 is sent without the waiting overlay. SetItemMallPointTransfer still runs
		// for it.
		if (itemDBFID != 2105) {
			Singleton<GUIWaitServerResponse>.instance.Show();
		}

		// Pairs with LogItemMallPointTransfer, which the result listener calls on success.
		Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();
		// True means the packet was sent, not that the purchase succeeded. The outcome arrives in
		// _JSONPG_StoC_ItemMallBuyResult.
		return true;
    }

	//玩家領取月卡勇者的恩賜
	static public void GetTimeCardBonus()
	{
		// No local check and no waiting overlay, although the result listener calls CloseEX.
		JSONPG_CtoS_GetTimeCardBonus Packet = new JSONPG_CtoS_GetTimeCardBonus();
		SwdServerService.send(Packet);
	}

    static public void UseItem(int guid)
    {
        JSONPG_CtoS_UseItem Packet = new JSONPG_CtoS_UseItem();
        Packet.iGUID = guid;
        SwdServerService.send(Packet);
    }
}
