/*
 * Runs the client side of event battles. PrepareEventGame checks the chosen event slot and asks
 * the server to start. The PrepareEventGameResult handler turns the reply into combat data or an
 * error box, FinishEventGame reports the outcome, and the finish handler ends the fight and may
 * upload a replay. Both senders open the GUIWaitServerResponse panel, and the prepare and finish
 * handlers close it. A preview request followed by an attack request share state through
 * combatManager.RivalLastLogoutTime, which decides whether the map reloads.
 */
using LitJson;
using System;
using UnityEngine;
using Robot;
using GameFramework;


// 請求開始戰鬥
public class JSONPG_CtoS_PrepareEventGame
{
    public int PKID = 2200;

    /// <summary>
    /// The result handler compares iType with PrepareEventType.Preview and Attack. iPos indexes the
    /// five event slots (0 to 4) that PrepareEventGame validates.
    /// </summary>
    public int iType;
    public int iPos;
    public uint uiLastLogoutTime;
};

// 返回開始戰鬥
public class JSONPG_StoC_PrepareEventGameResult
{
    public int PKID = 2201;

    public ENUM_PrepareEventGameResult emResult;
    public int iType;
    public uint uiLastLogoutTime;

    // 戰鬥數據
    public string uiCombatDBID;
    /// <summary>
    /// The handler never reads emMode and sets the combat mode itself.
    /// </summary>
    public ENUM_PrepareCombatMode emMode;
    public int iRivalPos;
    public int iAtkRoleDBID;            // 攻方
    public int iResGold;                // 資源
    public int iResSP;                  // 資源
    public string CreateTime;           // 日期時間
    public int iTotalBuildingHP;        // 需要攻破建築物的血量
    public int iCheckLV;                // 戰力值
    public int iDefRoleDBID;
    public string strDefGName;
    public int iDefGIcon1;
    public int iDefGIcon2;
    public int iDefGIcon3;
};

// 請求結束戰鬥
public class JSONPG_CtoS_FinishEventGame
{
    public int PKID = 2202;

    /// <summary>
    /// FinishEventGame fills these from S_FinishCombatData field by field, except iLastTime, which
    /// comes from that method's separate lastTime argument.
    /// </summary>
    public int iGotGold;
    public int iGotSP;
    public int iScore;
    public int iDamagePercent;
    public int iBCountCan_All;
    public int iBCountCan_Biz;
    public int iBCountCan_Def;
    public int iBCountGot_All;
    public int iBCountGot_Biz;
    public int iBCountGot_Def;
    public int iTroopCost;
    public int iGMCost;
    public int iGPCost;
    public int iIMCost;
    public int iTacticalCostA;
    public int iTacticalCostB;
    public int iLastTroopPoint;
    public int iLastTime;
};

// 返回結束戰鬥
public class JSONPG_StoC_FinishEventGameResult
{
    public int PKID = 2203;

    public ENUM_FinishEventGameResult emResult;
    public string uiCombatDBID;
    public int iIsNeedReplay;//戰報標記
    /// <summary>
    /// When a replay is requested, the handler passes this value to SendReplayKeyData along with
    /// uiCombatDBID.
    /// </summary>
    public int iEventTmpGUID;
    public int iPos;

    public int iAtkRoleDBID;
    public int iDefRoleDBID;
    public int iGotGold;
    public int iGotSP;
    public int iScore;
    public int iDamagePercent;
    public int iBCountValid;
    public int iBCountGot_All;
    public int iBCountGot_Biz;
    public int iBCountGot_Def;
    public int iTroopCost;
    public int iGPCost;
    public int iGMCost;
    public int iIMCost;
    public int iTacticalCostA;
    public int iTacticalCostB;
};

 //挑戰活動排行榜
public class JSONPG_StoC_ChallengeRankData
{
    public int PKID = 2205;

    /// <summary>
    /// iTmpID is the key for the saved self-data entry. The self branch copies only the time, troop
    /// point, damage, god power and start-time fields.
    /// </summary>
    public int iTmpID;
    public int iRank;

    public int iIsEnd;      //0. 活動挑戰進行中  1. 活動挑戰結束

    public int iIsSelfData; //0. 其他人資料  1. 自己資料
    public int iRoleDBID;
    public int iGameLv;
    public string strOpenID;
    public string strRoleName;
    public int iLastTime;
    public int iLastTroopPoint;
    public int iDamagePercent;
    public int iLastGodPower;
    public string challengeStartTime;
    public string uiCombatDBID;
};

