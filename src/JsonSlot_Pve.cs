/*
 * Runs the client side of PVE stages: starting or previewing a stage, receiving the defender data,
 * claiming the bonus and raising a map's difficulty. The static senders check the stage template
 * and role state, send a request and show the wait overlay. The listeners close that overlay and
 * act on the reply. A start reply sets up combatManager, and a later data-done packet with the
 * same defender ID prepares the combat scene. Stage IDs are split with /10 and %10: the quotient
 * is the map index into pveData.hardLv, and the remainder decides when extra stage-level analytics
 * events are logged.
 */
using GameFramework;
using System;
using UnityEngine;
using Robot;

[Serializable]
public class JSONPG_CtoS_StartPveGame
{
    /// <summary>
    /// iType 0 requests a preview and 1 a real entry; the reply echoes it back so the handler can
    /// choose the path.
    /// </summary>
    public int iType;
    public int iTmpID;
    /// <summary>
    /// uiLastLogoutTime is echoed in the reply and compared with combatManager.RivalLastLogoutTime
    /// to decide whether earlier preview data can be reused.
    /// </summary>
    public uint uiLastLogoutTime;
    public int PKID = 2500;
}

[Serializable]
public class JSONPG_StoC_StartPveGameResult
{
    public ENUM_StartPveGameResult emResult;
    public int iType;
    public int iTmpID;
    public int iPveRoleDBID;
    public uint uiLastLogoutTime;
    public int PKID = 2501;
}

[Serializable]
public class JSONPG_StoC_SendPveGameDataDone
{
    public int iPveRoleDBID;
    public int PKID = 2502;
}

/// <summary>
/// The bonus request carries the score, gold, SP and the three extra bonuses that GetPveGameBonus
/// checks against the stage template before sending.
/// </summary>
[Serializable]
public class JSONPG_CtoS_GetPveGameBonus
{
    public int iTmpID;
    public int iScore;
    public int iGold;
    public int iSP;
    public int iExtraBonusA;
    public int iExtraBonusB;
    public int iExtraBonusC;
    public int PKID = 2503;
}

[Serializable]
public class JSONPG_StoC_GetPveGameBonusResult
{
    public ENUM_GetPveGameBonusResult emResult;
    public int iTmpID;
    public int iScore;
    public int iGold;
    public int iSP;
    public int iExtraBonusA;
    public int iExtraBonusB;
    public int iExtraBonusC;
    public int PKID = 2504;
}

[Serializable]
public class JSONPG_CtoS_UpgradeHardLv
{
    public int iMapIndex;
    public int PKID = 2505;
}

[Serializable]
public class JSONPG_StoC_UpgradeHardLvResult
{
    public ENUM_UpgradeHardLvResult emResult;
    public int iMapIndex;
    public int PKID = 2506;
}

public class JsonSlot_Pve : BaseHandler
{
    public JsonSlot_Pve(GameFramework.NetGameApplication gameApplication) : base(gameApplication)
    {
    }

