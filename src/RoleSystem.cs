using System;
using UnityEngine;
using System.Collections.Generic;
using MsgPack.Serialization;
using MsgPack;
using Robot;

public class RoleSystem 
{
    SwdServerService m_ServerService;
    // Role account
    string m_AccountName;
    string m_Password;
    string m_SID;

    // Role Data Sync
    bool m_RoleSyncDone;

    //  玩家數據
    public C_RoleDataEx m_PlayerRoleData { get; private set; }

    // 召喚系統更換訪問影響局部刷新使用
    public System.Action m_UpdateSummonUI;

    // Init
    public void Initialize(SwdServerService serverService)
    {
        m_ServerService = serverService;
        m_PlayerRoleData = new C_RoleDataEx();
    }

    public void ResetData()
    {
        Debug.Log("角色系統ResetData");
        m_PlayerRoleData = new C_RoleDataEx();
    }

    public void Update()
    {
    
    }

    public C_RoleDataEx GetRoleData()
    {
        return m_PlayerRoleData;
    }

    public void SetRoleSyncDone(bool bValue)
    {
        m_RoleSyncDone = bValue;
    }
    public string GetAccountName()
    {
        return m_AccountName;
    }
    
    public string GetPassword()
    {
        return m_Password;
    }

    public int GetWorldID()
    {
        return 1;
    }

    public bool SetRoleNameAndPassword(string accountName, string password)
    {
        ZalleNo.Log(MsgLv.ENUM_Login, "開始登入");
        //	Check form empty
        if (accountName == null || accountName == "" || password == null || password == "")
            return false;

        //	Set role name and password
        m_AccountName = accountName;
        m_Password = password;

        m_PlayerRoleData.accountData.accountName = m_AccountName;
        m_PlayerRoleData.accountData.password = m_Password;

        return true;
    }

    public void UpdateRoleSimpleData(int accountDBID, int roleDBID, string roleName, int worldID)
    {
        if (m_PlayerRoleData.accountData.accountDBID == accountDBID)
        {
            m_PlayerRoleData.roleDBID = roleDBID;
            m_PlayerRoleData.baseRoleData.roleName = roleName;
        }
    }

    public void UpdateRoleName(string roleName)
    {
        m_PlayerRoleData.baseRoleData.roleName = roleName;
    }