/// <summary>
/// Packet handler for event battles. initServerHandler binds each server packet ID to the type it
/// is parsed into and to the method that receives it.
/// </summary>
public class JsonSlot_Event : BaseHandler
{
    public JsonSlot_Event(GameFramework.NetGameApplication gameApplication) : base(gameApplication)
    { }

    override protected void initServerHandler()
    {
        registerServerListener(PacketID.ENUM_JSONPG_StoC_PrepareEventGameResult, typeof(JSONPG_StoC_PrepareEventGameResult), _JSONPG_StoC_PrepareEventGameResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_FinishEventGameResult, typeof(JSONPG_StoC_FinishEventGameResult), _JSONPG_StoC_FinishEventGameResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_ChallengeData, typeof(JSONPG_StoC_ChallengeRankData), _JSONPG_StoC_ChallengeRankData);
    }

    #region --- 接收 ---
	/// <summary>
	/// 返回開始戦鬥
	/// </summary>
	/// <param name="data"></param>
    private void _JSONPG_StoC_PrepareEventGameResult(object data)
    {
        // The listener passes an object, and the cast assumes it is the type registered above. A
        // mismatch would give null, and the next field access would throw.
        JSONPG_StoC_PrepareEventGameResult _data = data as JSONPG_StoC_PrepareEventGameResult;

        // Empty strings are replaced so the parses below receive parsable text. For example, an
        // empty combat ID becomes "0" and parses to 0.
        if (_data.CreateTime.Length == 0)
            _data.CreateTime = "1900/01/01";

        if (_data.uiCombatDBID.Length == 0)
            _data.uiCombatDBID = "0";

        // The wait panel opened by PrepareEventGame closes before either branch runs, so it closes
        // on success and on error alike.
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (_data.emResult == ENUM_PrepareEventGameResult.ENUM_PrepareEventGameRs_Success)
        {
            // 初始化戦鬥
            S_CombatData combatData = new S_CombatData();
            combatData.combatDBID = UInt64.Parse(_data.uiCombatDBID);
            // The mode is fixed to Normal here instead of being copied from the packet.
            combatData.mode = ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Normal;
            combatData.rivalPos = _data.iRivalPos;
            combatData.atkRoleDBID = _data.iAtkRoleDBID;
            combatData.resGold = _data.iResGold;
            combatData.resSP = _data.iResSP;
            combatData.createTime = DateTime.Parse(_data.CreateTime);
            combatData.totalBuildingHP = _data.iTotalBuildingHP;
            combatData.checkLV = _data.iCheckLV;
            combatData.defRoleDBID = _data.iDefRoleDBID;
            combatData.defGName = _data.strDefGName;
            combatData.defGIcon1 = _data.iDefGIcon1;
            combatData.defGIcon2 = _data.iDefGIcon2;
            combatData.defGIcon3 = _data.iDefGIcon3;
            combatData.combatMode = ENUM_CombatSysType.ENUM_CombatSys_Event;

            // Only Preview and Attack are handled. Any other iType on a success reply builds
            // combatData and then leaves it unused.
            if (_data.iType == (int)PrepareEventType.Preview)
            {
                combatData.isPreview = true;
                // A preview always loads fresh combat data. It also stores the rival's logout time
                // so the later attack reply can compare against it.
                Project2App.instance.combatManager.InitCombatData(combatData, false);
                Project2App.instance.combatManager.RivalLastLogoutTime = _data.uiLastLogoutTime;
            }
            else if (_data.iType == (int)PrepareEventType.Attack)
            {
                // This runs only on the attack success path and follows the
                // SetItemMallPointTransfer call made when the request was sent.
                Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer(2404);

                combatData.isPreview = false;
                // Example: the preview stored 1000. An attack reply carrying 1000 keeps the
                // previewed data, while one carrying 1200 rebuilds the data and sets NeedReload.
                if (Project2App.instance.combatManager.RivalLastLogoutTime != _data.uiLastLogoutTime)
                {
                    //對方登出過或沒有取得上次登出時間 預覽真正地圖重新讀取
                    Project2App.instance.combatManager.InitCombatData(combatData, false);
                    Project2App.instance.combatManager.NeedReload = true;
                }
                else
                {
                    //對方沒登出不用重新讀取地圖 預覽確認戰鬥
                    Project2App.instance.combatManager.NeedReload = false;
                    // This path changes the combat data that is already loaded, and the freshly
                    // built combatData is not used.
                    Project2App.instance.combatManager.GetCombatData().isPreview = false;
                }
            }
        }
        else    // 出錯
        {
            string strMsg = "";
            // The three named failures each get their own text, and every other code falls to the
            // default string.
            switch (_data.emResult)
            {
                case ENUM_PrepareEventGameResult.ENUM_PrepareEventGameRs_SysShutdown:
                    strMsg = GameDataDB.StrID(7125);
                    break;

                case ENUM_PrepareEventGameResult.ENUM_PrepareEventGameRs_SysReset:
                    strMsg = GameDataDB.StrID(7126);
                    break;

                case ENUM_PrepareEventGameResult.ENUM_PrepareEventGameRs_CheckTimeFail:
                    strMsg = GameDataDB.StrID(7127);
                    break;

                default:
                    strMsg = GameDataDB.StrID(7124);
                    break;
            }

            // Codes 10 through 18 inclusive also get the numeric code appended through the
            // StrID(7106) format. For example, 12 appends 12, while 19 or 3 add nothing.
            if ((int)_data.emResult >= 10 && (int)_data.emResult <= 18)
            {
                strMsg += string.Format(GameDataDB.StrID(7106), (int)_data.emResult);
            }

            Singleton<GUIMessageBox>.instance.Show(strMsg, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
        }
    }

	/// <summary>
	/// 返回結束戰鬥
	/// </summary>
	/// <param name="data"></param>
	private void _JSONPG_StoC_FinishEventGameResult(object data)
    {
        // The wait panel closes first, even when the reply is then ignored.
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        JSONPG_StoC_FinishEventGameResult _data = data as JSONPG_StoC_FinishEventGameResult;

        // Outside combat mode the reply is dropped entirely, with no message, no replay upload and
        // no EndCombat.
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
        {
            // 出現狀況錯誤但還是要結束當前戰鬥中
            if (_data.emResult != ENUM_FinishEventGameResult.ENUM_FinishEventGameRs_Success)
            {
                // Unlike the prepare handler, every failure code is appended here, not just 10 to
                // 18.
                string msg = GameDataDB.StrID(7128) + string.Format(GameDataDB.StrID(7106), (int)_data.emResult);
                Singleton<GUIMessageBox>.instance.Show(msg, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            }
            // 錄像結束後如果是新紀錄發送戰報給server
            if (_data.emResult == ENUM_FinishEventGameResult.ENUM_FinishEventGameRs_Success && _data.iIsNeedReplay == 1)
            {

                Project2App.instance.combatManager.SendReplayKeyData(_data.uiCombatDBID,(int)ENUM_CombatSysType.ENUM_CombatSys_Event, _data.iEventTmpGUID);
            }

            // EndCombat runs on both success and failure, after any message box call and any
            // replay send.
            GUIHUDFight.instance.EndCombat();
        }
    }

    /// <summary>
    /// 挑戰活動排行榜
    /// </summary>
    /// <param name="data"></param>
    private void _JSONPG_StoC_ChallengeRankData(object data)
    {
        JSONPG_StoC_ChallengeRankData _data = data as JSONPG_StoC_ChallengeRankData;

        // Zero means another player's row, which goes to the rank list. Any non-zero value is
        // treated as the player's own data.
        if(_data.iIsSelfData == 0)
        {
            Project2App.instance.roleSystem.GetRoleData().challengeRank.UpdateRank(_data);
        }
        else
        {
            S_SelfChallengeData selfData = new S_SelfChallengeData();
            // bIsNew is set to true on every arrival of self data.
            selfData.bIsNew = true;
            selfData.iLastTime = _data.iLastTime;
            selfData.iLastTroopPoint = _data.iLastTroopPoint;
            selfData.iDamagePercent = _data.iDamagePercent;
            selfData.iLastGodPower = _data.iLastGodPower;
            selfData.challengeStartTime = _data.challengeStartTime;

            // The entry is stored under the event template ID and then persisted by SaveData, so
            // each self-data packet triggers a save.
            Project2App.instance.m_GameDataManager.m_GameSystemData.UpdateSelfChallengeData(_data.iTmpID, selfData);
            Project2App.instance.m_GameDataManager.SaveData();
        }
    }
    #endregion

    #region --- 發送 ---
    /// <summary>
    /// 請求開始戦鬥
    /// </summary>
    /// <param name="pos">0 ~ 4</param>
    /// <returns></returns>
    public static bool PrepareEventGame(int type, int pos, UInt32 lastLogoutTime)
    {
        // pos indexes both eventData.tmpID and eventData.progress, so it must be 0 to 4. A value
        // of 5 or -1 is rejected before either array is read. Each later check also shows a debug
        // box and returns false without sending.
        if (pos < 0 || pos >= 5)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("參數錯誤", "JSONPG_CtoS_PrepareEventGame Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        int tmpID = Project2App.instance.roleSystem.GetRoleData().eventData.tmpID[pos];
        if (tmpID <= -1)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("活動編號不正確", "JSONPG_CtoS_PrepareEventGame Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_Event_Tmp evtTmp = GameDataDB.EventDB.GetData(tmpID);
        if (evtTmp == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得活動樣版", "JSONPG_CtoS_PrepareEventGame Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Once progress has reached MaxHardLv, a challenge event still proceeds and only logs,
        // while any other event is refused. For example, progress 5 with MaxHardLv 5 sends only
        // for a challenge event.
        if(Project2App.instance.roleSystem.GetRoleData().eventData.progress[pos] >= evtTmp.MaxHardLv) 
        {
            if(evtTmp.IsChallenge == (int)ENUM_EventChallenge.Challenge)   //挑戰類型
            {
                ZalleNo.Log(MsgLv.ENUM_Event, "挑戰活動，已經挑戰過，繼續挑戰, 進度 = {0}, 最高限制 = {1}", Project2App.instance.roleSystem.GetRoleData().eventData.progress[pos], evtTmp.MaxHardLv);
            }
            else
            {
                Singleton<GUIMessageBox>.instance.DebugShow("已無可挑戰關卡", "JSONPG_CtoS_PrepareEventGame Failed!", ENUM_MessageBoxType.OK);
                return false;
            }
        }

        // The type argument goes out unchecked, and the result handler acts only on Preview and
        // Attack.
        JSONPG_CtoS_PrepareEventGame _data = new JSONPG_CtoS_PrepareEventGame();
        _data.iType = type;
        _data.iPos = pos;
        _data.uiLastLogoutTime = lastLogoutTime;
        SwdServerService.send(_data);

        // The result handler closes this panel whichever way the reply turns out.
        Singleton<GUIWaitServerResponse>.instance.Show();
        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();
        return true;
    }

    /// <summary>
    /// 請求結束戰鬥
    /// </summary>
    /// <param name="finishCombatData">結束資料</param>
    /// <returns></returns>
    public static bool FinishEventGame(S_FinishCombatData finishCombatData, int lastTime)
    {
        // Copies the combat summary into the request and sends it. The method returns true in
        // every case, and the finish handler closes the panel opened below.
        JSONPG_CtoS_FinishEventGame _data = new JSONPG_CtoS_FinishEventGame();
        _data.iGotGold = finishCombatData.gotGold;
        _data.iGotSP = finishCombatData.gotSP;
        _data.iScore = finishCombatData.score;
        _data.iDamagePercent = finishCombatData.damagePercent;
        _data.iBCountCan_All = finishCombatData.bCountCan_All;
        _data.iBCountCan_Biz = finishCombatData.bCountCan_Biz;
        _data.iBCountCan_Def = finishCombatData.bCountCan_Def;
        _data.iBCountGot_All = finishCombatData.bCountGot_All;
        _data.iBCountGot_Biz = finishCombatData.bCountGot_Biz;
        _data.iBCountGot_Def = finishCombatData.bCountGot_Def;
        _data.iTroopCost = finishCombatData.troopCost;
        _data.iGMCost = finishCombatData.gmCost;
        _data.iGPCost = finishCombatData.gpCost;
        _data.iIMCost = finishCombatData.imCost;
        _data.iTacticalCostA = finishCombatData.tacticalCostA;
        _data.iTacticalCostB = finishCombatData.tacticalCostB;
        _data.iLastTroopPoint = finishCombatData.lastTroopPoint;
        _data.iLastTime = lastTime;
        SwdServerService.send(_data);

        Singleton<GUIWaitServerResponse>.instance.Show();
        return true;
    }

    #endregion
}