    protected override void initServerHandler()
    {
        registerServerListener(PacketID.ENUM_JSONPG_StoC_StartPveGameResult, typeof(JSONPG_StoC_StartPveGameResult), _JSONPG_StoC_StartPveGameResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_SendPveGameDataDone, typeof(JSONPG_StoC_SendPveGameDataDone), _JSONPG_StoC_SendPveGameDataDone);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GetPveGameBonusResult, typeof(JSONPG_StoC_GetPveGameBonusResult), _JSONPG_StoC_GetPveGameBonusResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_UpgradeHardLvResult, typeof(JSONPG_StoC_UpgradeHardLvResult), _JSONPG_StoC_UpgradeHardLvResult);
    }

    private void _JSONPG_StoC_StartPveGameResult(System.Object data)
    {
        JSONPG_StoC_StartPveGameResult PKTemp = (data as JSONPG_StoC_StartPveGameResult);
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        // Shutdown, reset and outside-opening-time each get their own text; any other code shows
        // the general text plus the number.
        if (PKTemp.emResult != ENUM_StartPveGameResult.ENUM_StartPveGameRs_Success)
        {
            string strMsg = "";
            switch (PKTemp.emResult)
            {
                case ENUM_StartPveGameResult.ENUM_StartPveGameRs_SysShutdown:
                    strMsg = GameDataDB.StrID(7130);
                    break;
                case ENUM_StartPveGameResult.ENUM_StartPveGameRs_SysReset:
                    strMsg = GameDataDB.StrID(7131);
                    break;
                case ENUM_StartPveGameResult.ENUM_StartPveGameRs_NotInOpenTime:
                    strMsg = GameDataDB.StrID(7132);
                    break;
                default:
                    strMsg = GameDataDB.StrID(7129) + string.Format(GameDataDB.StrID(7106), (int)PKTemp.emResult);
                    break;
            }

            Singleton<GUIMessageBox>.instance.Show(
                strMsg,
                GameDataDB.StrID(7101),
                ENUM_MessageBoxType.OK);
            return;
        }

        // The defender role ID stored here is what _JSONPG_StoC_SendPveGameDataDone later compares
        // against.
        S_CombatData combatData = new S_CombatData();
        combatData.combatMode = ENUM_CombatSysType.ENUM_CombatSys_Pve;
        combatData.pveGuid = PKTemp.iTmpID;
        combatData.defRoleDBID = PKTemp.iPveRoleDBID;

        // For a preview, the rival logout time is recorded after the combat data is set up, for
        // the later comparison on real entry.
        if (PKTemp.iType == 0)
        {
            combatData.isPreview = true;
            Project2App.instance.combatManager.InitCombatData(combatData, false);

            Project2App.instance.combatManager.RivalLastLogoutTime = PKTemp.uiLastLogoutTime;
        }
        else if (PKTemp.iType == 1)
        {
            Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer(2402); // 回傳進場費用流向資訊
            combatData.isPreview = false;

            // If the rival's logout time matches the one saved during preview, the existing combat
            // data is kept and only switched out of preview. Otherwise combat data is rebuilt from
            // the reply. A reply with any iType other than 0 or 1 changes nothing.
            if (Project2App.instance.combatManager.RivalLastLogoutTime == PKTemp.uiLastLogoutTime)
            {
                Project2App.instance.combatManager.GetCombatData().isPreview = false;
                Project2App.instance.combatManager.SwitchToPrepare();
            }
            else
            {
                Project2App.instance.combatManager.InitCombatData(combatData, false);
            }
        }
    }

    private void _JSONPG_StoC_SendPveGameDataDone(System.Object data)
    {
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        JSONPG_StoC_SendPveGameDataDone PKTemp = (data as JSONPG_StoC_SendPveGameDataDone);
        // A packet whose defender ID differs from the current combat data is ignored. On a match,
        // the defense side's citizens are adjusted for the PVE hard level and their attributes are
        // set before the combat scene is prepared.
        if (PKTemp.iPveRoleDBID == Project2App.instance.combatManager.GetCombatData().defRoleDBID)
        {
            Project2App.instance.combatManager.DefenseSideRoleData.AdjustAllCitizenData_RefByHardLv(ENUM_AccountType.ENUM_AccountType_PVE);
            Project2App.instance.combatManager.DefenseSideRoleData.SetAllCitizenAttr(true);
            Project2App.instance.combatManager.PrepareCombatScene();
        }
    }

    private void _JSONPG_StoC_GetPveGameBonusResult(System.Object data)
    {
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        JSONPG_StoC_GetPveGameBonusResult PKTemp = (data as JSONPG_StoC_GetPveGameBonusResult);

        // A failed bonus reply shows a message but does not return, so combat still ends below
        // when the game is in combat mode.
        if (PKTemp.emResult != ENUM_GetPveGameBonusResult.ENUM_GetPveGameBonusRs_Success)
        {
            string strMsg = GameDataDB.StrID(7133) + string.Format(GameDataDB.StrID(7106), (int)PKTemp.emResult);

            Singleton<GUIMessageBox>.instance.Show(
                strMsg,
                GameDataDB.StrID(7101),
                ENUM_MessageBoxType.OK);
        }

        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
        {
            GUIHUDFight.instance.EndCombat();

            // Example: iTmpID 39 gives map index 3 and logs "39_<hardLv>". Because 39 % 10 is 9,
            // it also logs "Stage4_<hardLv>" as the stage completion event.
            int mapIndex = PKTemp.iTmpID / 10;
            int hardLv = Project2App.instance.roleSystem.GetRoleData().pveData.hardLv[mapIndex];

            Project2App.instance.m_TalkingDataManager.OnMissionCompleted(PKTemp.iTmpID.ToString() + "_" + hardLv.ToString());

            if (PKTemp.iTmpID % 10 == 9)
            {
                Project2App.instance.m_TalkingDataManager.OnMissionCompleted("Stage" + (mapIndex + 1).ToString() + "_" + hardLv.ToString());
            }
        }
    }

    private void _JSONPG_StoC_UpgradeHardLvResult(System.Object data)
    {
        JSONPG_StoC_UpgradeHardLvResult PKTemp = (data as JSONPG_StoC_UpgradeHardLvResult);
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (PKTemp.emResult != ENUM_UpgradeHardLvResult.ENUM_UpgradeHardLvRs_Success)
        {
            string strMsg = GameDataDB.StrID(7134) + string.Format(GameDataDB.StrID(7106), (int)PKTemp.emResult);

            Singleton<GUIMessageBox>.instance.Show(
                strMsg,
                GameDataDB.StrID(7101),
                ENUM_MessageBoxType.OK);
            return;
        }

        // Example: map index 2 resets the level records at positions 20 through 27. Positions with
        // no record are skipped.
        int startPos = PKTemp.iMapIndex * 10;
        for (int i = 0 ; i < 8 ; ++i)
        {
            S_PveLevelData levelData = Project2App.instance.roleSystem.GetRoleData().GetPveLevelData_ByPos(startPos + i);
            if (levelData != null)
                levelData.Reset();
        }
        Singleton<GUIPVE>.instance.UpgradeDifficilitySucceed();
    }

    /// <summary>
    /// After looking up the template, the method checks the opening time. Then, only while this
    /// stage's hard level is 0 or below, it also checks the opening condition.
    /// </summary>
    public static void StartPveGame(int type, int tmpID, uint lastLogoutTime)
    {
        S_Pve_Tmp tmpData = GameDataDB.PveDB.GetData(tmpID);
        if (tmpData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得PVE關卡樣版", "JSONPG_CtoS_StartPveGame Failed!", ENUM_MessageBoxType.OK);
            return;
        }

        if (!Project2App.instance.roleSystem.GetRoleData().CheckPveOpenTime(tmpData))
        {
            Singleton<GUIMessageBox>.instance.DebugShow("非開放時間", "JSONPG_CtoS_StartPveGame Failed!", ENUM_MessageBoxType.OK);
            return;
        }

        if (Project2App.instance.roleSystem.GetRoleData().GetPveHardLv(tmpID) <= 0)
        {
            if (!Project2App.instance.roleSystem.GetRoleData().CheckPveOpenCondition(tmpData))
            {
                Singleton<GUIMessageBox>.instance.DebugShow("開放條件不符", "JSONPG_CtoS_StartPveGame Failed!", ENUM_MessageBoxType.OK);
                return;
            }
        }

        if (type == 1)    // 正式進場訊息
        {
            S_PveLevelData pveLevelData = null;
            Project2App.instance.roleSystem.GetRoleData().pveLevelData.TryGetValue(tmpData.GUID, out pveLevelData);

            // A mission-begin event is logged only for a real entry into a stage with no record
            // yet or a record whose score is -1. An ID ending in 0 also logs a stage-begin event;
            // for example, ID 30 logs "30_<hardLv>" and "Stage4_<hardLv>".
            if (pveLevelData == null || pveLevelData.score == -1)
            {
                // 任務開始記錄
                int mapIndex = tmpData.GUID / 10;
                int hardLv = Project2App.instance.roleSystem.GetRoleData().pveData.hardLv[mapIndex];

                Project2App.instance.m_TalkingDataManager.OnMissionBegin(tmpData.GUID.ToString() + "_" + hardLv.ToString());

                if (tmpData.GUID % 10 == 0)
                {
                    Project2App.instance.m_TalkingDataManager.OnMissionBegin("Stage" + (mapIndex + 1).ToString() + "_" + hardLv.ToString());
                }
            }
        }

        JSONPG_CtoS_StartPveGame PKTemp = new JSONPG_CtoS_StartPveGame();
        PKTemp.iType = type;
        PKTemp.iTmpID = tmpID;
        PKTemp.uiLastLogoutTime = lastLogoutTime;
        SwdServerService.send(PKTemp);
        Singleton<GUIWaitServerResponse>.instance.Show();
        // Marks the item-mall point transfer; for a real entry, the start reply handler logs it
        // with LogItemMallPointTransfer.
        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();
    }

    public static void GetPveGameBonus(int tmpID, int score, int gold, int sp, int extraBonusA, int extraBonusB, int extraBonusC)
    {
        S_Pve_Tmp tmpData = GameDataDB.PveDB.GetData(tmpID);
        if (tmpData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得PVE關卡樣版", "JSONPG_CtoS_GetPveGameBonus Failed!", ENUM_MessageBoxType.OK);
            return;
        }

        // The score must be 1 to 3, gold and SP must be 0 or more, and each extra bonus must be
        // between 0 and the template's maximum. For example, score 4 or extraBonusA of -1 is
        // rejected with the full value list in the debug text.
        if (score <= 0 || score > 3 || gold < 0 || sp < 0 || extraBonusA < 0 || extraBonusA > tmpData.MaxExtraBonusA || extraBonusB < 0 || extraBonusB > tmpData.MaxExtraBonusB || extraBonusC < 0 || extraBonusC > tmpData.MaxExtraBonusC)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("參數不正確: score=" + score + ", gold=" + gold + ", sp=" + sp + ", extraBonusA=" + extraBonusA + ", extraBonusB=" + extraBonusB + ", extraBonusC=" + extraBonusC, "JSONPG_CtoS_GetPveGameBonus Failed!", ENUM_MessageBoxType.OK);
            return;
        }

        S_PveLevelData pveLevelData = Project2App.instance.roleSystem.GetRoleData().GetPveLevelData_ByPos(tmpID);
        if (tmpData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得PVE關卡資料", "JSONPG_CtoS_GetPveGameBonus Failed!", ENUM_MessageBoxType.OK);
            return;
        }
        
        if (Project2App.instance.roleSystem.GetRoleData().GetPveHardLv(tmpID) <= 0)
        {
            if (!Project2App.instance.roleSystem.GetRoleData().CheckPveOpenCondition(tmpData))
            {
                Singleton<GUIMessageBox>.instance.DebugShow("開放條件不符", "JSONPG_CtoS_GetPveGameBonus Failed!", ENUM_MessageBoxType.OK);
                return;
            }
        }

        JSONPG_CtoS_GetPveGameBonus PKTemp = new JSONPG_CtoS_GetPveGameBonus();
        PKTemp.iTmpID = tmpID;
        PKTemp.iScore = score;
        PKTemp.iGold = gold;
        PKTemp.iSP = sp;
        PKTemp.iExtraBonusA = extraBonusA;
        PKTemp.iExtraBonusB = extraBonusB;
        PKTemp.iExtraBonusC = extraBonusC;
        SwdServerService.send(PKTemp);

        Singleton<GUIWaitServerResponse>.instance.Show();
    }

    public static void UpgradeHardLv(int mapIndex)
    {
        // Map indexes 0 to 9 are accepted; the map's template is read from position mapIndex * 10,
        // the map's first stage ID.
        if (mapIndex < 0 || mapIndex >= 10)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("參數不正確", "JSONPG_CtoS_UpgradeHardLv Failed!", ENUM_MessageBoxType.OK);
            return;
        }

        int pos = mapIndex * 10;
        S_Pve_Tmp tmpData = GameDataDB.PveDB.GetData(pos);
        if (tmpData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得PVE關卡樣版", "JSONPG_CtoS_UpgradeHardLv Failed!", ENUM_MessageBoxType.OK);
            return;
        }

        // The request is refused once the map's current hard level has reached the template's
        // MaxHardLv.
        if (Project2App.instance.roleSystem.GetRoleData().pveData.hardLv[mapIndex] >= tmpData.MaxHardLv)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("難度等級已達上限", "JSONPG_CtoS_UpgradeHardLv Failed!", ENUM_MessageBoxType.OK);
            return;
        }

        if (!Project2App.instance.roleSystem.GetRoleData().CheckCond_PveUpgradeHardLv(mapIndex))
        {
            Singleton<GUIMessageBox>.instance.DebugShow("條件不符", "JSONPG_CtoS_UpgradeHardLv Failed!", ENUM_MessageBoxType.OK);
            return;
        }

        JSONPG_CtoS_UpgradeHardLv PKTemp = new JSONPG_CtoS_UpgradeHardLv();
        PKTemp.iMapIndex = mapIndex;
        SwdServerService.send(PKTemp);

        Singleton<GUIWaitServerResponse>.instance.Show();
    }
}