    public void UpdateRoleOpenID(int roleDBID, string openID)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.accountData.openID = openID;
            Project2App.instance.m_GuildSystem.UpdateMyMemberOpenID(openID);
        }
        else
        {
            // 有可能是訪問目標
            if (Project2App.instance.m_VisitSystem.BeginReciveDataFlag)
            {
                C_RoleDataEx hostRoleData = Project2App.instance.m_VisitSystem.HostRoleData;
                if (hostRoleData != null)
                    hostRoleData.accountData.openID = openID;
            }
            // 有可能是防守目标
            else if (Project2App.instance.combatManager.GetCombatData() != null)
            {
                C_RoleDataEx DefenseRoleData = Project2App.instance.combatManager.DefenseSideRoleData;
                if (DefenseRoleData != null)
                    DefenseRoleData.accountData.openID = openID;
            }
        }
    }

    public void UpdateRoleLastDailyResetTime(int roleDBID, string lastDailyResetTime)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.lastDailyResetTime = DateTime.Parse(lastDailyResetTime);
        }
    }

    public void UpdateRoleLastRefreshDailyRTime(int roleDBID, string lastRefreshDailyRTime)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.lastRefreshDailyRTime = DateTime.Parse(lastRefreshDailyRTime);
        }
    }

    public void UpdateRoleProtectEndTime(int roleDBID, string protectEndTime)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.protectEndTime = DateTime.Parse(protectEndTime);
            GUIHUD.instance.SetInvokeCombatProtectTime();
        }
    }

    public void UpdateRoleProtectCD(int roleDBID, string protectCD)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.protectCD = DateTime.Parse(protectCD);
            GUIHUD.instance.SetInvokeCombatProtectTime();
        }
    }

    public void UpdateRolePvpRivalListCD(int roleDBID, string pvpRivalListCD)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.pvpRivalListCD = DateTime.Parse(pvpRivalListCD);
        }
    }

    public void UpdateRoleRefreshRivalListCount(int roleDBID, int refreshRivalListCount)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.refreshRivalListCount = refreshRivalListCount;
        }
    }

    public void UpdateRoleRefreshRivalListCount_IM(int roleDBID, int refreshRivalListCount_IM)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.refreshRivalListCount_IM = refreshRivalListCount_IM;
        }
    }

    public void UpdateRoleZoneMsgFreeCount(int roleDBID, int zoneMsgFreeCount)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.zoneMsgFreeCount = zoneMsgFreeCount;
        }
    }

    public void UpdateRoleJoinGuildCD(int roleDBID, string joinGuildCD)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.joinGuildCD = DateTime.Parse(joinGuildCD);
        }
    }
    public void UpdateRoleSlotAvailableTime(int roleDBID, string availableTime)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.slotBonusData.availableTime = DateTime.Parse(availableTime);
            Singleton<GUISlotReward>.instance.updateSlotTime();
        }
    }
    public void UpdateRoleSlotFreeSpinCount(int roleDBID, int freeSpinCount)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.slotBonusData.freeSpinCount = freeSpinCount;
            Singleton<GUISlotReward>.instance.updateSlotTime();
        }
    }
    
    public void UpdateRoleGuildDBID(int guildDBID)
    {
        m_PlayerRoleData.baseRoleData.guildDBID = guildDBID;
    }

    public void UpdateRoleOptionFlag(int roleDBID, int optionValue)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            FlagConvertor.IntToBit<S_RoleOptionFlag>(optionValue, ref m_PlayerRoleData.baseRoleData.optionFlag);
        }
    }

    public void UpdateRoleItemMallPointP(int roleDBID, int itemMallPointP)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (m_PlayerRoleData.baseRoleData.itemMallPointP < itemMallPointP)
            {
                Project2App.PlaySoundEffectOneShotByGUID(20032);
            }
            m_PlayerRoleData.baseRoleData.itemMallPointP = itemMallPointP;
            UpdateUIItemMallPoint();
        }
    }

    public void UpdateRoleItemMallPointPSum(int roleDBID, int itemMallPointPSum)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.itemMallPointPSum = itemMallPointPSum;
        }
    }

    public void UpdateRoleItemMallPointG(int roleDBID, int itemMallPointG)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (itemMallPointG > m_PlayerRoleData.baseRoleData.itemMallPointG)
            {
                // 非扣除才算Reward
                Project2App.instance.m_TalkingDataManager.OnReward(itemMallPointG - m_PlayerRoleData.baseRoleData.itemMallPointG,"");
            }
            m_PlayerRoleData.baseRoleData.itemMallPointG = itemMallPointG;
            UpdateUIItemMallPoint();
        }
    }
    
    void UpdateUIItemMallPoint()
    {
        if (GUIHUD.instance != null)
        {
            GUIHUD.instance.UpdateItemMallPointNumber(m_PlayerRoleData.GetItemMallPoint());
        }
        if (Singleton<GUIPVP>.m_IsAwake)
        {
            Singleton<GUIPVP>.instance.UpdateItemMallPointNumber(m_PlayerRoleData.GetItemMallPoint());
        }
        if (Singleton<GUIPVE>.m_IsAwake)
        {
            Singleton<GUIPVE>.instance.UpdateItemMallPointNumber(m_PlayerRoleData.GetItemMallPoint());
        }
        if (Singleton<GUITemple>.m_IsAwake)
        {
            Singleton<GUITemple>.instance.UpdateItemMallPointNumber(m_PlayerRoleData.GetItemMallPoint());
            if (Singleton<GUITemple>.instance.gameObject.activeInHierarchy)
            {
                Singleton<GUITemple>.instance.RefreshDataAll();
            }
        }
        if (Singleton<GUISummon>.m_IsAwake && Singleton<GUISummon>.instance.gameObject.activeInHierarchy && Singleton<GUISummon>.instance.m_ContinuousSummon == false
            && Singleton<GUISummon>.instance.m_Type != ENUM_SummonType.Ticket)
        {
            Singleton<GUISummon>.instance.UpdateItemMallPointNumber(m_PlayerRoleData.GetItemMallPoint());
        }
        if (Singleton<GUICitizenEvolution>.m_IsAwake)
        {
            Singleton<GUICitizenEvolution>.instance.UpdateItemMallPointNumber(m_PlayerRoleData.GetItemMallPoint());
        }
        if (Singleton<GUICitizenIntensify>.m_IsAwake && Singleton<GUICitizenIntensify>.instance.gameObject.activeInHierarchy)
        {
            Singleton<GUICitizenIntensify>.instance.UpdateItemMallPointNumber(m_PlayerRoleData.GetItemMallPoint());
        }
    }

    public void UpdateRoleItemMallPointGSum(int roleDBID, int itemMallPointGSum)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.itemMallPointGSum = itemMallPointGSum;
        }
    }

    public void UpdateRoleBonusPoint(int roleDBID, int bonusPoint)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.bonusPoint = bonusPoint;
        }
    }

    public void UpdateRoleStarChip(int roleDBID, int starChip)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.starChip = starChip;
            if (Singleton<GUICitizenListNew_Full>.m_IsAwake)
            {
                Singleton<GUICitizenListNew_Full>.instance.UpdateStarDebrisPointNumber(m_PlayerRoleData.baseRoleData.starChip);
            }
            if (Singleton<GUICitizenIntensify>.m_IsAwake)
            {
                Singleton<GUICitizenIntensify>.instance.UpdateStarDebrisPointNumber(m_PlayerRoleData.baseRoleData.starChip);
            }
        }
    }
    public void UpdateRoleGold(int roleDBID, int gold, bool notShowHud)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (m_PlayerRoleData.baseRoleData.gold == gold) return;
          
            if (GUIHUD.instance != null && notShowHud == false)
            {
              GUIHUD.instance.UpdateGoldNumber(gold);
            }
            m_PlayerRoleData.baseRoleData.gold = gold;
            if (Singleton<GUIPVP>.m_IsAwake)
            {
                Singleton<GUIPVP>.instance.UpdateGoldNumber(m_PlayerRoleData.baseRoleData.gold);
            }
            if (Singleton<GUIPVE>.m_IsAwake)
            {
                Singleton<GUIPVE>.instance.UpdateGoldNumber(m_PlayerRoleData.baseRoleData.gold);
            }
            if (Singleton<GUIBuildNew>.m_IsAwake && Singleton<GUIBuildNew>.instance.gameObject.activeInHierarchy)
            {
                Singleton<GUIBuildNew>.instance.RefreshSlotAll();
            }
            if (Singleton<GUICitizenIntensify>.m_IsAwake)
            {
                Singleton<GUICitizenIntensify>.instance.UpdateGoldNumber(m_PlayerRoleData.baseRoleData.gold);
            }
            if (Singleton<GUICitizenListNew_Full>.m_IsAwake)
            {
                Singleton<GUICitizenListNew_Full>.instance.UpdateGoldNumber(m_PlayerRoleData.baseRoleData.gold);
            }
            if (Singleton<GUICitizenEvolution>.m_IsAwake)
            {
                Singleton<GUICitizenEvolution>.instance.UpdateGoldNumber(m_PlayerRoleData.baseRoleData.gold);
            }
            // 若有同盟捐獻之所需資源就會變
            if (Singleton<GUIGuildMenu>.m_IsAwake && Singleton<GUIGuildMenu>.instance.gameObject.activeInHierarchy)
            {
                Singleton<GUIGuildMenu>.instance.UpdateGoldWithAnimation(m_PlayerRoleData.baseRoleData.gold);
            }
        }
    }

    public void UpdateRoleSP(int roleDBID, int sp, bool notShowHud)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (m_PlayerRoleData.baseRoleData.sp == sp) return;
         
            if (GUIHUD.instance != null && notShowHud == false)
            {
                GUIHUD.instance.UpdateSPNumber(sp);
            }
            m_PlayerRoleData.baseRoleData.sp = sp;

            if (Singleton<GUIPVP>.m_IsAwake)
            {
                Singleton<GUIPVP>.instance.UpdateSPNumber(m_PlayerRoleData.baseRoleData.sp);
            }
            if (Singleton<GUIPVE>.m_IsAwake)
            {
                Singleton<GUIPVE>.instance.UpdateSPNumber(m_PlayerRoleData.baseRoleData.sp);
            }
            if (Singleton<GUITemple>.m_IsAwake)
            {
                Singleton<GUITemple>.instance.UpdateSPNumber(m_PlayerRoleData.baseRoleData.sp);
                if (Singleton<GUITemple>.instance.gameObject.activeInHierarchy)
                {
                    Singleton<GUITemple>.instance.RefreshDataAll();
                }
            }
            if (Singleton<GUISummon>.m_IsAwake && Singleton<GUISummon>.instance.gameObject.activeInHierarchy && Singleton<GUISummon>.instance.m_ContinuousSummon == false
              && Singleton<GUISummon>.instance.m_Type != ENUM_SummonType.Ticket)
            {
                Singleton<GUISummon>.instance.UpdateSPNumber(m_PlayerRoleData.baseRoleData.sp);
            }
        }
    }

    public void UpdateRoleEvolutionPoint(int roleDBID, ENUM_RoleSyncType type, int value)
    {
        int index = (int)type - 40;
        if (index < 0 || index >= 4)
            return;

        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.evolutionPoint[index] = value;
        }
    }
    public void UpdateRoleMapExpandLv(int roleDBID, int mapExpandLv)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.mapExpandLv = mapExpandLv;
            Project2App.instance.mapManager.ShowMapExpand();
        }
    }
    public void UpdateRoleGameLv(int roleDBID, int gameLv)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.gameLv = gameLv;

            if (Project2App.instance.GetCurrentGameState().name != "MainState" ||
                Project2App.instance.GetCurrentGameState().name == "MainState" && !Project2App.instance.mapManager.IsMapInitialed)
            {
                Project2App.instance.m_GameLevelUpFlag = true;
            }
            else if (GUIHUD.instance != null)
            {
                GUIHUD.instance.UpdatePlayerLevel(m_PlayerRoleData.baseRoleData.gameLv);
                if (Project2App.instance.mapManager != null && !Project2App.instance.mapManager.RoadEditMode)
                {
                    GUIHUD.instance.ShowGameLevelUpEffect();
                }
                GUIHUD.instance.UpdatePlayerExp();
            }

            Project2App.instance.m_GuildSystem.UpdateMyMemberGameLv(gameLv);
            Project2App.instance.m_TalkingDataManager.SetLevel(gameLv);
        }
    }
    public void UpdateRoleGameExp(int roleDBID, int gameExp)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.gameExp = gameExp;
            if (GUIHUD.instance != null)
            {
                GUIHUD.instance.UpdatePlayerExp();
            }
        }
    }

    public void UpdateRolePvpLv(int roleDBID, int pvpLv)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.pvpLv = pvpLv;
        }
    }

    public void UpdateRolePvpExp(int roleDBID, int pvpExp)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (GUIHUD.instance != null)
            {
                GUIHUD.instance.UpdatePlayerPvpExp(m_PlayerRoleData.baseRoleData.pvpExp, pvpExp);
            }
            m_PlayerRoleData.baseRoleData.pvpExp = pvpExp;
            if (Singleton<GUIPVP>.m_IsAwake)
            {
                Singleton<GUIPVP>.instance.UpdatePVPScoreNumber(pvpExp);
            }
            if (Singleton<GUIPVE>.m_IsAwake)
            {
                Singleton<GUIPVE>.instance.UpdatePVPScoreNumber(pvpExp);
            }

            Project2App.instance.m_GuildSystem.UpdateMyMemberPvpExp(pvpExp);
        }
    }

    public void UpdateRoleLanguageType(ENUM_LanguageType languageType)
    {
        m_PlayerRoleData.baseRoleData.languageType = languageType;
    }

    public void UpdateRolePlatform(ENUM_GamePlatform platform)
    {
        m_PlayerRoleData.baseRoleData.platform = platform;
    }
    public void UpdateRoleCountry(string country)
    {
        m_PlayerRoleData.baseRoleData.country = country;
    }

    public void UpdateRoleOrgFBFriendInGame(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.orgFBFriendInGame = value;
        }
    }

    public void UpdateRoleGachaLv_IM(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.gachaLv_IM = value;
            WelriNia.UpdateGachaLvItemmallSavedata(value);
        }
    }
    public void UpdateRoleGachaExp_IM(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.gachaExp_IM = value;
        }
    }

    public void UpdateRoleGachaLv_SP(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.gachaLv_SP = value;
        }
    }

    public void UpdateChooseSummonLV(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.ChooseSummonLV = value;
            if (m_UpdateSummonUI == null) return;
            m_UpdateSummonUI();
        }
    }

    public void UpdateRoleGachaScore_IM(int roleDBID, ENUM_RoleSyncType type, int value)
    {
        int index = (int)type - 55;
        if (index < 0 || index > 5)
            return;
        
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.gachaScore_IM[index] = value;
        }
    }

    public void UpdateRoleGachaScore_SP(int roleDBID, ENUM_RoleSyncType type, int value)
    {
        int index = (int)type - 60;
        if (index < 0 || index > 5)
            return;

        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.gachaScore_SP[index] = value;
        }
    }

    public void UpdateRoleVisitorGift_Total(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.visitorGift_Total = value;
        }
    }

    public void UpdateRoleVisitorGift_IM(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.visitorGift_IM = value;
        }
    }

    public void UpdateRoleVisitorEmployTmpID(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.visitorEmployTmpID = value;
            if (value == -1)
            {
                m_PlayerRoleData.tempRoleData.visitorData.tmpID = -1;
            }
        }
    }

    public void UpdateRoleResGoldMax(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.resGoldMax = value;

            if (GUIHUD.instance != null)
            {
                GUIHUD.instance.DirectUpdateGoldNumber();
            }
        }
    }

    public void UpdateRoleResSPMax(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.resSPMax = value;

            if (GUIHUD.instance != null)
            {
                GUIHUD.instance.DirectUpdateSPNumber();
            }
        }
    }

    public void UpdateRoleTimeCard_TmpID(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.timeCard_TmpID = value;
        }
    }

    public void UpdateRoleTimeCard_Progress(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.timeCard_Progress = value;
        }
    }

    public void UpdateRoleTimeCard_State(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.timeCard_State = value;
        }
    }

    public void UpdateRoleTimeCard_Ninety_TmpID(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.timeCard_Ninety_TmpID = value;
        }
    }
    public void UpdateRoleTimeCard_Ninety_Progress(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.timeCard_Ninety_Progress = value;
        }
    }
    public void UpdateRoleTimeCard_Ninety_State(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.timeCard_Ninety_State = value;
        }
    }
    public void UpdateRoleSpaceExpand(int roleDBID, ENUM_ResourceMaxType emType, int newValue)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (m_PlayerRoleData.buildingData.ContainsKey(0))
            {
                switch (emType)
                {
                    case ENUM_ResourceMaxType.ENUM_ResourceMax_Worker:
                        int preWorker = m_PlayerRoleData.GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Worker);
                        m_PlayerRoleData.GetBuildingData_Castle().castle.spaceExpand_Worker = newValue;
                        int workerDiff = m_PlayerRoleData.GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Worker) - preWorker;
                        if (GUIHUD.instance != null)
                        {
                            GUIHUD.instance.UpdateWorkerNumber(m_PlayerRoleData.tempRoleData.leftWorkerCount, m_PlayerRoleData.tempRoleData.leftWorkerCount + workerDiff);
                        }

                        if (Project2App.instance.mapManager.AgentManager != null)
                            Project2App.instance.mapManager.AgentManager.AddWorkers(workerDiff);
                        m_PlayerRoleData.tempRoleData.leftWorkerCount += workerDiff;

                        break;
                    case ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen:
                        m_PlayerRoleData.GetBuildingData_Castle().castle.spaceExpand_Citizen = newValue;
                        break;
                    case ENUM_ResourceMaxType.ENUM_ResourceMax_Road:
                        m_PlayerRoleData.GetBuildingData_Castle().castle.spaceExpand_Road = newValue;
                        break;
                    case ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv:
                        m_PlayerRoleData.GetBuildingData_Castle().castle.spaceExpand_BarrackStarLv = newValue;
                        break;
                }

                switch (emType)
                {
                    case ENUM_ResourceMaxType.ENUM_ResourceMax_Road:
                    case ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv:
                        if (Project2App.instance.mapManager != null && Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
                        {
                            if (Singleton<GUIBuildNew>.instance.gameObject.activeInHierarchy)
                            {
                                Singleton<GUIBuildNew>.instance.RefreshSlotAll();
                            }
                        }
                        break;
                }
            }
        }
    }

    // NewbieGacha
    public void UpdateRoleGachaNewbieFreeProgress(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.tempRoleData.gachaNewbieFreeProgress = value;
        }
    }

    //------------------
    // BaseRoleData
    //------------------
    public void UpdateBaseRoleData(int roleDBID, S_BaseRoleData baseRoleData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID && !Project2App.instance.combatManager.IsPractiseMode())
        {
            m_PlayerRoleData.baseRoleData = baseRoleData;
        }
        else
        {
            // 有可能是訪問目標
            if (Project2App.instance.m_VisitSystem.BeginReciveDataFlag)
            {
                C_RoleDataEx hostRoleData = Project2App.instance.m_VisitSystem.HostRoleData;
                if(hostRoleData != null)
                    hostRoleData.baseRoleData = baseRoleData;
            }
            // 有可能是防守目標
            else if (roleDBID == Project2App.instance.combatManager.GetCombatData().defRoleDBID)
            {
                Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData = baseRoleData;
                Project2App.instance.combatManager.ReplayData.defenseSideBaseRoleData = baseRoleData;
            }
        }
    }

    //------------------
    // BarrackData
    //------------------
    public void UpdateRoleBarrackData(int roleDBID, S_BarrackData barrackData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.barrackData = barrackData;
        }
        else
        {
            // 有可能是訪問目標
            if (Project2App.instance.m_VisitSystem.BeginReciveDataFlag)
            {
                C_RoleDataEx hostRoleData = Project2App.instance.m_VisitSystem.HostRoleData;
                if (hostRoleData != null)
                    hostRoleData.barrackData = barrackData;
            }
            // 有可能是防守目標
            else
            {
                if (Project2App.instance.combatManager.GetCombatData() != null)
                {
                    Project2App.instance.combatManager.UsePveBarrackFlag = true;
                }
                Project2App.instance.combatManager.DefenseSideRoleData.barrackData = barrackData;
            }
        }
    }

    public void UpdateRoleBarrackDataByPos(int roleDBID, int index, int citizenGUID)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (index < 0 || index >= 16)
                return;

            m_PlayerRoleData.barrackData.citizenGUID[index] = citizenGUID;
        }       
    }

    //------------------
    // Achievement
    //------------------
    public void UpdateRoleAchievement_All(int roleDBID, S_Achievement achievement)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.achievement = achievement;
        }

        // 開始時檢查是否有未達成成就
        for (int i = 0; i < 20; ++i)
        {
            if (m_PlayerRoleData.achievement.rewardStage[i] != m_PlayerRoleData.achievement.finishStage[i])
            {
                GUIMessageUnderBar.AddAchievementMessage(i);
            }
        }
    }

    public void UpdateRoleAchievementByPos(int roleDBID, int index, int rewardStage, int finishStage, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (index < 0 || index >= 20)
                return;

            m_PlayerRoleData.achievement.rewardStage[index] = rewardStage;
            m_PlayerRoleData.achievement.finishStage[index] = finishStage;
            m_PlayerRoleData.achievement.value[index] = value;

            // 介面刷新
            if (Singleton<GUIMissionListMenu>.m_IsAwake && Singleton<GUIMissionListMenu>.instance.gameObject.activeInHierarchy)
            {         
                Singleton<GUIMissionListMenu>.instance.InitAchievementList(-1);
            }

            if (GUIHUD.instance != null && GUIHUD.instance.gameObject.activeInHierarchy)
            {
                GUIHUD.instance.UpdateUnreadAchievementCount();
            }

            // 非正常造成不對的走跑馬燈
            if (m_PlayerRoleData.achievement.rewardStage[index] != m_PlayerRoleData.achievement.finishStage[index])
            {
                GUIMessageUnderBar.AddAchievementMessage(index);
            }    
        }
    }

    //------------------
    // PveData
    //------------------
    public void UpdateRolePveData_All(int roleDBID, S_PveData pveData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.pveData = pveData;
        }
    }

    public void UpdateRolePveDataByPos(int roleDBID, int index, int hardLv)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (index < 0 || index >= 10)
                return;

            m_PlayerRoleData.pveData.hardLv[index] = hardLv;
        }
    }

    //------------------
    // EventData
    //------------------
    public void UpdateRoleEventData_All(int roleDBID, S_EventData eventData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.eventData = eventData;
        }
        // 開始時檢查是否有未進行的活動
        for (int i = 0; i < 5; ++i)
        {
            if (m_PlayerRoleData.eventData.tmpID[i] >= 0)
            {
                Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewEvent(m_PlayerRoleData.eventData.tmpID[i], m_PlayerRoleData.eventData.endTime[i]);
            }
        }
    }

    public void UpdateRoleEventDataByPos(int roleDBID, int index, int tmpID, string EndTime, int progress)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (index < 0 || index >= 5)
                return;

            m_PlayerRoleData.eventData.tmpID[index] = tmpID;
            m_PlayerRoleData.eventData.endTime[index] = DateTime.Parse(EndTime);
            m_PlayerRoleData.eventData.progress[index] = progress;

            if (Singleton<GUIEventMenu>.m_IsAwake && Singleton<GUIEventMenu>.instance.gameObject.activeInHierarchy)
            {
                Singleton<GUIEventMenu>.instance.UpdateEventList();
            }
        }
    }

    //------------------
    // LoginBonusData
    //------------------
    public void UpdateRoleLoginBonusData_All(int roleDBID, int dayUpdate, int weekUpdate, S_LoginBonusData loginBonusData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.loginBonusData = loginBonusData;
        }
        if (weekUpdate == 1)
        {
            Singleton<GUILoginReward>.instance.SetShowUpdateMsg();
        }
        if (dayUpdate == 1)
        {
            Project2App.instance.m_firstLogin = true;

            // 重置廣告
            Project2App.instance.m_GameDataManager.m_GameSystemData.ResetAD();
        }
    }

    public void UpdateRoleLoginBonusData_progress(int roleDBID, int progress)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.loginBonusData.progress = progress;
        }
    }

    public void UpdateRoleLoginBonusData_state(int index, int state)
    {
        if (index < 0 || index >= 6)
            return;

        m_PlayerRoleData.loginBonusData.state[index] = state;
    }

    //------------------
    // SlotBonusData
    //------------------
    public void UpdateRoleSlotBonusData_All(int roleDBID, S_SlotBonusData slotBonusData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.slotBonusData = slotBonusData;
            Singleton<GUISlotReward>.instance.RefreshSlotDataAll();
        }
    }

    public void SetRoleSlotBonusData_state(int index)
    {
        if (index >= 0 && index < 14)
            m_PlayerRoleData.slotBonusData.state[index] = 1;
    }

    //------------------
    // RoadData
    //------------------
    public void UpdateRoleRoadData(int roleDBID, int index, S_RoadData roadData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID && !Project2App.instance.combatManager.IsPractiseMode())
        {
            if (m_PlayerRoleData.roadData.ContainsKey(index))
            {
                if (roadData.tmpID == -1)
                {
                    m_PlayerRoleData.roadData.Remove(index);
                }
                else
                {
                    m_PlayerRoleData.roadData[index] = roadData;
                }
            }
            else
            {
                m_PlayerRoleData.roadData.Add(index, roadData);
            }
        }
        else
        {
            // 有可能是訪問目標
            if (Project2App.instance.m_VisitSystem.BeginReciveDataFlag)
            {
                C_RoleDataEx hostRoleData = Project2App.instance.m_VisitSystem.HostRoleData;
                if (hostRoleData != null)
                {
                    if (hostRoleData.roadData.ContainsKey(index))
                    {
                        hostRoleData.roadData[index] = roadData;
                    }
                    else
                    {
                        hostRoleData.roadData.Add(index, roadData);
                    }
                }
            }
            // 有可能是防守目標
            else if (roleDBID == Project2App.instance.combatManager.GetCombatData().defRoleDBID)
            {
                if (Project2App.instance.combatManager.DefenseSideRoleData.roadData.ContainsKey(index))
                {
                    Project2App.instance.combatManager.DefenseSideRoleData.roadData[index] = roadData;
                }
                else
                {
                    Project2App.instance.combatManager.DefenseSideRoleData.roadData.Add(index, roadData);
                }
            }
        }
    }
    //------------------
    // BuildingData
    //------------------
    public void UpdateRoleBuildingData(int roleDBID, int index, S_BuildingData buildingData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID && !Project2App.instance.combatManager.IsPractiseMode())
        {
            if (m_PlayerRoleData.buildingData.ContainsKey(index))
            {
                if (buildingData.tmpID == -1)
                {
                    m_PlayerRoleData.buildingData.Remove(index);
                    m_PlayerRoleData.tempBuildingData.Remove(index);
                }
                else
                {
                    m_PlayerRoleData.buildingData[index] = buildingData;
                }
            }
            else
            {
                m_PlayerRoleData.buildingData.Add(index, buildingData);

                // tempBuildingData
                S_TempBuildingData tempBuildingData = new S_TempBuildingData();
                tempBuildingData.buildAttr = new S_BuildAttr();
                tempBuildingData.buildAttr.table = new S_BuildAttr_Table();
                tempBuildingData.buildAttr.final = new S_BuildAttr_Final();
                m_PlayerRoleData.tempBuildingData.Add(index, tempBuildingData);
            }
        }
        else
        {
            // 有可能是訪問目標
            if (Project2App.instance.m_VisitSystem.BeginReciveDataFlag)
            {
                C_RoleDataEx hostRoleData = Project2App.instance.m_VisitSystem.HostRoleData;
                if (hostRoleData != null)
                {
                    if (hostRoleData.buildingData.ContainsKey(index))
                    {
                        hostRoleData.buildingData[index] = buildingData;
                    }
                    else
                    {
                        hostRoleData.buildingData.Add(index, buildingData);

                        // tempBuildingData
                        S_TempBuildingData tempBuildingData = new S_TempBuildingData();
                        tempBuildingData.buildAttr = new S_BuildAttr();
                        tempBuildingData.buildAttr.table = new S_BuildAttr_Table();
                        tempBuildingData.buildAttr.final = new S_BuildAttr_Final();
                        hostRoleData.tempBuildingData.Add(index, tempBuildingData);
                    }
                }
            }
            // 有可能是防守目標
            else if (roleDBID == Project2App.instance.combatManager.GetCombatData().defRoleDBID)
            {
                if (Project2App.instance.combatManager.DefenseSideRoleData.buildingData.ContainsKey(index))
                {
                    Project2App.instance.combatManager.DefenseSideRoleData.buildingData[index] = buildingData;
                }
                else
                {
                    Project2App.instance.combatManager.DefenseSideRoleData.buildingData.Add(index, buildingData);

                    // tempBuildingData
                    S_TempBuildingData tempBuildingData = new S_TempBuildingData();
                    tempBuildingData.buildAttr = new S_BuildAttr();
                    tempBuildingData.buildAttr.table = new S_BuildAttr_Table();
                    tempBuildingData.buildAttr.final = new S_BuildAttr_Final();
                    Project2App.instance.combatManager.DefenseSideRoleData.tempBuildingData.Add(index, tempBuildingData);
                }
            }
        }
    }

    //------------------
    // DecoData
    //------------------
    public void UpdateRoleDecoData(int roleDBID, int index, S_DecoData decoData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID && !Project2App.instance.combatManager.IsPractiseMode())
        {
            if (m_PlayerRoleData.decoData.ContainsKey(index))
            {
                if (decoData.tmpID == -1)
                {
                    m_PlayerRoleData.decoData.Remove(index);
                }
                else
                {
                    m_PlayerRoleData.decoData[index] = decoData;
                }
            }
            else
            {
                m_PlayerRoleData.decoData.Add(index, decoData);
            }

        }
    }

    //------------------
    // CitizenData
    //------------------
    public void UpdateRoleCitizenData(int roleDBID, int index, S_CitizenData citizenData)
    {
        bool bRemove = false;
        if (m_PlayerRoleData.roleDBID == roleDBID && !Project2App.instance.combatManager.IsPractiseMode())
        {
            if (m_PlayerRoleData.citizenData.ContainsKey(index))
            {
                if (citizenData.tmpID == -1)
                {
                    m_PlayerRoleData.citizenData.Remove(index);
                    m_PlayerRoleData.tempCitizenData.Remove(index);
                    bRemove = true;
                }
                else
                {
                    m_PlayerRoleData.citizenData[index] = citizenData;
                }
            }

            else
            {
                m_PlayerRoleData.citizenData.Add(index, citizenData);

                // tempCitizenData                
                S_TempCitizenData tempCitizenData = new S_TempCitizenData();
                tempCitizenData.citizenAttr = new S_CharAttr();
                tempCitizenData.citizenAttr.table = new S_CharAttr_Table();
                tempCitizenData.citizenAttr.final = new S_CharAttr_Final();
                m_PlayerRoleData.tempCitizenData.Add(index, tempCitizenData);
            }
        }
        else
        {
            // 有可能是訪問目標
            if (Project2App.instance.m_VisitSystem.BeginReciveDataFlag)
            {
                C_RoleDataEx hostRoleData = Project2App.instance.m_VisitSystem.HostRoleData;
                if (hostRoleData != null)
                {
                    if (hostRoleData.citizenData.ContainsKey(index))
                    {
                        hostRoleData.citizenData[index] = citizenData;
                    }
                    else
                    {
                        hostRoleData.citizenData.Add(index, citizenData);

                        // tempCitizenData                
                        S_TempCitizenData tempCitizenData = new S_TempCitizenData();
                        tempCitizenData.citizenAttr = new S_CharAttr();
                        tempCitizenData.citizenAttr.table = new S_CharAttr_Table();
                        tempCitizenData.citizenAttr.final = new S_CharAttr_Final();
                        hostRoleData.tempCitizenData.Add(index, tempCitizenData);
                    }
                }
            }
            // 有可能是防守目標
            else if (roleDBID == Project2App.instance.combatManager.GetCombatData().defRoleDBID)
            {
                if (Project2App.instance.combatManager.DefenseSideRoleData.citizenData.ContainsKey(index))
                {
                    Project2App.instance.combatManager.DefenseSideRoleData.citizenData[index] = citizenData;
                }
                else
                {
                    Project2App.instance.combatManager.DefenseSideRoleData.citizenData.Add(index, citizenData);

                    // tempCitizenData                
                    S_TempCitizenData tempCitizenData = new S_TempCitizenData();
                    tempCitizenData.citizenAttr = new S_CharAttr();
                    tempCitizenData.citizenAttr.table = new S_CharAttr_Table();
                    tempCitizenData.citizenAttr.final = new S_CharAttr_Final();
                    Project2App.instance.combatManager.DefenseSideRoleData.tempCitizenData.Add(index, tempCitizenData);
                }
            }
        }

        // 公會兵
        if (bRemove == false && m_PlayerRoleData.roleDBID == roleDBID && !Project2App.instance.combatManager.IsPractiseMode())
        {
            Project2App.instance.roleSystem.GetRoleData().SetCitizenAttr(citizenData.guid, false);
        }


    }
    //------------------
    // CombatHistory
    //------------------
    public void UpdateRoleCombatHistory(int roleDBID, int type, int index, S_CombatHistory combatHistory)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (type == 2)
            {
                if (m_PlayerRoleData.combatHistoryDef.ContainsKey(index))
                {
                    m_PlayerRoleData.combatHistoryDef[index] = combatHistory;
                }
                else
                {
                    m_PlayerRoleData.combatHistoryDef.Add(index, combatHistory);
                }
            }
        }
    }

    //------------------
    // QuestData
    //------------------
    public void UpdateRoleQuestData(int roleDBID, int index, S_QuestData questData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            // 新任務特殊直接
            if (questData.state == ENUM_QuestState.ENUM_QuestState_NULL && questData.tmpID != -1)
            {
                Project2App.instance.m_GameDataManager.m_GameSystemData.AddNewQuest(questData.tmpID);
                questData.state = ENUM_QuestState.ENUM_QuestState_InProgress;
            }

            if (m_PlayerRoleData.questData.ContainsKey(index))
            {
                if (questData.tmpID == -1)
                {
                    m_PlayerRoleData.questData.Remove(index);
                }
                else
                {
                    m_PlayerRoleData.questData[index] = questData;
                }
            }
            else
            {
                m_PlayerRoleData.questData.Add(index, questData);
            }

            // 介面刷新
            if (Singleton<GUIMissionListMenu>.m_IsAwake && Singleton<GUIMissionListMenu>.instance.gameObject.activeInHierarchy)
            {
                Singleton<GUIMissionListMenu>.instance.InitMissionList(false);
                Singleton<GUIMissionListMenu>.instance.InitEventMissionList(false);
            }

            if (GUIHUD.instance != null && GUIHUD.instance.gameObject.activeInHierarchy)
            {
                GUIHUD.instance.UpdateUnreadAchievementCount();
                GUIHUD.instance.UpdateQuestGuide();
            }

            // 跑馬燈
            if (questData.state == ENUM_QuestState.ENUM_QuestState_Finish)
            {
                GUIMessageUnderBar.AddMissionMessage(questData.tmpID);
            }
        }
    }

    //------------------
    // ItemData
    //------------------
    public void UpdateRoleItemData(int roleDBID, int index, S_ItemData itemData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (m_PlayerRoleData.itemData.ContainsKey(index))
            {
                if (m_PlayerRoleData.itemData[index].count > itemData.count)
                {
                    // 使用道具TD
                    S_ItemMall_Tmp itemMallTmp = GameDataDB.ItemMallDB.GetData((int)itemData.itemDBFID);
                    if (itemMallTmp != null)
                    {
                        int nDiff = m_PlayerRoleData.itemData[index].count - itemData.count;
                        Project2App.instance.m_TalkingDataManager.OnItemUse(itemMallTmp.GUID.ToString(), nDiff);
                    }
                }
                m_PlayerRoleData.itemData[index] = itemData;

            }
            else
            {
                m_PlayerRoleData.itemData.Add(index, itemData);
            }
            if (itemData.itemDBFID >= 14000 && itemData.itemDBFID <= 14999)
            {
                if (GUIHUD.instance != null)
                {
                    GUIHUD.instance.UpdateItemMallOnSaleNotifyIcon();
                }
            }
        }
    }

    //------------------
    // PveLevelData
    //------------------
    public void UpdateRolePveLevelData(int roleDBID, int index, S_PveLevelData pveLevelData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (m_PlayerRoleData.pveLevelData.ContainsKey(index))
            {
                m_PlayerRoleData.pveLevelData[index] = pveLevelData;

            }
            else
            {
                m_PlayerRoleData.pveLevelData.Add(index, pveLevelData);
            }

        }
    }

    //------------------
    // GoldPower
    //------------------
    public void UpdateRoleGodPower(int roleDBID, int index, S_GodPower godPower)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (m_PlayerRoleData.godPower.ContainsKey(index))
            {
                m_PlayerRoleData.godPower[index] = godPower;

            }
            else
            {
                m_PlayerRoleData.godPower.Add(index, godPower);
            }

        }
    }

    //------------------
    // PvpRival
    //------------------
    public void UpdateRolePvpRivalData(int roleDBID, int index, S_PvpRivalData pvpRivalData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (m_PlayerRoleData.pvpRivalData.ContainsKey(index))
            {
                m_PlayerRoleData.pvpRivalData[index] = pvpRivalData;

            }
            else
            {
                m_PlayerRoleData.pvpRivalData.Add(index, pvpRivalData);
            }

            float total = 0;
            foreach (var data in m_PlayerRoleData.pvpRivalData.Values)
            {
                total += data.resGold;
                total += (data.resSP * 2);
            }
            m_PlayerRoleData.pvpRivalTotalResources = total;
        }
    }

    //------------------
    // PKDefCitizen
    //------------------
    public void UpdateRolePKDefCitizen(int roleDBID, int index, S_PKDefCitizen pkDefCitizen)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (m_PlayerRoleData.pkDefCitizen.ContainsKey(index))
            {
                m_PlayerRoleData.pkDefCitizen[index] = pkDefCitizen;

            }
            else
            {
                m_PlayerRoleData.pkDefCitizen.Add(index, pkDefCitizen);
            }
        }
        else
        {
            if (Project2App.instance.pkManager != null)
            {
                Project2App.instance.pkManager.AddPKOpponentCitizenData(pkDefCitizen);
            }
        }
    }

    //------------------
    // MercenaryIn
    //------------------
    public void UpdateRoleMercenaryIn(int roleDBID, int index, S_MercenaryIn mercenaryIn)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (m_PlayerRoleData.mercenaryIn.ContainsKey(index))
            {
                m_PlayerRoleData.mercenaryIn[index] = mercenaryIn;
            }
            else
            {
                m_PlayerRoleData.mercenaryIn.Add(index, mercenaryIn);
            }
            
            if (mercenaryIn.tmpID == -1)
            {
                m_PlayerRoleData.mercenaryIn.Remove(index);
            }
        }
        else
        {
            // 有可能是訪問目標
            if (Project2App.instance.m_VisitSystem.BeginReciveDataFlag)
            {
                C_RoleDataEx hostRoleData = Project2App.instance.m_VisitSystem.HostRoleData;
                if (hostRoleData != null)
                {
                    if (hostRoleData.mercenaryIn.ContainsKey(index))
                    {
                        hostRoleData.mercenaryIn[index] = mercenaryIn;
                    }
                    else
                    {
                        hostRoleData.mercenaryIn.Add(index, mercenaryIn);
                    }
                }
            }
        }
    }

    //------------------
    // MailData
    //------------------
    public void UpdateRoleMailData(int roleDBID, int index, S_MailData mailData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (m_PlayerRoleData.mailData.ContainsKey(index))
            {
                if (mailData.mailDBID == -1)
                {
                    int mailDBID = m_PlayerRoleData.mailData[index].mailDBID;
                    m_PlayerRoleData.mailData.Remove(index);
                    if (Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfNewMail(mailDBID))
                    {
                        Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewMail(mailDBID);
                    }
                }
                else
                {
                    m_PlayerRoleData.mailData[index] = mailData;
                }
            }
            else
            {
                m_PlayerRoleData.mailData.Add(index, mailData);
            }

            if (mailData.mailDBID != -1 && mailData.attachState == (int)ENUM_MailAttachState.ENUM_AttachState_NotOpen)
            {
                Project2App.instance.m_GameDataManager.m_GameSystemData.AddNewMail(mailData.mailDBID);
                mailData.attachState = (int)ENUM_MailAttachState.ENUM_AttachState_New;
            }


        }
    }

    //------------------
    // FriendData
    //------------------
    public void UpdateRoleFriendData(int roleDBID, int index, S_FriendData friendData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (m_PlayerRoleData.friendData.ContainsKey(index))
            {
                if (friendData.accountDBID == 0)
                {
                    m_PlayerRoleData.friendData.Remove(index);
                }
                else
                {
                    m_PlayerRoleData.friendData[index] = friendData;
                }
            }
            else
            {
                m_PlayerRoleData.friendData.Add(index, friendData);
            }
        }
    }

    //------------------
    // TrapData
    //------------------
    public void UpdateRoleTrapData(int roleDBID, int index, S_TrapData trapData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID && !Project2App.instance.combatManager.IsPractiseMode())
        {
            if (m_PlayerRoleData.trapData.ContainsKey(index))
            {
                m_PlayerRoleData.trapData[index] = trapData;
            }
            else
            {
                m_PlayerRoleData.trapData.Add(index, trapData);
            }
        }
        else
        {
            // 有可能是防守目標
            if (roleDBID == Project2App.instance.combatManager.GetCombatData().defRoleDBID)
            {
                if (Project2App.instance.combatManager.DefenseSideRoleData.trapData.ContainsKey(index))
                {
                    Project2App.instance.combatManager.DefenseSideRoleData.trapData[index] = trapData;
                }
                else
                {
                    Project2App.instance.combatManager.DefenseSideRoleData.trapData.Add(index, trapData);
                }
            }
        }
    }

    //------------------
    // Reset
    //------------------
    public void DailyReset(int iWeekUpdate)
    {
        // Zone
        int freeSpinCount = 0;
        S_FunctionSwitch_Tmp swithcData = GameDataDB.FunctionSwitchDB.GetData((int)ENUM_FunctionSwitchType.ENUM_FSType_ZoneMessageFreeCount);
        if (swithcData != null)
        {
            freeSpinCount = swithcData.Value1;
        }

        if (m_PlayerRoleData.baseRoleData.timeCard_TmpID != -1)
        {
            S_ItemMall_Tmp data = GameDataDB.ItemMallDB.GetData(m_PlayerRoleData.baseRoleData.timeCard_TmpID);
            if (data != null)
            {
                m_PlayerRoleData.baseRoleData.timeCard_Progress++;
                int maxProgress = data.GetTimeCardMaxProgress();
                if (m_PlayerRoleData.baseRoleData.timeCard_Progress > maxProgress)
                {
                    m_PlayerRoleData.baseRoleData.timeCard_TmpID = -1;
                    m_PlayerRoleData.baseRoleData.timeCard_Progress = 0;
                    m_PlayerRoleData.baseRoleData.timeCard_State = -1;
                }
                else
                {
                    m_PlayerRoleData.baseRoleData.timeCard_State = 0;
                }
            }
        }

        if (m_PlayerRoleData.baseRoleData.timeCard_Ninety_TmpID != -1)
        {
            S_ItemMall_Tmp data = GameDataDB.ItemMallDB.GetData(m_PlayerRoleData.baseRoleData.timeCard_Ninety_TmpID);
            if (data != null)
            {
                m_PlayerRoleData.baseRoleData.timeCard_Ninety_Progress++;
                int maxProgress = data.GetTimeCardMaxProgress();
                if (m_PlayerRoleData.baseRoleData.timeCard_Ninety_Progress > maxProgress)
                {
                    m_PlayerRoleData.baseRoleData.timeCard_Ninety_TmpID = -1;
                    m_PlayerRoleData.baseRoleData.timeCard_Ninety_Progress = 0;
                    m_PlayerRoleData.baseRoleData.timeCard_Ninety_State = -1;
                }
                else
                {
                    m_PlayerRoleData.baseRoleData.timeCard_Ninety_State = 0;
                }
            }
        }

        m_PlayerRoleData.LoginBonusUpdate(iWeekUpdate);
        UpdateRoleRefreshRivalListCount_IM(m_PlayerRoleData.roleDBID, 0);
        UpdateRoleZoneMsgFreeCount(m_PlayerRoleData.roleDBID, freeSpinCount);

        m_PlayerRoleData.baseRoleData.visitorGift_Total = 0;
        m_PlayerRoleData.baseRoleData.visitorGift_IM = 0;

        // Do Pvp Exp decay
        int delta = (int)(m_PlayerRoleData.baseRoleData.pvpExp * 0.02f);
        m_PlayerRoleData.baseRoleData.pvpExp -= delta;

        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID > 0)
        {
            Project2App.instance.m_GuildSystem.ResetHireHistory();
            Project2App.instance.m_GuildSystem.UpdateGuildMemberMcBonus_Got(GetRoleData().roleDBID, 0);
        }

        if (Project2App.GetGameSystemData().IsRoninIntroduced == true)
        {
            Project2App.GetGameSystemData().IsRoninIntroduced = false;
            Project2App.instance.m_GameDataManager.SaveData();
        }

        // HUD的LoginButton更新（不須保存沒差）
        if (GUIHUD.instance != null)
        {
            GUIHUD.instance.UpdateLoginRewardNotify();
            GUIHUD.instance.UpdateFreeGachaButton();
        }
        WelriNia.CheckNewGachaItemmallActivity();
        if (Singleton<GUIGuildChannel>.m_IsAwake && Singleton<GUIGuildChannel>.instance.gameObject.activeInHierarchy)
            Singleton<GUIGuildChannel>.instance.UpdateZoneChannelButton();

        if (Singleton<GUISummon>.m_IsAwake && Singleton<GUISummon>.instance.gameObject.activeInHierarchy && !Singleton<GUISummon>.instance.m_ContinuousSummon)
        {
            Singleton<GUISummon>.instance.RefreshSlotAll();
            Singleton<GUISummon>.instance.RefreshDescAndButtom();
        }
    }

    public void UpdateRoleOfflineFinishBuildings(int[] offlineFinishBuildings)
    {
        for (int i = 0; i < 5; i++)
        {
            m_PlayerRoleData.offlineFinishBuildings[i] = offlineFinishBuildings[i];
            if (m_PlayerRoleData.offlineFinishBuildings[i] >= 0)
            {
                S_Unit_Tmp unitTmp = GameDataDB.UnitDB.GetData(m_PlayerRoleData.buildingData[m_PlayerRoleData.offlineFinishBuildings[i]].tmpID);
                if(unitTmp == null)
                {
                    // for IR 3488 當Server後台修改道具資料表 導致塔倉價值出現問題
                    break;
                }
                // 滿血
                m_PlayerRoleData.buildingData[m_PlayerRoleData.offlineFinishBuildings[i]].hp = unitTmp.Attr.MaxHP;
            }
        }
    }

    //--------------------------------
    //    Function
    //--------------------------------
    public bool AddGold(int value, bool notShowHud)
    {
        // 檢查
        if (!CheckAddGold(value))
            return false;

        int gold = m_PlayerRoleData.baseRoleData.gold + value;
        if (gold > Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax)
            gold = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;

        UpdateRoleGold(m_PlayerRoleData.roleDBID, gold, notShowHud);
        return true;
    }

    public bool AddSP(int value, bool notShowHud)
    {
        if (!CheckAddSP(value))
            return false;

        int sp = m_PlayerRoleData.baseRoleData.sp + value;
        if (sp > Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax)
            sp = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;
        UpdateRoleSP(m_PlayerRoleData.roleDBID, sp, notShowHud);

        return true;
    }

    public bool AddGameLv(int value)
    {
        int iLv = m_PlayerRoleData.baseRoleData.gameLv + value;

        iLv = Math.Min(iLv, GameDefine.ROLE_MAX_GAMELV);

        UpdateRoleGameLv(m_PlayerRoleData.roleDBID, iLv);
        return true;
    }

    public bool AddGameExp(int value)
    {
        int iExp = m_PlayerRoleData.baseRoleData.gameExp + value;

        iExp = Math.Min(iExp, GameDefine.ROLE_MAX_GAMEEXP);

        UpdateRoleGameExp(m_PlayerRoleData.roleDBID, iExp);
        return true;
    }

    public void SetTemp_leftWorkerCount(bool bAdd)
    {
        int newValue = 0;
        if (bAdd)
        {
            newValue = m_PlayerRoleData.tempRoleData.leftWorkerCount + 1;
        }
        else
        {
            newValue = m_PlayerRoleData.tempRoleData.leftWorkerCount - 1;
        }

        GUIHUD.instance.UpdateWorkerNumber(m_PlayerRoleData.tempRoleData.leftWorkerCount, newValue);

        m_PlayerRoleData.tempRoleData.leftWorkerCount = newValue;
    }

    public void SetTemp_GameState(int roleDBID, ENUM_RoleGameState gameState)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.tempRoleData.gameState = gameState;
        }
    }

    public void SetTemp_PveTmpID()
    {
        string accountName = Project2App.instance.combatManager.DefenseSideRoleData.accountData.accountName;
        int len = accountName.Length;
        int idx = accountName.IndexOf("_") + 1;
        int len2 = accountName.IndexOf("-");
        int level = Convert.ToInt32(accountName.Substring(idx, len2 - idx));
        idx = accountName.IndexOf("-") + 1;
        string s2 = accountName.Substring(idx, (len - idx));
        len2 = s2.IndexOf("-");
        int stage = Convert.ToInt32(s2.Substring(0, len2));

        int pvetmpID = (level - 1) * 10 + (stage - 1);
        Project2App.instance.combatManager.DefenseSideRoleData.tempRoleData.pveTmpID = pvetmpID;
    }

    public void SetTemp_PveHardLv()
    {
        int pvemapid = Project2App.instance.combatManager.DefenseSideRoleData.tempRoleData.pveTmpID / 10;
        int hardLv = m_PlayerRoleData.pveData.hardLv[pvemapid];

        Project2App.instance.combatManager.DefenseSideRoleData.tempRoleData.pveHardLv = hardLv;
    }

    public void SetTemp_VisitorData(int roleDBID, S_CitizenData citizenData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.tempRoleData.visitorData = citizenData;
        }
    }

    //--------------------------------
    //    Check Function
    //--------------------------------
    public static bool CheckAddItemMallPoint(int value)
    {
        int curNum = Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint();

        int maxValue = 10 * 1000 * 1000;
        if (curNum + value < 0 || curNum + value > maxValue)
            return false;

        return true;
    }

    public static bool CheckAddGold(int value)
    {
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold + value < 0)
            return false;

        return true;
    }

    public static bool CheckAddSP(int value)
    {
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp + value < 0)
            return false;

        return true;
    }

    public void UpdateAccountData(int accountDBID, ENUM_AccountType emAccountType, string accountName, uint supportCode, int maxRoleCount, int roleSize, int mainPlayer)
    {
        if (mainPlayer == 1)
        {
            m_PlayerRoleData.accountData.accountDBID = accountDBID;
            m_PlayerRoleData.accountData.accountType = emAccountType;
            m_PlayerRoleData.accountData.accountName = accountName;
            m_PlayerRoleData.accountData.supportCode = supportCode;
            GUILogin.instance.m_SupportCodeText.text = "Support Code:" + supportCode.ToString();
            GUILogin.instance.m_SupportCodeText.GetComponent<MitOutlineText>().UpdateFont();
            m_PlayerRoleData.accountData.maxRoleCount = maxRoleCount;
            m_PlayerRoleData.accountData.roleSize = roleSize;
        }
        else
        {
            // 有可能是訪問目標
            if (Project2App.instance.m_VisitSystem.BeginReciveDataFlag)
            {
                C_RoleDataEx hostRoleData = Project2App.instance.m_VisitSystem.HostRoleData;
                if (hostRoleData != null)
                {
                    hostRoleData.accountData.accountDBID = accountDBID;
                    hostRoleData.accountData.accountType = emAccountType;
                    hostRoleData.accountData.accountName = accountName;
                    hostRoleData.accountData.supportCode = supportCode;
                    hostRoleData.accountData.maxRoleCount = maxRoleCount;
                    hostRoleData.accountData.roleSize = roleSize;
                }
            }
            // 有可能是防守目標
            else
            {
                Project2App.instance.combatManager.DefenseSideRoleData.accountData.accountDBID = accountDBID;
                Project2App.instance.combatManager.DefenseSideRoleData.accountData.accountType = emAccountType;
                Project2App.instance.combatManager.DefenseSideRoleData.accountData.accountName = accountName;
                Project2App.instance.combatManager.DefenseSideRoleData.accountData.supportCode = supportCode;
                Project2App.instance.combatManager.DefenseSideRoleData.accountData.maxRoleCount = maxRoleCount;
                Project2App.instance.combatManager.DefenseSideRoleData.accountData.roleSize = roleSize;
            }
        }
    }

    public void OnBindOpenIDSuccess()
    {
        // 設定Flag
        Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID = ENUM_OpenIDType.ENUM_OpenID_Facebook;
        Project2App.instance.m_GameDataManager.SaveData();

        if (Singleton<GUIOption>.instance.gameObject.activeInHierarchy)
        {
            Singleton<GUIOption>.instance.UpdateFbButton();
        }

        if (WelriNia.m_InviteAfterBindFlag)
        {
            // 是邀請的
            Singleton<GUILoginReward>.instance.OnInviteButtonClick(null);
            WelriNia.m_InviteAfterBindFlag = false;
        }

        // 目前綁定方式只有FB
        Project2App.instance.m_TalkingDataManager.SetAccountType(AccountType.TYPE1);
        Dictionary<string, object> talkingData = new Dictionary<string, object>();
        talkingData.Add("Level", Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv.ToString());
        Project2App.instance.m_TalkingDataManager.OnEvent("BindedFacebook", talkingData);
    }

    public void OnRemoveBindOpenIDSuccess()
    {
        // 設定Flag
        Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID = ENUM_OpenIDType.ENUM_OpenID_NULL;
        Project2App.instance.m_GameDataManager.SaveData();

        // FBLogout且不重登
        Project2App.instance.FacebookSys.FBLogoutFacebook();

        if (Singleton<GUIOption>.instance.gameObject.activeInHierarchy)
        {
            Singleton<GUIOption>.instance.UpdateFbButton();
        }

        // TalkingData移除綁定
        Project2App.instance.m_TalkingDataManager.SetAccountType(AccountType.ANONYMOUS);
    }

    public void OnFBRetrieveAccountSuccess(tk2dUIItem uiItem)
    {
        // 設定Flag
        Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID = ENUM_OpenIDType.ENUM_OpenID_Facebook;

        // 執行登入動作
        OnRetrieveAccountSuccess(ENUM_OpenIDType.ENUM_OpenID_Facebook);
    }

    public void OnRetrieveAccountSuccess(ENUM_OpenIDType openIDType)
    {
        Project2App.instance.m_GameDataManager.m_GameSystemData.IsOpenningBattlePlayed = true;
        // Set
        Project2App.instance.m_GameDataManager.m_GameSystemData.AccountName = m_PlayerRoleData.tempRoleData.retrievedAccountName;
        Project2App.instance.m_GameDataManager.m_GameSystemData.Password = "1234";

        // GameLogout
        Time.timeScale = 1f;
        Project2App.instance.GameLogOut(true);

        Project2App.instance.m_TalkingDataManager.SetAccountType(AccountType.TYPE1);
        GUIOKCancelBox.instance.transform.position = new Vector3(GUIMessageBox.instance.transform.position.x, GUIMessageBox.instance.transform.position.y,
                                    Project2App.instance.m_GUIOkCancelBoxZ);

    }

    public void OnRetrieveAccountCancel(tk2dUIItem uiItem)
    {
        GUIOKCancelBox.instance.transform.position = new Vector3(GUIMessageBox.instance.transform.position.x, GUIMessageBox.instance.transform.position.y,
                                    Project2App.instance.m_GUIOkCancelBoxZ);
    }

    public void LoadBillBoardFromServer()
    {
        Project2App.instance.LoadDataFromWebServer("/billboard/getbillboard.php", "", "", new LoadUrlDone(CB_LoadBillBoardFromServer));
    }

    private void CB_LoadBillBoardFromServer(bool bResult, string Text)
    {
        if (!bResult)
        {
            Debug.LogWarning("載入佈告欄內失敗:" + Text);
            return;
        }
        Text = Project2App.instance.GetJsonString(Text);
    }

    public void ChkUpdate(ENUM_QuestFinishType emType, int iValue1, int iValue2)
    {
        foreach (var item in m_PlayerRoleData.questData)
        {
            S_QuestData quest = item.Value;
            S_Quest_Tmp questTmp = GameDataDB.QuestDB.GetData(quest.tmpID);
            if (questTmp == null)
                continue;

            if (questTmp.FinishType != emType)
                continue;

            if (quest.state >= ENUM_QuestState.ENUM_QuestState_Finish)
                continue;

            bool bSave = false;
            switch (emType)
            {
                case ENUM_QuestFinishType.ENUM_QFType_PvpWinLast:
                    bSave = ChkUpdate_PvpWinLast(quest, questTmp, iValue1);
                    break;
                case ENUM_QuestFinishType.ENUM_QFType_PvpWinFast:
                    bSave = ChkUpdate_PvpWinFast(quest, questTmp, iValue1);
                    break;
                case ENUM_QuestFinishType.ENUM_QFType_UseGodPower:
                    bSave = ChkUpdate_UseGodPower(quest, questTmp, iValue1, iValue2);
                    break;
                case ENUM_QuestFinishType.ENUM_QFType_InviteFriend:
                    bSave = ChkUpdate_Trigger(quest, questTmp);
                    break;
                case ENUM_QuestFinishType.ENUM_QFType_PvpSpecCitizen:
                    bSave = ChkUpdate_Match(quest, questTmp, iValue1, iValue2);
                    break;
                default:
                    continue;
            }

            if (bSave)
            {
                JsonSlot_Quest.UpdateQuestData(item.Key, quest.progress, quest.state);
            }
        }
    }

    bool ChkUpdate_Trigger(S_QuestData pQuest, S_Quest_Tmp pQuestTmp)
    {
        if (pQuest == null || pQuestTmp == null)
            return false;

        pQuest.state = ENUM_QuestState.ENUM_QuestState_Finish;
        return true;
    }
    bool ChkUpdate_Match(S_QuestData pQuest, S_Quest_Tmp pQuestTmp, int iValue1, int iValue2)
    {
        if (pQuest == null || pQuestTmp == null)
            return false;

        if (pQuestTmp.FinishCond1 != iValue1 || pQuestTmp.FinishCond2 != iValue2)
            return false;

        pQuest.state = ENUM_QuestState.ENUM_QuestState_Finish;
        return true;
    }

    bool ChkUpdate_Accumulate(S_QuestData pQuest, S_Quest_Tmp pQuestTmp, int iValue)
    {
        if (pQuest == null || pQuestTmp == null)
            return false;

        if (iValue <= 0)
            return false;

        pQuest.progress += iValue;
        if (pQuest.progress >= pQuestTmp.FinishCond1)
        {
            pQuest.state = ENUM_QuestState.ENUM_QuestState_Finish;
            pQuest.progress = pQuestTmp.FinishCond1;
        }
        return true;
    }

    bool ChkUpdate_PvpWinLast(S_QuestData pQuest, S_Quest_Tmp pQuestTmp, int iValue)
    {
        if (pQuest == null || pQuestTmp == null)
            return false;

        if (iValue <= 0)
            return false;

        if (iValue > pQuestTmp.FinishCond1)
            return false;

        pQuest.state = ENUM_QuestState.ENUM_QuestState_Finish;
        return true;
    }

    bool ChkUpdate_PvpWinFast(S_QuestData pQuest, S_Quest_Tmp pQuestTmp, int iValue)
    {
        if (pQuest == null || pQuestTmp == null)
            return false;


        if (iValue <= 0)
            return false;


        if (iValue <= pQuestTmp.FinishCond1)
            return false;

        pQuest.state = ENUM_QuestState.ENUM_QuestState_Finish;
        return true;
    }

    bool ChkUpdate_UseGodPower(S_QuestData pQuest, S_Quest_Tmp pQuestTmp, int iValue1, int iValue2)
    {
        if (pQuest == null || pQuestTmp == null)
            return false;

        if (iValue1 <= 0)
            return false;

        if (pQuestTmp.FinishCond2 != iValue2)
            return false;

        pQuest.progress += iValue1;
        if (pQuest.progress >= pQuestTmp.FinishCond1)
        {
            pQuest.state = ENUM_QuestState.ENUM_QuestState_Finish;
            pQuest.progress = pQuestTmp.FinishCond1;
        }
        return true;
    }

    public void CheckRolePlatform(ENUM_GamePlatform platform)
    {
        bool bRefresh = false;
        ENUM_GamePlatform useplatform = ENUM_GamePlatform.ENUM_GamePlatform_PC;
        switch (platform)
        {
            case ENUM_GamePlatform.ENUM_GamePlatform_Android:
                if (Application.platform != RuntimePlatform.Android)
                    bRefresh = true;
                break;
            case ENUM_GamePlatform.ENUM_GamePlatform_iOS:
                if (Application.platform != RuntimePlatform.IPhonePlayer)
                    bRefresh = true;
                break;
            case ENUM_GamePlatform.ENUM_GamePlatform_PC:
                if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.WindowsPlayer)
                    bRefresh = true;
                break;
        }


        if (bRefresh)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    useplatform = ENUM_GamePlatform.ENUM_GamePlatform_Android;
                    break;
                case RuntimePlatform.IPhonePlayer:
                    useplatform = ENUM_GamePlatform.ENUM_GamePlatform_iOS;
                    break;
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer:
                    useplatform = ENUM_GamePlatform.ENUM_GamePlatform_PC;
                    break;
            }
            JsonSlot_RoleSync.RoleSetValue(ENUM_RoleSyncType.ENUM_RoleSyncType_Platform, (int)useplatform);
        }


    }

    public void SetShowPromptByPvpExp(GameObject promptObj)
    {
        promptObj.SetActive(IsNeedShowPrompt());
    }

    public bool IsNeedShowPrompt()
    {
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpExp > 99)
            return false;

        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpExp < 2)
            return false;

        return true;
    }
}
