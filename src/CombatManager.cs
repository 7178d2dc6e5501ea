/*
 * Runs one battle on the client from setup to teardown, for PvP, PvE, event and replayed fights.
 * InitCombatData fills the shared combat record and both sides' role data. Once the map exists,
 * OnMapCreated builds the per-building loot table, the A* and BFS grids, the defensive AI, the
 * portal and hidden attacker objects, and BeginCombat then switches it all on. Troops pass from
 * AddTroopsToWaitLine through SendTroops into the active list, and each OnBuildingBeDestroy
 * updates counters, damage percent and stars and may call EndCombat, which stops AI, reports to
 * the server and records replay keys. ExitCombat drops per-battle state, and Replay rebuilds both
 * sides from a saved ReplayData and reuses the same path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization; // XML
using System.IO;  // FileStream
using MsgPack.Serialization;
using Facebook.Unity;
using Robot;

/// <summary>
/// Mercenaries are handled as citizens whose GUID is their mercenaryIn key plus 1000. The checks of
/// guid &gt;= 1000 here, the removal of those citizens in ExitCombat and the subtraction of 1000
/// before server calls all depend on that offset, so it must stay the same everywhere.
/// </summary>
public class CombatManager
{
    /// <summary>
    /// Combat record for the running battle, shared by almost every method here. ExitCombat sets it
    /// to null, and only UpdateCombatTimer and IsPractiseMode test for that; other methods assume
    /// InitCombatData has run.
    /// </summary>
    private S_CombatData m_CombatData;
    /// <summary>
    /// InitCombatData creates this with only the account name and DB ID. Replay fills its roads,
    /// buildings, traps and citizens from the saved data.
    /// </summary>
    private C_RoleDataEx m_DefenseSideRoleData;
    /// <summary>
    /// Loot, HP and attack bonus per defending building, keyed by building GUID. Key 0 is treated
    /// as the castle: leftover loot is written to entry 0, and destroying GUID 0 sets
    /// m_CastleBeDestroy.
    /// </summary>
    private Dictionary<int, S_BuildingCombatData> m_BuildingCombatData;
    /// <summary>
    /// In a live battle this is the player's own role data object from roleSystem, so mercenary
    /// citizens added by MercenaryToCitizen land in the player's data until ExitCombat removes
    /// them. In a replay, Replay builds a separate object.
    /// </summary>
    private C_RoleDataEx m_OffenseSideRoleData;
    /// <summary>
    /// The player's saved record for the current PvE level. Its gotGold and gotSP are taken off the
    /// loot cap, and a score of 0 is the condition for rolling attack bonuses.
    /// </summary>
    private S_PveLevelData m_PveLevelData;

    public S_Pve_Tmp m_PVETemplete { get; private set; }
    public S_Event_Tmp m_EventTemplete;
    /// <summary>
    /// Every map tile is split into 2 by 2 cells in the A* path grid. GetCombatTileX/Y and the
    /// footprint maths in UpdateAStarMapData and FindNearestCombatTile rely on this factor.
    /// </summary>
    public const byte PATHMAP_LENGTHSCALE = 2;

    /// <summary>
    /// Send counts merged per citizen GUID. NotifyServerSendTroops fills it and the PvP quest check
    /// in NotifyServerEndCombat reads it.
    /// </summary>
    List<SentTroops> m_SentTroops = new List<SentTroops>();

    /// <summary>
    /// InitCombatData resets this to false, and Replay sets it to true only after InitCombatData
    /// returns, so that call order has to be kept.
    /// </summary>
    public bool m_IsReplayMode;
    private ReplayData m_ReplayData;
    public int m_ReplayMood;

    /// <summary>
    /// Battle length in seconds, compared against combatTimer in UpdateCombatTimer.
    /// </summary>
    private int m_CombatMaxTime;
    public bool m_ShowDebugGraphic { get; private set; }

    /// <summary>
    /// Cumulative thresholds for the 0–99 roll in InitBuildingCombatData_PVE; the first entry
    /// greater than the roll picks the bonus type.
    /// </summary>
    private List<int> m_AtkBonusRateList;

    /// <summary>
    /// Count of each bonus type placed on buildings this battle, as opposed to m_GotedAttackBonus,
    /// which counts the bonuses actually collected.
    /// </summary>
    private AttackBonusCount m_TotalAttackBonus;

    /// <summary>
    /// Only AddCombatTile reads this flag, so it affects only combat tiles created after the call.
    /// </summary>
    public void ShowDebugGraphic(bool value)
    {
        m_ShowDebugGraphic = value;
    }
    /// <summary>
    /// Counts non-mercenary troops queued by AddTroopsToWaitLine, including queued troops not yet
    /// sent.
    /// </summary>
    public int SentTroopsCount
    {
        get { return m_SentTroopsCount; }
    }

    /// <summary>
    /// Incremented in SendTroops as each mercenary actually leaves the wait line.
    /// </summary>
    public int SentMercenaryCount
    {
        get { return m_SentMercenaryCount; }
    }

    public AttackBonusCount TotalAttackBonus
    {
        get { return m_TotalAttackBonus; }
    }
    public AttackBonusCount GotedAttackBonus
    {
        get { return m_GotedAttackBonus; }
    }
    /// <summary>
    /// EndCombat treats a battle with this count, both send counts and the damage percent all at
    /// zero as abandoned and quits without saving a replay.
    /// </summary>
    public int UsedGodPowerCount
    {
        get { return m_UsedGodPowerCount; }
        set { m_UsedGodPowerCount = value; }
    }
    /// <summary>
    /// One entry per god power GUID with its cast count, built by EndCastGodPower.
    /// </summary>
    public List<UsedGodPower> UsedGodPower
    {
        get { return m_UsedGodPower; }
    }
    /// <summary>
    /// Map buildings found for each loot entry by CreateBuildingList. It is not rebuilt during a
    /// preview, so it may hold a previous battle's list until SwitchToPrepare runs.
    /// </summary>
    public List<Building> ValidBuildings
    {
        get { return m_Buildings; }
    }
    public int EnergyPoint
    {
        get { return m_EnergyPoint; }
    }
    public C_RoleDataEx OffenseSideRoleData
    {
        get { return m_OffenseSideRoleData; }
    }
    public C_RoleDataEx DefenseSideRoleData
    {
        get { return m_DefenseSideRoleData; }
    }
    public S_PveLevelData PveLevelData
    {
        get { return m_PveLevelData; }
    }
    public bool IsReplayMode
    {
        get { return m_IsReplayMode; }
    }
    public ReplayData ReplayData
    {
        get { return m_ReplayData; }
    }
    public CombatReplayer CombatReplayer
    {
        get { return m_CombatReplayer; }
    }
    public GPFireStone CastingGPFireStone
    {
        get { return m_GPFireStone; }
        set { m_GPFireStone = value; }
    }
    public GPAngelHeal CastingGPAngelHeal
    {
        get { return m_GPAngelHeal; }
        set { m_GPAngelHeal = value; }
    }
    public GPFreeze CastingGPFreeze
    {
        get { return m_GPFreeze; }
        set { m_GPFreeze = value; }
    }
    /// <summary>
    /// When true, the attacking troops come from the defense side's barrack and citizens.
    /// PreLoadAllCitizen, PreCreateOffenseSideCitizen and SendTroops branch on it, and
    /// NotifyServerEndCombat then skips resetting the player's citizen attributes. ExitCombat sets
    /// it back to false.
    /// </summary>
    public bool UsePveBarrackFlag
    {
        get { return m_UsePveBarrackFlag; }
        set { m_UsePveBarrackFlag = value; }
    }
    public uint RivalLastLogoutTime
    {
        get { return m_RivalLastLogoutTime; }
        set { m_RivalLastLogoutTime = value; }
    }
    public bool NeedReload
    {
        get { return m_NeedReload; }
        set { m_NeedReload = value; }
    }

    /// <summary>
    /// Sets up state that lasts across battles and must run before the first InitCombatData. That
    /// method reads m_ReplayData, CalcuDirection clears m_PathNodes, and AddCombatTile instantiates
    /// m_TilePrefab.
    /// </summary>
    public void Initialize()
    {
        m_AtkBonusRateList = new List<int>();
        // Builds thresholds 69, 89 and 99. For a roll r in 0..99: r < 69 gives index 0 (no bonus),
        // 69–88 gives 1, 89–98 gives 2, and 99 gives 3 because the loop runs out. That works out
        // to 69, 20, 10 and 1 chances in 100.
        var atkBonusRate = 69;
        m_AtkBonusRateList.Add(atkBonusRate);
        atkBonusRate += 20;
        m_AtkBonusRateList.Add(atkBonusRate);
        atkBonusRate += 10;
        m_AtkBonusRateList.Add(atkBonusRate);

        m_PathNodes = new List<S_PathNode>();
        m_TilePrefab = Singleton<PrefabManager>.instance.Load("Prefabs/Tiles/CombatTile");

        m_ReplayData = new ReplayData();

        m_PreLoadedCitizenPrefab = new Dictionary<string, GameObject>();
    }
    /// <summary>
    /// Default -1 matches no role. Replay code outside this class sets these before Replay so
    /// InitCombatData can tell when the player is watching an attack on their own base.
    /// </summary>
    public int m_ReplayRoleDBID_Atk = -1;
    public int m_ReplayRoleDBID_Def = -1;
    /// <summary>
    /// Prepares the shared combat record for a new battle before the combat scene's map exists. The
    /// caller's S_CombatData object is kept and changed in place. Grid, AI and troop setup wait
    /// until OnMapCreated.
    /// </summary>
    public void InitCombatData(S_CombatData newData, bool isReplay)
    {
        //角色狀態
        Project2App.instance.roleSystem.SetTemp_GameState(Project2App.instance.roleSystem.GetRoleData().roleDBID,
                                                           ENUM_RoleGameState.ENUM_RoleGameState_Attack);

        //神力初始化
        GUITemple.GodPowerCreateProcessForBattle();

        m_CombatData = newData;

        // The player is the defender watching a replay of an attack on their base. The ratios
        // scale loot from the attacker's full amount down to what this history entry says was
        // taken. Example: completeGold 1000 and history gotGold 400 give a ratio of 0.4. A resGold
        // equal to 1000 is replaced by exactly 400, and any other resGold is multiplied by 0.4.
        // Replay later applies the same ratio to each building.
        if (isReplay && Project2App.instance.roleSystem.GetRoleData().roleDBID == m_ReplayRoleDBID_Def)
        {
            var replayHistory = Project2App.instance.m_CombatHistoryManager.GetDefHistoryByDBID(m_ReplayCombatDBID);
            //計算回放出錢損失比
            if (m_ReplayData.completeGold > 0)
                m_CombatData.defAtkGoldResRatio = (float)replayHistory.gotGold / (float)m_ReplayData.completeGold;
            else
                m_CombatData.defAtkGoldResRatio = 0;

            //計算回放出SP損失比
            if (m_ReplayData.completeSP > 0)
                m_CombatData.defAtkSPResRatio = (float)replayHistory.gotSP / (float)m_ReplayData.completeSP;
            else
                m_CombatData.defAtkSPResRatio = 0;

            //調整結算值
            //SP
            if (m_CombatData.resSP == m_ReplayData.completeSP)
                m_CombatData.resSP = replayHistory.gotSP;
            else if (m_CombatData.defAtkSPResRatio != 0)
                m_CombatData.resSP = (int)(m_CombatData.resSP * m_CombatData.defAtkSPResRatio);
            //Gold
            if (m_CombatData.resGold == m_ReplayData.completeGold)
                m_CombatData.resGold = replayHistory.gotGold;
            else if (m_CombatData.defAtkGoldResRatio != 0)
                m_CombatData.resGold = (int)(m_CombatData.resGold * m_CombatData.defAtkGoldResRatio);
        }
        else
        {
            // A ratio of 1 means no scaling. Replay skips both the per-building scaling and the
            // remainder correction when it sees 1.
            m_CombatData.defAtkGoldResRatio = 1;
            m_CombatData.defAtkSPResRatio = 1;
        }


        // Practice battles pay no loot. AddBuildingCombatData_StoC and Replay zero the
        // per-building values the same way.
        if (m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
        {
            m_CombatData.resGold = 0;
            m_CombatData.resSP = 0;
        }

        // Only the name and DB ID are known at this point. The roads, buildings and citizens the
        // rest of the class reads are supplied separately, by Replay in the replay case.
        m_DefenseSideRoleData = new C_RoleDataEx();
        m_DefenseSideRoleData.accountData.accountName = newData.accountName;
        m_DefenseSideRoleData.roleDBID = newData.defRoleDBID;

        // Fresh table each battle, filled by AddBuildingCombatData_StoC,
        // InitBuildingCombatData_PVE or Replay. It must exist before any of those run.
        m_BuildingCombatData = new Dictionary<int, S_BuildingCombatData>();

        m_OffenseSideRoleData = Project2App.instance.roleSystem.GetRoleData();

        // Mercenaries are turned into temporary citizens only for a real fight. A preview leaves
        // this to SwitchToPrepare so the conversion happens once; a second conversion would add
        // the same GUIDs to the dictionaries again.
        if (!m_CombatData.isPreview && !isReplay)
        {
            if (m_OffenseSideRoleData.mercenaryIn.Count > 0)
                MercenaryToCitizen();
        }

        // 取得關卡資料
        switch (m_CombatData.combatMode)
        {
            // Event template chosen by the player's current eventPos, used as an index into
            // eventData.tmpID.
            case ENUM_CombatSysType.ENUM_CombatSys_Event:
                {
                    m_EventTemplete = GameDataDB.EventDB.GetData(Project2App.instance.roleSystem.GetRoleData().eventData.tmpID[Project2App.instance.roleSystem.GetRoleData().tempRoleData.eventPos]);
                    break;
                }
            case ENUM_CombatSysType.ENUM_CombatSys_Pve:
                {
                    // PvE loads the level template by pveGuid and the player's level record keyed
                    // by that template's GUID. PvP has no case here and needs neither.
                    m_PVETemplete = GameDataDB.PveDB.GetData(m_CombatData.pveGuid);
                    m_PveLevelData = Project2App.instance.roleSystem.GetRoleData().pveLevelData[m_PVETemplete.GUID];
                    break;
                }
        }

        // Replay sets this back to true after this method returns.
        m_IsReplayMode = false;

        // Starts the bonus totals at zero before AddBuildingCombatData_StoC,
        // InitBuildingCombatData_PVE or Replay count bonuses into them.
        m_TotalAttackBonus = new AttackBonusCount();
        m_TotalAttackBonus.type1 = 0;
        m_TotalAttackBonus.type2 = 0;
        m_TotalAttackBonus.type3 = 0;

        // New recording list for this battle. Replay replaces it with the saved list, and
        // SaveReplayData hands this same list to m_ReplayData.
        m_ReplayKeyData = new List<ReplayKeyData>();
        m_OffenseTroopsGameObject = new Dictionary<int, GameObject>();

    }
    /// <summary>
    /// Copies every hired mercenary into the attacker's citizen tables under GUID key + 1000, for
    /// example key 3 becomes 1003. AddTroopsToWaitLine, SendTroops and PreCreateOffenseSideCitizen
    /// can then treat mercenaries as ordinary citizens. The Add calls throw on a GUID already
    /// present, so this may run only once per battle, with ExitCombat cleaning up.
    /// </summary>
    private void MercenaryToCitizen()
    {
        foreach (KeyValuePair<int, S_MercenaryIn> record in m_OffenseSideRoleData.mercenaryIn)
        {
            S_CitizenData citizenData = new S_CitizenData();
            citizenData.guid = record.Key + 1000;
            citizenData.tmpID = record.Value.tmpID;
            citizenData.normalLV = record.Value.normalLV;
            citizenData.maxHP = record.Value.maxHP;
            citizenData.attack = record.Value.attack;
            citizenData.defense = record.Value.defense;
            m_OffenseSideRoleData.citizenData.Add(citizenData.guid, citizenData);

            // Empty attribute holders. Each citizen needs a tempCitizenData entry under the same
            // GUID as its citizenData entry.
            S_TempCitizenData temp = new S_TempCitizenData();
            temp.citizenAttr = new S_CharAttr();
            temp.citizenAttr.table = new S_CharAttr_Table();
            temp.citizenAttr.final = new S_CharAttr_Final();
            m_OffenseSideRoleData.tempCitizenData.Add(citizenData.guid, temp);
        }

    }

    /// <summary>
    /// Second stage of setup, called first from OnMapCreated. It sets loot caps, the time limit and
    /// counters, and resets the per-battle lists, flags and counts that the rest of the battle
    /// updates.
    /// </summary>
    private void InitCombatDataAfterMapCreated()
    {
        if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve)
        {
            // Remaining PvE loot is the level maximum minus what the player has already taken,
            // floored at 0. Example: a maximum of 500 with 350 already taken leaves 150; 600 taken
            // leaves 0.
            m_CombatData.resSP = Project2App.instance.roleSystem.GetRoleData().CalPveLootMax_SP(m_PVETemplete, m_PVETemplete.GetGUID()) - m_PveLevelData.gotSP;
            if (m_CombatData.resSP < 0)
                m_CombatData.resSP = 0;
            m_CombatData.resGold = Project2App.instance.roleSystem.GetRoleData().CalPveLootMax_Gold(m_PVETemplete, m_PVETemplete.GetGUID()) - m_PveLevelData.gotGold;
            if (m_CombatData.resGold < 0)
                m_CombatData.resGold = 0;
            // Must follow the two caps above, because InitBuildingCombatData_PVE splits
            // m_CombatData.resGold and resSP across the buildings.
            if (!m_CombatData.isPreview)
            {
                InitBuildingCombatData_PVE();
            }
        }

        switch (m_CombatData.combatMode)
        {
            case ENUM_CombatSysType.ENUM_CombatSys_Event:
                m_CombatMaxTime = m_EventTemplete.TimeLimit;
                break;
            case ENUM_CombatSysType.ENUM_CombatSys_Pve:
                m_CombatMaxTime = m_PVETemplete.TimeLimit;
                break;
            case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
                // Integer division happens before the multiply. A castle level of 7 gives 150 + 3
                // * 10 = 180 seconds. Level 30 and above reach the 300 cap.
                m_CombatMaxTime = 150 + m_DefenseSideRoleData.GetCastleLv() / 2 * 10;
                if (m_CombatMaxTime > 300) m_CombatMaxTime = 300;           //最高5分鐘
                break;
        }
        // Starting energy. AddTroopsToWaitLine spends it and AddOneEnergyPoint refills it.
        m_EnergyPoint = Project2App.instance.roleSystem.GetRoleData().GetCombatInitialEnergy();

        m_OffenseTroops = new List<OffenseTroops>();
        m_WaitLineTroops = new List<OffenseTroops>();
        m_SentTroopsGUIDs = new List<int>();
        m_SentTroops = new List<SentTroops>();
        m_DefenseTroops = new List<DefenseTroops>(); //注意，initdeftroop會在ONMapCreated時做，必須在這裡面宣告defTroop
        
        // A preview has no building list. SwitchToPrepare builds it when the player commits to the
        // fight.
        if (!m_CombatData.isPreview)
        {
            CreateBuildingList();
        }

        // Each counter starts at its total and OnBuildingBeDestroy counts it down. This has to
        // come after CreateBuildingList, which adds to bizTotal and defTotal.
        m_CombatData.buildingCounter = m_BuildingCombatData.Count;
        m_CombatData.bizCounter = m_CombatData.bizTotal;
        m_CombatData.defCounter = m_CombatData.defTotal;

        m_SentTroopsCount = 0;
        m_SentMercenaryCount = 0;
        m_UsedGodPowerCount = 0;

        m_GotedAttackBonus = new AttackBonusCount();
        m_GotedAttackBonus.type1 = 0;
        m_GotedAttackBonus.type2 = 0;
        m_GotedAttackBonus.type3 = 0;

        // The castle flag decides which formula CalculateDP_Normal uses.
        m_CastleBeDestroy = false;

        // Shared by defense troops and offense troops. Each new troop AI gets the next value.
        m_TroopsOffsetCounter = 0;

        m_IsGodPowerCasting = false;
        // -1 marks that no god power is being cast; EndCastGodPower restores it.
        m_GodPowerCasting = -1;
        m_UsedGodPower = new List<UsedGodPower>();

        m_IsTargetingTacticalCasting = false;
        m_TargetingTacticalUseCount = 0;
        m_IsAdvanceTacticalCasting = false;
        m_AdvanceTacticalUseCount = 0;

        // Empty portal. Only InitPortal gives it an object and SetPortal a drop point.
        m_Portal = new Portal();
    }


    /// <summary>
    /// Collects the map buildings for every loot entry and counts the business and defensive ones
    /// into bizTotal and defTotal. A GUID with no map building is skipped, so it is missing from
    /// both totals but still counted in m_BuildingCombatData.Count.
    /// </summary>
    private void CreateBuildingList()
    {
        m_Buildings = new List<Building>();
        foreach (KeyValuePair<int, S_BuildingCombatData> record in m_BuildingCombatData)
        {
            var building = Project2App.instance.mapManager.FindBuilding(record.Key);
            if (building == null)
                continue;

            m_Buildings.Add(building);
            if (C_RoleDataEx.IsBizBuildingUnit(building.m_BuildingTemplete.Type))
                m_CombatData.bizTotal++;
            if (C_RoleDataEx.IsDefBuildingUnit(building.m_BuildingTemplete.Type))
                m_CombatData.defTotal++;
        }
    }

    /// <summary>
    /// Stores the server's loot and bonus values for one building. An existing entry only has its
    /// values replaced and the bonus totals stay as they are. A new entry starts at the template's
    /// MaxHP, and its bonus type 1, 2 or 3 is added to m_TotalAttackBonus.
    /// </summary>
    public void AddBuildingCombatData_StoC(int buildingGUID, int resGold, int resSP, int atkBonus)
    {
        ZalleNo.Log(MsgLv.ENUM_Combat, "buildingGUID: " + buildingGUID.ToString() + "resGold: " + resGold.ToString() + "resSP: " + resSP.ToString() + "atkBonus: " + atkBonus.ToString());

        //若不存在，代表此關卡建築與玩家版本的不一致，
        if (m_BuildingCombatData.ContainsKey(buildingGUID))
        {
            if (m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
            {
                m_BuildingCombatData[buildingGUID].resGold = resGold;
                m_BuildingCombatData[buildingGUID].resSP = resSP;
                m_BuildingCombatData[buildingGUID].atkBonus = atkBonus;
            }
            else
            {
                m_BuildingCombatData[buildingGUID].resGold = 0;
                m_BuildingCombatData[buildingGUID].resSP = 0;
                m_BuildingCombatData[buildingGUID].atkBonus = 0;
            }

        }
        else
        {
            // The template is found through the defender's own building record. A building without
            // a template is logged and not added.
            S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(m_DefenseSideRoleData.buildingData[buildingGUID].tmpID);
            if (templete == null)
            {
                Debug.Log("templete == null");
                return;
            }
            S_BuildingCombatData newData = new S_BuildingCombatData();
            newData.guid = buildingGUID;
            newData.hp = templete.Attr.MaxHP;
            if (m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
            {
                newData.resGold = resGold;
                newData.resSP = resSP;
                newData.atkBonus = atkBonus;
            }
            else
            {
                newData.resGold = 0;
                newData.resSP = 0;
                newData.atkBonus = 0;
            }
            m_BuildingCombatData.Add(buildingGUID, newData);

            if (atkBonus == 1)
                m_TotalAttackBonus.type1++;
            else if (atkBonus == 2)
                m_TotalAttackBonus.type2++;
            else if (atkBonus == 3)
                m_TotalAttackBonus.type3++;
        }
    }
    
    /// <summary>
    /// Called once the combat map has been built; creating building AI needs buildings that
    /// FindBuilding can find. The order is fixed: InitCombatDataAfterMapCreated creates
    /// m_DefenseTroops and the counters, InitCombatTile needs the defender's roads, and
    /// InitDefenseTroops needs both.
    /// </summary>
    public void OnMapCreated()
    {
        // Effect prefab that SendTroops spawns at each troop's feet.
        m_SendTroopsEffectPrefab = Singleton<PrefabManager>.instance.Load("Prefabs/Effect/FrontAdvancing_character");

        InitCombatDataAfterMapCreated();
        InitCombatTile();
        InitDefenseTroops();

        // Only towers and armed castles in normal state get AIDefenseTower. BeginCombat and
        // StopAllAI apply the same filter and call GetComponent<AIDefenseTower>, so all three
        // filters must stay the same.
        foreach (var buildingData in m_DefenseSideRoleData.buildingData)
        {
            S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(buildingData.Value.tmpID);

            if (templete.Type == ENUM_UnitType.ENUM_UnitType_Tower || (templete.Type == ENUM_UnitType.ENUM_UnitType_Castle && templete.Attr.Attack > 0))
            {
                if (buildingData.Value.state == ENUM_BuildingState.ENUM_BuildingState_Normal)
                {
                    var building = Project2App.instance.mapManager.FindBuilding(buildingData.Value.guid);
                    building.gameObject.AddComponent<AIDefenseTower>();
                    building.gameObject.GetComponent<AIDefenseTower>().Init(buildingData.Value.guid);
                }
            }
        }

        // Only traps placed on a road (roadGUID != -1) get an AI, chosen by trap type. Traps of
        // any other type get none. BeginCombat and StopAllAI repeat this filter and look up the
        // same components.
        foreach (var trapData in m_DefenseSideRoleData.trapData)
        {
            if (trapData.Value.roadGUID != -1)
            {
                var trap = Project2App.instance.mapManager.FindTrap(trapData.Value.guid);
                var type = GameDataDB.TrapDB.GetData(trapData.Value.tmpID).TrapType;

                switch (type)
                {
                    case ENUM_TrapType.ENUM_TrapType_Normal:
                        {
                            trap.gameObject.AddComponent<AIPunctureTrap>();
                            var AI = trap.gameObject.GetComponent<AIPunctureTrap>();
                            AI.Init(trapData.Value.guid);
                            trap.AI = AI;

                            break;
                        }
                    case ENUM_TrapType.ENUM_TrapType_Polymorph:
                        {
                            trap.gameObject.AddComponent<AIPolymorphTrap>();
                            var AI = trap.gameObject.GetComponent<AIPolymorphTrap>();
                            AI.Init(trapData.Value.guid);
                            trap.AI = AI;

                            break;
                        }
                    case ENUM_TrapType.ENUM_TrapType_Banana:
                        {
                            trap.gameObject.AddComponent<AIBananaTrap>();
                            var AI = trap.gameObject.GetComponent<AIBananaTrap>();
                            AI.Init(trapData.Value.guid);
                            trap.AI = AI;
                            break;
                        }
                }
            }
        }

        // A live fight enters BattleConfirm with a start time, and UpdateBattleConfirmTimer starts
        // combat by itself 60 seconds later. A preview enters BattlePreview and hides the confirm
        // timer. A replay keeps the state Replay set, such as OpenningBattle.
        if (m_IsReplayMode == false)
        {
            if (m_CombatData.isPreview == false)
            {
                m_CombatData.state = ENUM_CombatState.ENUM_CombatState_BattleConfirm;
                m_CombatData.battleConfirmStartTime = Time.time;
                GUIHUDFight.instance.BeginBattleConfirm();
                Project2App.instance.PlayBGMusicByGUID(10022); //戰鬥曲  
            }
            else
            {
                m_CombatData.state = ENUM_CombatState.ENUM_CombatState_BattlePreview;
                GUIHUDFight.instance.m_BattleConfirmTimerPanel.gameObject.SetActive(false);
                Project2App.instance.PlayBGMusicByGUID(10021); //預覽曲   
                if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve)
                    Singleton<GUIUserGuide>.instance.PlayByTypeAndCondition(ENUM_UserGuideType.FirstPreviewStage, m_PVETemplete.GetGUID());
            }
        }
        else
        {
            Project2App.instance.PlayBGMusicByGUID(10022); //戰鬥曲            
        }
        // The first-entry guide plays only for a real PvE fight, not for a preview or a replay.
        if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve && m_CombatData.isPreview == false && m_IsReplayMode == false)
            Singleton<GUIUserGuide>.instance.PlayByTypeAndCondition(ENUM_UserGuideType.FirstTimeEnterStage, m_PVETemplete.GetGUID());

        // Starts the opponent loot display at zero and moves it to the full remaining gold and SP.
        if (m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
        {
            GUIHUDFight.instance.UpdateOpponentGoldNumber(0, m_CombatData.resGold);
            GUIHUDFight.instance.UpdateOpponentSPNumber(0, m_CombatData.resSP);
        }

        // Road protection and the portal depend on the loot table and the building list. In a
        // preview these are created later by SwitchToPrepare.
        if (!m_CombatData.isPreview)
        {
            InitRoadCombatData();
            InitPortal();
        }

        // The replayer component lives on the map manager object and plays back the recorded keys.
        if (m_IsReplayMode)
        {
            Project2App.instance.mapManager.gameObject.AddComponent<CombatReplayer>();
            m_CombatReplayer = Project2App.instance.mapManager.gameObject.GetComponent<CombatReplayer>();
            m_CombatReplayer.enabled = true;
            m_CombatReplayer.Init();
        }

        ZalleNo.Log(MsgLv.ENUM_Combat, "可獲得的額外獎勵-type1: " + m_TotalAttackBonus.type1);
        ZalleNo.Log(MsgLv.ENUM_Combat, "可獲得的額外獎勵-type2: " + m_TotalAttackBonus.type2);
        ZalleNo.Log(MsgLv.ENUM_Combat, "可獲得的額外獎勵-type3: " + m_TotalAttackBonus.type3);

        // Creates the hidden attacker objects that SendTroops later shows. It reads prefabs that
        // PreLoadAllCitizen must have stored already.
        if (!m_CombatData.isPreview)
        {
            PreCreateOffenseSideCitizen();
        }

    }


    //初始化傳送門
    public void InitPortal()
    {
        // The portal appears only if the defender has a teleport building. It is placed two tiles
        // below it in y. Without a teleport, m_Portal keeps the default put point.
        var building = m_DefenseSideRoleData.GetBuildingData_Teleport();
        if (building != null)
        {
            m_Portal.gameObject = GameObject.Instantiate(Resources.Load("Prefabs/Tactical/Portal")) as GameObject;
            // The prefab must have children named FrontAdvancing and FrontAdvancing_out. The
            // in-effect shows until PortalOut swaps them.
            m_Portal_In = m_Portal.gameObject.transform.Find("FrontAdvancing").transform.gameObject;
            m_Portal_In.SetActive(true);
            m_Portal_Out = m_Portal.gameObject.transform.Find("FrontAdvancing_out").transform.gameObject;
            m_Portal_Out.SetActive(false);

            SetPortal(building.x, (building.y - 2));
        }
    }


    //初始化作戰地格
    public void InitCombatTile()
    {
        // The scene must contain an object named CombatTile, which AddCombatTile uses as the
        // parent of each tile. The tile dictionary must exist before InitializeAStar adds tiles to
        // it.
        m_CombatTileParent = GameObject.Find("CombatTile");
        m_CombatTile = new Dictionary<int, GameObject>();
        InitializeAStar();
        InitializeBFS();
    }

    //初始化資源保護次數
    public void InitRoadCombatData()
    {
        //初始化所有道路的資源保護次數
        m_RoadCombatData = new Dictionary<int, S_RoadCombatData>();
        foreach (KeyValuePair<int, S_RoadData> road in m_DefenseSideRoleData.roadData)
        {
            S_RoadCombatData newData = new S_RoadCombatData();
            newData.protectCount = 0;
            newData.isTraveled = false;

            m_RoadCombatData.Add(road.Value.guid, newData);
        }

        //設置道路防守次數
        foreach (KeyValuePair<int, S_BuildingCombatData> building in m_BuildingCombatData)
        {
            // Walks the loot table rather than all buildings, so teleports, decorations and
            // buildings without loot entries protect no road.
            S_BuildingData buildingData = m_DefenseSideRoleData.buildingData[building.Key];
            if (buildingData == null)
                continue;
            S_Unit_Tmp template = GameDataDB.UnitDB.GetData(buildingData.tmpID);
            if (template == null)
                continue;

            SetRoadProtect(buildingData.x, buildingData.y, template.SpaceX, template.SpaceY, 1);
        }
    }

    /// <summary>
    /// The building's footprint runs from (x-(sizeX-1), y-(sizeY-1)) to its anchor (x, y). The four
    /// calls cover the strip just outside each side, without the corners. Example: a 2 by 2
    /// building at (10,10) covers tiles 9–10; its strips are x 9–10 at y 8 and y 11, and y 9–10 at
    /// x 11 and x 8. A value of +1 or -1 adds or removes this building's protection.
    /// </summary>
    public void SetRoadProtect(int buildingX, int buildingY, int buildingSizeX, int buildingSizeY, int value)
    {
        //左下
        int startX = buildingX - (buildingSizeX - 1);
        int endX = buildingX;
        int startY = buildingY - (buildingSizeY);
        int endY = buildingY - (buildingSizeY);

        SetRoadProtect_Sub(startX, endX, startY, endY, value);

        //右下
        startX = buildingX - (buildingSizeX - 1);
        endX = buildingX;
        startY = buildingY + 1;
        endY = buildingY + 1;

        SetRoadProtect_Sub(startX, endX, startY, endY, value);

        //右上
        startX = buildingX + 1;
        endX = buildingX + 1;
        startY = buildingY - (buildingSizeY - 1);
        endY = buildingY;

        SetRoadProtect_Sub(startX, endX, startY, endY, value);

        //左上
        startX = buildingX - buildingSizeX;
        endX = buildingX - buildingSizeX;
        startY = buildingY - (buildingSizeY - 1);
        endY = buildingY;

        SetRoadProtect_Sub(startX, endX, startY, endY, value);
    }

    /// <summary>
    /// Adds value to the protectCount of each distinct road found in the given rectangle. Bounds
    /// are clamped to 0..63. The ID list stops one road that covers several tiles of the strip from
    /// being counted more than once in the same call.
    /// </summary>
    public void SetRoadProtect_Sub(int startX, int endX, int startY, int endY, int value)
    {
        List<int> IDList = new List<int>();
        IDList.Clear();

        if (startX < 0)
            startX = 0;
        if (startY < 0)
            startY = 0;
        if (endX >= 64)
            endX = 63;
        if (endY >= 64)
            endY = 63;

        // The uint counters are compared with int bounds, so both sides are widened to long. A
        // strip whose end falls below its start runs no iterations.
        for (uint i = (uint)startX; i <= endX; i++)
        {
            for (uint j = (uint)startY; j <= endY; j++)
            {
                Tile road = Project2App.instance.mapManager.GetTile(i, j);
                if (road.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
                {
                    int roadGUID = road.GetUnitGUID();

                    if (m_DefenseSideRoleData.roadData.ContainsKey(roadGUID) && IDList.Contains(roadGUID) == false)
                    {
                        //決不允許把此ID重複放進ReMoveIDList
                        IDList.Add(roadGUID);
                        // Requires InitRoadCombatData to have filled m_RoadCombatData from the
                        // same roadData, otherwise the indexer finds no entry.
                        m_RoadCombatData[roadGUID].protectCount += value;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Empties the loot table before the server's rows arrive through AddBuildingCombatData_StoC.
    /// </summary>
    public void InitBuildingCombatData_StoC()
    {
        m_BuildingCombatData.Clear();
    }

    //每間建築物資源量不一樣，用分數去計算
    public void InitBuildingCombatData_PVE()
    {
        m_BuildingCombatData.Clear();
        //移除無法被破壞的建築物
        foreach (KeyValuePair<int, S_BuildingData> record in m_DefenseSideRoleData.buildingData)
        {
            // Buildings not connected to a road get no entry and never count toward destruction.
            if (record.Value.roadConnect == true)
            {
                S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(record.Value.tmpID);
                if (templete == null)
                {
                    Debug.Log("templete == null");
                    return;
                }

                if (templete.Type == ENUM_UnitType.ENUM_UnitType_Teleport || templete.Type == ENUM_UnitType.ENUM_UnitType_Deco)
                    continue;

                S_BuildingCombatData newData = new S_BuildingCombatData();
                newData.hp = templete.Attr.MaxHP;
                newData.resGold = 0;
                newData.resSP = 0;
                m_BuildingCombatData.Add(record.Value.guid, newData);
            }
        }
        //先核算金錢與SP
        int buildingResGoldTotal = 0;
        int buildingResSPTotal = 0;


        foreach (KeyValuePair<int, S_BuildingCombatData> record in m_BuildingCombatData)
        {
            S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(m_DefenseSideRoleData.buildingData[record.Key].tmpID);
            if (templete == null)
            {
                Debug.Log("templete == null");
                return;
            }

            // 副本建築量固定
            if (templete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
                buildingResGoldTotal += templete.ProductPrice * templete.ProductMax;
            else if (templete.Type == ENUM_UnitType.ENUM_UnitType_SP)
                buildingResSPTotal += templete.ProductPrice * templete.ProductMax;
        }

        int resGold = Project2App.instance.roleSystem.GetRoleData().CalPveLootMax_Gold(m_PVETemplete, m_PVETemplete.GetGUID());
        int resSP = Project2App.instance.roleSystem.GetRoleData().CalPveLootMax_SP(m_PVETemplete, m_PVETemplete.GetGUID());


        //第二種獎勵值
        int resGold_biz = Project2App.instance.roleSystem.GetRoleData().CalPveLootMax_Gold_Biz(m_PVETemplete, m_PVETemplete.GetGUID());
        int resSP_biz = Project2App.instance.roleSystem.GetRoleData().CalPveLootMax_SP_Biz(m_PVETemplete, m_PVETemplete.GetGUID());

        // The business part of the remaining loot. Example: maximum gold 1000, business maximum
        // 600 and remaining resGold 500 give 600 / 1000 * 500 = 300.
        int buildingResGoldTotalBiz = (int)((float)resGold_biz / (float)resGold * (float)m_CombatData.resGold);
        int buildingResSPTotalBiz = (int)((float)resSP_biz / (float)resSP * (float)m_CombatData.resSP);

        // Starts at the whole remaining amount; each business building's share is subtracted, and
        // what remains goes to the castle at the end.
        int resGoldTemp = m_CombatData.resGold;
        int resSPTemp = m_CombatData.resSP;
        int[] atkBonusCount = new int[4];
        foreach (KeyValuePair<int, S_BuildingCombatData> record in m_BuildingCombatData)
        {
            S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(m_DefenseSideRoleData.buildingData[record.Key].tmpID);
            if (templete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
            {
                // Share in proportion to capacity, truncated to int. Example: capacity 200 out of
                // 400 with a business pool of 300 gives 150. Any amount lost to truncation stays
                // in resGoldTemp and ends up with the castle.
                record.Value.resGold = (int)((float)(templete.ProductPrice * templete.ProductMax) / (float)buildingResGoldTotal * (float)buildingResGoldTotalBiz);
                resGoldTemp -= record.Value.resGold;
            }
            else if (templete.Type == ENUM_UnitType.ENUM_UnitType_SP)
            {
                record.Value.resSP = (int)((float)(templete.ProductPrice * templete.ProductMax) / (float)buildingResSPTotal * (float)buildingResSPTotalBiz);
                resSPTemp -= record.Value.resSP;
            }
            //過程中，將所有的實借獎勵分數減去原本建築物獎勵分數，等過完再把剩得的獎勵分數用到其他建築生產額


            else if (C_RoleDataEx.IsFunctionBuildingUnit(templete.Type) || C_RoleDataEx.IsDefBuildingUnit(templete.Type))
            {
                // Bonuses are rolled only while the level's saved score is 0.
                if (m_PveLevelData.score == 0) //曾經為零星，才能掉落特別獎勵
                {
                    record.Value.atkBonus = 0;
                    var random = UnityEngine.Random.Range(0, 100); //亂數(100以內)
                    var length = m_AtkBonusRateList.Count;
                    int i;
                    for (i = 0; i < length; i++)
                    {
                        if (random < m_AtkBonusRateList[i])
                            break;
                    }
                    // A type whose count has reached its template limit (MaxExtraBonusA, B or C)
                    // becomes 0, no bonus. Index 0 of atkBonusCount counts the buildings that got
                    // none.
                    switch (i)
                    {
                        case 1:
                            if (atkBonusCount[1] >= m_PVETemplete.MaxExtraBonusA)
                                i = 0;
                            break;
                        case 2:
                            if (atkBonusCount[2] >= m_PVETemplete.MaxExtraBonusB)
                                i = 0;
                            break;
                        case 3:
                            if (atkBonusCount[3] >= m_PVETemplete.MaxExtraBonusC)
                                i = 0;
                            break;
                    }
                    record.Value.atkBonus = i;
                    atkBonusCount[record.Value.atkBonus]++;
                    if (record.Value.atkBonus == 1)
                        m_TotalAttackBonus.type1++;
                    else if (record.Value.atkBonus == 2)
                        m_TotalAttackBonus.type2++;
                    else if (record.Value.atkBonus == 3)
                        m_TotalAttackBonus.type3++;
                }
            }
        }

        //剩餘量加到主堡
        m_BuildingCombatData[0].resGold = resGoldTemp;
        m_BuildingCombatData[0].resSP = resSPTemp;

    }
    /// <summary>
    /// Creates an AI-driven defender for each filled slot, up to 3, of every bunker in normal
    /// state. A slot counts as filled only when both its citizen GUID and its position index differ
    /// from -1. A missing citizen, template or prefab returns from the whole method, so the bunkers
    /// after it get no troops.
    /// </summary>
    public void InitDefenseTroops()
    {
        foreach (var record in m_DefenseSideRoleData.buildingData)
        {
            S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(record.Value.tmpID);

            if (templete.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
            {
                if (record.Value.state == ENUM_BuildingState.ENUM_BuildingState_Normal)
                {
                    for (byte i = 0; i < 3; i++)
                    {
                        if (record.Value.bunker.citizenGUID[i] != -1 && record.Value.bunker.defPosIndex[i] != -1)
                        {
                            S_CitizenData citizenData = m_DefenseSideRoleData.citizenData[record.Value.bunker.citizenGUID[i]];
                            if (citizenData == null)
                                return;
                            S_Citizen_Tmp citizenTempData = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
                            if (citizenTempData == null)
                                return;
                            //角色資源載入
                            GameObject troopPrefab = null;
                            // The prefab must already be stored under "A_" + ResID by
                            // PreCreateCitizenAfterPreload. The dictionary indexer throws for a
                            // missing key, so the null check only catches a stored null.
                            troopPrefab = m_PreLoadedCitizenPrefab["A_" + citizenTempData.ResID];
                            if (troopPrefab == null)
                                return;

                            DefenseTroops newDefenseTroop = new DefenseTroops();

                            newDefenseTroop.guid = citizenData.guid;
                            // defPosIndex is a map tile index, turned into tile x and y and then
                            // into the centre combat cell. Example: tile (5,7) becomes cell
                            // (11,15).
                            newDefenseTroop.deployPointX = GetCombatTileX((int)Project2App.instance.mapManager.TileX((uint)record.Value.bunker.defPosIndex[i]));
                            newDefenseTroop.deployPointY = GetCombatTileY((int)Project2App.instance.mapManager.TileY((uint)record.Value.bunker.defPosIndex[i]));
                            newDefenseTroop.buffTmpID = -1;
                            newDefenseTroop.buffEndTime = 0;

                            newDefenseTroop.gameObject = GameObject.Instantiate(troopPrefab);
                            newDefenseTroop.gameObject.name = "DefenseTroops" + newDefenseTroop.guid.ToString();
                            newDefenseTroop.gameObject.AddComponent<AIDefenseTroops>();
                            var ai = newDefenseTroop.gameObject.GetComponent<AIDefenseTroops>();
                            newDefenseTroop.ai = ai;
                            // Each troop gets the next shared offset value, the same counter
                            // SendTroops uses for attackers.
                            ai.Init(newDefenseTroop.guid, newDefenseTroop, m_TroopsOffsetCounter);
                            m_TroopsOffsetCounter++;
                            // A troop that cannot be placed at its cell is destroyed and left out
                            // of m_DefenseTroops.
                            if (ai.InitPosition(newDefenseTroop.deployPointX, newDefenseTroop.deployPointY) == false)
                            {
                                Object.Destroy(newDefenseTroop.gameObject);
                                continue;
                            }

                            m_DefenseTroops.Add(newDefenseTroop);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Switches the prepared battle to live. It tells the server (live PvP and events only), starts
    /// defense troops, towers and traps, stamps the start time, and records the first replay key.
    /// UpdateBattleConfirmTimer also calls it when the confirm time runs out.
    /// </summary>
    public void BeginCombat()
    {
        switch (m_CombatData.combatMode)
        {
            case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
                {
                    if (m_IsReplayMode == false)
                        JsonSlot_Combat.StartCombat(ENUM_CombatSysType.ENUM_CombatSys_Pvp);
                    break;
                }
            case ENUM_CombatSysType.ENUM_CombatSys_Event:
                {
                    if (m_IsReplayMode == false)
                        JsonSlot_Combat.StartCombat(ENUM_CombatSysType.ENUM_CombatSys_Event);
                    break;
                }
        }


        // Defense troops from InitDefenseTroops drop their level labels and start fighting.
        for (int i = 0; i < m_DefenseTroops.Count; i++)
        {
            var ai = m_DefenseTroops[i].gameObject.GetComponent<AIDefenseTroops>();
            ai.CloseLevelInfoUI();
            ai.BeginCombat();
        }
        foreach (var buildingData in m_DefenseSideRoleData.buildingData)
        {
            S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(buildingData.Value.tmpID);

            Building building = null;
            // Same filter as OnMapCreated, so every tower reached here already has an
            // AIDefenseTower.
            if (templete.Type == ENUM_UnitType.ENUM_UnitType_Tower || (templete.Type == ENUM_UnitType.ENUM_UnitType_Castle && templete.Attr.Attack > 0))
            {
                if (buildingData.Value.state == ENUM_BuildingState.ENUM_BuildingState_Normal)
                {
                    building = Project2App.instance.mapManager.FindBuilding(buildingData.Value.guid);
                    // Each tower is activated with the flag returned by the preview panel for its
                    // transform.
                    bool bActive = Singleton<CombatPreviewPanel>.instance.IsTheBuildShowPanel(building.transform);
                    building.gameObject.GetComponent<AIDefenseTower>().Active(bActive);
                }
            }
        }

        foreach (KeyValuePair<int, S_TrapData> record in m_DefenseSideRoleData.trapData)
        {
            if (record.Value.roadGUID != -1)
            {
                var trap = Project2App.instance.mapManager.FindTrap(record.Value.guid);
                var type = GameDataDB.TrapDB.GetData(record.Value.tmpID).TrapType;

                switch (type)
                {
                    case ENUM_TrapType.ENUM_TrapType_Normal:
                        {
                            var AI = trap.gameObject.GetComponent<AIPunctureTrap>();
                            AI.Active();

                            break;
                        }
                    case ENUM_TrapType.ENUM_TrapType_Polymorph:
                        {
                            var AI = trap.gameObject.GetComponent<AIPolymorphTrap>();
                            AI.Active();

                            break;
                        }
                    case ENUM_TrapType.ENUM_TrapType_Banana:
                        {
                            var AI = trap.gameObject.GetComponent<AIBananaTrap>();
                            AI.Active();
                            break;
                        }
                }
            }
        }

        GUIHUDFight.instance.BeginCombat();
        // UpdateCombatTimer and every replay key time are measured from this moment.
        m_CombatData.combatStartTime = Time.time;

        if (!m_IsReplayMode)
        {
            // The begin key is stored at time 0 so playback can start the fight at the same point.
            ReplayKeyData replayKeyData = new ReplayKeyData();
            replayKeyData.time = 0;
            replayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_BeginCombat;
            m_ReplayKeyData.Add(replayKeyData);
        }

        // An opening battle keeps its own state through the whole fight. OnBuildingBeDestroy and
        // EndCombat check for it.
        if (m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle)
        {
            if (m_IsReplayMode)
            {
                m_CombatData.state = ENUM_CombatState.ENUM_CombatState_Replaying;
            }
            else
            {
                m_CombatData.state = ENUM_CombatState.ENUM_CombatState_Battling;
            }
        }
    }

    /// <summary>
    /// Stops all AI first, then takes one of three paths. An untouched battle is abandoned without
    /// a result. A replay either finishes the opening battle or closes the replay. A live battle
    /// ends through the HUD and the server, and its replay is saved. Every path except the abandon
    /// path clears the pre-created troop objects at the end, and SendTroops then does nothing.
    /// </summary>
    public void EndCombat()
    {
        StopAllAI();

        // Nothing sent, no god power used and 0% damage count as leaving the fight. The server is
        // told to quit (PvP or event), the HUD goes back to the main screen or the PvP/PvE menu,
        // and no replay or end state is written.
        if (m_SentTroopsCount == 0 && m_SentMercenaryCount == 0 && m_UsedGodPowerCount == 0 && m_CombatData.gotedPercent == 0 && m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle)
        {
            if (m_IsGodPowerCasting)
                GUIHUDFight.instance.CancelGodPowerCast((ENUM_GodPowerID)m_GodPowerCasting, 0);
            GUIHUDFight.instance.CancelInvoke();

            switch (m_CombatData.combatMode)
            {
                case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
                case ENUM_CombatSysType.ENUM_CombatSys_Event:
                    {
                        JsonSlot_Combat.QuitCombat(m_CombatData.combatMode);
                        break;
                    }
            }

            // 報仇流程 Or 模擬戰
            if (m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Revenge ||
               m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice
              )
            {
                GUIHUDFight.instance.BackToMainState();
            }
            else
            {
                GUIHUDFight.instance.OpenPVPPVEMenu();
            }

            ExitCombat();

            // Clear GameObject dictionary
            m_OffenseTroopsGameObject.Clear();
            m_OffenseTroopsGameObject = null;

            return;
        }

        if (m_IsReplayMode)
        {
            // The opening battle ends by resetting time scale, clearing battle state, sending the
            // completion event only the first time, marking it played and logging out with true.
            if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
            {
                Time.timeScale = 1.0f;
                ExitCombat();
                if (Project2App.GetGameSystemData().IsOpenningBattlePlayed == false)
                {
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    dict.Add("None", 0);
                    Project2App.instance.m_TalkingDataManager.OnEvent("OpenBattleCompleted", dict);
                    // The Facebook event is sent only when GameVersion is not 0.
                    if (Project2App.instance.GameVersion != 0)
                        FB.LogAppEvent("OpenBattleCompleted");
                }
                Project2App.GetGameSystemData().IsOpenningBattlePlayed = true;
                Project2App.instance.GameLogOut(true);
            }
            else
            {
                GUIHUDFight.instance.BeforeEndReplay();
                // In replay mode this only merges the sent GUIDs into m_SentTroops, because
                // NotifyServerSendTroops skips the server call for replays.
                NotifyServerSendTroops();
                if (m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle)
                {
                    m_CombatData.state = ENUM_CombatState.ENUM_CombatState_End;
                }
            }
        }
        else
        {
            if (m_IsGodPowerCasting)
                GUIHUDFight.instance.CancelGodPowerCast((ENUM_GodPowerID)m_GodPowerCasting, 0);

            switch (m_CombatData.combatMode)
            {
                case ENUM_CombatSysType.ENUM_CombatSys_Pve:
                    // Leaving while still on the confirm screen closes the fight UI directly.
                    // Otherwise sent troops are reported and the state moves to End.
                    if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_BattleConfirm)
                    {
                        GUIHUDFight.instance.CloseInCombatUI();
                        GUIHUDFight.instance.EndCombat();
                    }
                    else
                    {
                        GUIHUDFight.instance.BeforeEndCombat();
                        NotifyServerSendTroops();
                        m_CombatData.state = ENUM_CombatState.ENUM_CombatState_End;
                    }
                    break;
                case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
                case ENUM_CombatSysType.ENUM_CombatSys_Event:
                    {
                        if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_BattleConfirm)
                        {
                            JsonSlot_Combat.QuitCombat(m_CombatData.combatMode);
                            GUIHUDFight.instance.CloseInCombatUI();
                            GUIHUDFight.instance.EndCombat();
                        }
                        else
                        {
                            NotifyServerSendTroops();
                            m_CombatData.state = ENUM_CombatState.ENUM_CombatState_End;
                            GUIHUDFight.instance.BeforeEndCombat();
                        }
                        break;
                    }
            }

            if (!m_IsReplayMode)
            {
                ReplayKeyData replayKeyData = new ReplayKeyData();
                replayKeyData.time = Time.time - m_CombatData.combatStartTime;
                replayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_EndCombat;
                m_ReplayKeyData.Add(replayKeyData);
            }

            // Stores the defender's layout and the recorded keys in m_ReplayData for
            // SendReplayKeyData.
            SaveReplayData();
        }

        // Clear GameObject dictionary
        m_OffenseTroopsGameObject.Clear();
        m_OffenseTroopsGameObject = null;
    }

    /// <summary>
    /// Stops every troop, tower and trap AI. Troop AI components and tower AI are destroyed, while
    /// trap AI is only stopped. GameObject.Destroy takes effect at the end of the frame, so the
    /// components still exist for the rest of this call.
    /// </summary>
    public void StopAllAI()
    {
        for (int i = 0; i < m_OffenseTroops.Count; i++)
        {
            if (m_OffenseTroops[i].gameObject != null)
            {
                var ai = m_OffenseTroops[i].gameObject.GetComponent<AITroops>();
                if (ai != null)
                    ai.Stop();
                var newAI = m_OffenseTroops[i].gameObject.GetComponent<AIOffenseTroops>();
                if (newAI != null)
                    GameObject.Destroy(newAI);
            }
        }
        for (int i = 0; i < m_DefenseTroops.Count; i++)
        {
            if (m_DefenseTroops[i].gameObject != null)
            {
                var ai = m_DefenseTroops[i].gameObject.GetComponent<AITroops>();
                if (ai != null)
                    ai.Stop();
                var newAI = m_DefenseTroops[i].gameObject.GetComponent<AIDefenseTroops>();

                // 先 Destroy 模仿摧毀單位CAITroopsManager行為
                // 因為 AIDefenseTroops 會block戰鬥結束
                if (newAI != null)
                    GameObject.Destroy(newAI);
            }
        }

        foreach (var buildingData in m_DefenseSideRoleData.buildingData)
        {
            S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(buildingData.Value.tmpID);

            if (templete.Type == ENUM_UnitType.ENUM_UnitType_Tower || (templete.Type == ENUM_UnitType.ENUM_UnitType_Castle && templete.Attr.Attack > 0))
            {
                if (buildingData.Value.state == ENUM_BuildingState.ENUM_BuildingState_Normal)
                {
                    var building = Project2App.instance.mapManager.FindBuilding(buildingData.Value.guid);
                    // The component is looked up by type name. Only buildings that got
                    // AIDefenseTower in OnMapCreated pass the same filter here.
                    GameObject.Destroy(building.gameObject.GetComponent("AIDefenseTower"));
                }
            }
        }

        foreach (var trapData in m_DefenseSideRoleData.trapData)
        {
            if (trapData.Value.roadGUID != -1)
            {
                var trap = Project2App.instance.mapManager.FindTrap(trapData.Value.guid);
                var type = GameDataDB.TrapDB.GetData(trapData.Value.tmpID).TrapType;

                switch (type)
                {
                    case ENUM_TrapType.ENUM_TrapType_Normal:
                        {
                            var AI = trap.gameObject.GetComponent<AIPunctureTrap>();
                            AI.Stop();

                            break;
                        }
                    case ENUM_TrapType.ENUM_TrapType_Polymorph:
                        {
                            var AI = trap.gameObject.GetComponent<AIPolymorphTrap>();
                            AI.Stop();

                            break;
                        }
                    case ENUM_TrapType.ENUM_TrapType_Banana:
                        {
                            var AI = trap.gameObject.GetComponent<AIBananaTrap>();
                            AI.Stop();
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Sends the final result. PvE asks for the reward only when at least one star was earned;
    /// otherwise it logs a failure and ends the HUD. PvP and events send a full finish record and
    /// update win quests. God power quests and citizen attribute resets follow for every mode.
    /// </summary>
    public void NotifyServerEndCombat()
    {
        switch (m_CombatData.combatMode)
        {
            case ENUM_CombatSysType.ENUM_CombatSys_Pve:
                {
                    if (m_CombatData.starCounter > 0)
                    {
                        JsonSlot_Pve.GetPveGameBonus(m_CombatData.pveGuid,
                                                     m_CombatData.starCounter,
                                                     m_CombatData.gotedGold,
                                                     m_CombatData.gotedSP,
                                                     m_GotedAttackBonus.type1,
                                                     m_GotedAttackBonus.type2,
                                                     m_GotedAttackBonus.type3);
                    }
                    else
                    {
                        // The series index is the template GUID divided by 10. Example: GUID 123
                        // reads hardLv[12] and logs "123_" followed by that level.
                        int sereialID = m_PVETemplete.GUID / 10;
                        int levelID = Project2App.instance.roleSystem.GetRoleData().pveData.hardLv[sereialID];

                        Project2App.instance.m_TalkingDataManager.OnMissionFailed(m_PVETemplete.GUID + "_" + levelID, "");

                        GUIHUDFight.instance.EndCombat();
                    }
                    break;
                }
            case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
            case ENUM_CombatSysType.ENUM_CombatSys_Event:
                {
                    S_FinishCombatData nom_FinishCombatData = new S_FinishCombatData();
                    nom_FinishCombatData.gotGold = m_CombatData.gotedGold;
                    nom_FinishCombatData.gotSP = m_CombatData.gotedSP;
                    nom_FinishCombatData.score = m_CombatData.starCounter;
                    nom_FinishCombatData.damagePercent = m_CombatData.gotedPercent;
                    nom_FinishCombatData.bCountCan_All = m_BuildingCombatData.Count;
                    nom_FinishCombatData.bCountCan_Biz = m_CombatData.bizTotal;
                    nom_FinishCombatData.bCountCan_Def = m_CombatData.defTotal;
                    // Destroyed counts are totals minus the remaining counters. Example: 20
                    // buildings with a counter of 5 report 15.
                    nom_FinishCombatData.bCountGot_All = m_BuildingCombatData.Count - m_CombatData.buildingCounter;
                    nom_FinishCombatData.bCountGot_Biz = m_CombatData.bizTotal - m_CombatData.bizCounter;
                    nom_FinishCombatData.bCountGot_Def = m_CombatData.defTotal - m_CombatData.defCounter;
                    nom_FinishCombatData.troopCost = m_SentTroopsCount;
                    nom_FinishCombatData.gmCost = m_SentMercenaryCount;
                    nom_FinishCombatData.gpCost = m_UsedGodPowerCount;
                    nom_FinishCombatData.imCost = GUIHUDFight.instance.ItemMallPointUsed;
                    nom_FinishCombatData.tacticalCostA = m_TargetingTacticalUseCount;
                    nom_FinishCombatData.tacticalCostB = m_AdvanceTacticalUseCount;
                    nom_FinishCombatData.lastTroopPoint = this.EnergyPoint;
                    switch (m_CombatData.combatMode)
                    {
                        case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
                            JsonSlot_Combat.FinishCombat(nom_FinishCombatData);
                            break;

                        case ENUM_CombatSysType.ENUM_CombatSys_Event:
                            {
                                // Time left, rounded. Example: a limit of 180 s and a timer of
                                // 47.6 s give round(132.4) = 132, logged as 2 minutes 12 seconds.
                                int caseTime = (int)System.Math.Round(Project2App.instance.combatManager.GetCombatMaxTime() - m_CombatData.combatTimer);
                                ZalleNo.Log(MsgLv.ENUM_Event, "剩餘時間 = {0} 分 {1} 秒 ", caseTime / 60, caseTime % 60);
                                JsonSlot_Event.FinishEventGame(nom_FinishCombatData, caseTime);
                                break;
                            }
                    }

                    //完成演習後 不更新任務進度           
                    if (m_CombatData.starCounter > 0 && m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice && !IsEventChallene())
                    {
                        int caseTime = (int)System.Math.Round(Project2App.instance.combatManager.GetCombatMaxTime() - m_CombatData.combatTimer);
                        Project2App.instance.roleSystem.ChkUpdate(ENUM_QuestFinishType.ENUM_QFType_PvpWinLast, caseTime, 0);

                        //攻擊快速通關
                        Project2App.instance.roleSystem.ChkUpdate(ENUM_QuestFinishType.ENUM_QFType_PvpWinFast, caseTime, 0);

                        //攻擊特定血族
                        for (int i = 0; i < m_SentTroops.Count; i++)
                        {
                            // Template IDs are grouped by tens: tmpID 1234 counts as type 1230.
                            // Every GUID in m_SentTroops must still be in the attacker's citizen
                            // data when this runs.
                            int type = (m_OffenseSideRoleData.citizenData[m_SentTroops[i].guid].tmpID / 10) * 10;
                            Project2App.instance.roleSystem.ChkUpdate(ENUM_QuestFinishType.ENUM_QFType_PvpSpecCitizen, type, 0);
                        }
                    }
                    break;
                }
        }

        //完成演習後 不更新任務進度
        if (m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
        {
            //使用神力祈禱次數任務
            for (int i = 0; i < m_UsedGodPower.Count; i++)
            {
                // If the GUID has the (id + 1) * 10 + level form built in StartCastGodPower, guid
                // / 10 - 1 gives back the god power id. Example: id 1 at level 3 is 23, and 23 /
                // 10 - 1 = 1.
                Project2App.instance.roleSystem.ChkUpdate(ENUM_QuestFinishType.ENUM_QFType_UseGodPower, m_UsedGodPower[i].count, m_UsedGodPower[i].guid / 10 - 1);
            }
        }

        if (!m_UsePveBarrackFlag)
        {
            for (int i = 0; i < m_OffenseTroops.Count; i++)
            {
                // Recomputes each attacking citizen's attributes with false, outside the
                // PvE-barrack case where the troops belonged to the defense side.
                Project2App.instance.roleSystem.GetRoleData().SetCitizenAttr(m_OffenseTroops[i].guid, false);
            }
        }
    }

    /// <summary>
    /// Updates elapsed time from combatStartTime and ends the battle once it reaches
    /// m_CombatMaxTime. After ExitCombat the record is null and this does nothing.
    /// </summary>
    public void UpdateCombatTimer()
    {
        if (m_CombatData == null)
            return;
        m_CombatData.combatTimer = Time.time - m_CombatData.combatStartTime;
        if (m_CombatData.combatTimer >= m_CombatMaxTime)
        {
            EndCombat();
        }
    }

    /// <summary>
    /// The confirm screen lasts 60 seconds, after which combat starts without player input. Unlike
    /// UpdateCombatTimer there is no null check, so it must only run while a battle is set up.
    /// </summary>
    public void UpdateBattleConfirmTimer()
    {
        m_CombatData.battleConfirmTimer = Time.time - m_CombatData.battleConfirmStartTime;
        if (m_CombatData.battleConfirmTimer >= 60)
        {
            BeginCombat();
        }
    }

    /// <summary>
    /// Logs each defender building's GUID, English name and position, and stops at the first
    /// building without a template.
    /// </summary>
    public void ShowBuildingData()
    {
        Debug.Log("防守方建築物資料:");
        foreach (var Record in m_DefenseSideRoleData.buildingData)
        {
            S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(Record.Value.tmpID);
            if (templete == null)
                return;

            Debug.Log("GUID:" + Record.Value.guid + " Name:" + templete.Name_EN + " x:" + Record.Value.x + " y:" + Record.Value.y);
        }
    }

    /// <summary>
    /// Deletes the mercenary citizens added by MercenaryToCitizen (keys &gt;= 1000) from the
    /// attacker's tables, then drops the battle's data references and flags. Keys are gathered
    /// first because a dictionary cannot be changed while it is being enumerated.
    /// </summary>
    public void ExitCombat()
    {
        if (m_OffenseSideRoleData != null)
        {

            List<int> temporaryCitizenGuidList = new List<int>();

            foreach (KeyValuePair<int, S_CitizenData> Record in m_OffenseSideRoleData.citizenData)
            {
                if (Record.Key >= 1000)
                    temporaryCitizenGuidList.Add(Record.Value.guid);
            }

            for (int i = 0; i < temporaryCitizenGuidList.Count; i++)
            {
                m_OffenseSideRoleData.citizenData.Remove(temporaryCitizenGuidList[i]);
                m_OffenseSideRoleData.tempCitizenData.Remove(temporaryCitizenGuidList[i]);
            }

        }

        // With the record null, UpdateCombatTimer and IsPractiseMode treat the game as out of
        // battle.
        m_CombatData = null;
        m_DefenseSideRoleData = null;
        if (m_BuildingCombatData != null)
            m_BuildingCombatData.Clear();
        m_BuildingCombatData = null;
        m_OffenseSideRoleData = null;
        m_UsePveBarrackFlag = false;
        m_RivalLastLogoutTime = 0;
        m_NeedReload = false;
    }

    public void PrepareCombatScene()
    {
        Project2App.instance.TransferToCombatScene();
    }

    /// <summary>
    /// Asks the app to load every character prefab the battle may show; each load reports back
    /// through PreCreateCitizenAfterPreload. Passing false starts an empty cache. SwitchToPrepare
    /// passes true to keep the cache and skip the bunker defenders, which the preview already
    /// loaded. A missing citizen or template returns early and skips the loads after it.
    /// </summary>
    public void PreLoadAllCitizen(bool switchToPrepare)
    {
        // PreLoad︰ 暫時存一次戰鬥要用到的Prefab
        if (switchToPrepare == false)
        {
            m_PreLoadedCitizenPrefab = new Dictionary<string, GameObject>();
        }

        // Replay process
        if (m_IsReplayMode)
        {
            // A replay loads every recorded attacker citizen, since any of them may be sent.
            foreach (var data in m_OffenseSideRoleData.citizenData)
            {
                S_Citizen_Tmp templete = GameDataDB.CitizenDB.GetData(data.Value.tmpID);
                if (templete == null)
                    return;
                Project2App.instance.PreLoadCharacter("A_" + templete.ResID, PreCreateCitizenAfterPreload);
            }
        }
        // Normal combat process
        // PvP/Event Offense Side
        else if (!m_UsePveBarrackFlag)
        {
            // Sixteen barrack slots; a negative GUID marks an empty slot.
            for (int i = 0; i < 16; i++)
            {
                if (m_OffenseSideRoleData.barrackData.citizenGUID[i] >= 0)
                {
                    S_CitizenData citizenData = m_OffenseSideRoleData.citizenData[m_OffenseSideRoleData.barrackData.citizenGUID[i]];
                    if (citizenData == null)
                        return;
                    S_Citizen_Tmp citizenTempData = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
                    if (citizenTempData == null)
                        return;
                    Project2App.instance.PreLoadCharacter("A_" + citizenTempData.ResID, PreCreateCitizenAfterPreload);
                }
            }

            if (!m_IsReplayMode)
            {
                if (m_OffenseSideRoleData.mercenaryIn.Count > 0)
                {
                    foreach (var mercenary in m_OffenseSideRoleData.mercenaryIn)
                    {
                        S_Citizen_Tmp citizenTempData = GameDataDB.CitizenDB.GetData(mercenary.Value.tmpID);
                        if (citizenTempData == null)
                            return;
                        Project2App.instance.PreLoadCharacter("A_" + citizenTempData.ResID, PreCreateCitizenAfterPreload);
                    }
                }
            }
        }
        // PvE Defense Side
        else
        {
            // In the PvE-barrack case, the defense side's barrack supplies the attacking troops.
            for (int i = 0; i < 16; i++)
            {
                if (m_DefenseSideRoleData.barrackData.citizenGUID[i] >= 0)
                {
                    S_CitizenData citizenData = m_DefenseSideRoleData.citizenData[m_DefenseSideRoleData.barrackData.citizenGUID[i]];
                    if (citizenData == null)
                        return;
                    S_Citizen_Tmp citizenTempData = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
                    if (citizenTempData == null)
                        return;
                    Project2App.instance.PreLoadCharacter("A_" + citizenTempData.ResID, PreCreateCitizenAfterPreload);
                }
            }
        }

        // Defense Side Bunker children
        if (!switchToPrepare)
        {
            foreach (var record in m_DefenseSideRoleData.buildingData)
            {
                S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(record.Value.tmpID);

                if (templete.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
                {
                    if (record.Value.state == ENUM_BuildingState.ENUM_BuildingState_Normal)
                    {
                        for (byte i = 0; i < 3; i++)
                        {
                            if (record.Value.bunker.citizenGUID[i] != -1 && record.Value.bunker.defPosIndex[i] != -1)
                            {
                                S_CitizenData citizenData = m_DefenseSideRoleData.citizenData[record.Value.bunker.citizenGUID[i]];
                                if (citizenData == null)
                                    return;
                                S_Citizen_Tmp citizenTempData = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
                                if (citizenTempData == null)
                                    return;
                                Project2App.instance.PreLoadCharacter("A_" + citizenTempData.ResID, PreCreateCitizenAfterPreload);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Load callback. It stores the first prefab for each resource name, so all citizens sharing a
    /// ResID use one prefab. A failed load is logged and stores nothing, and the later lookup by
    /// that name will not find it.
    /// </summary>
    System.Collections.IEnumerator PreCreateCitizenAfterPreload(string characterResourceName, GameObject characterResource, int guid, int param)
    {
        if (characterResource == null)
        {
            Debug.LogError("角色資源載入錯誤: " + characterResourceName);
            yield break;
        }

        if (!m_PreLoadedCitizenPrefab.ContainsKey(characterResourceName))
            m_PreLoadedCitizenPrefab.Add(characterResourceName, characterResource);
        yield break;
    }

    public S_CombatData GetCombatData()
    {
        return m_CombatData;
    }

    /// <summary>
    /// Returns null both before a battle is set up and for buildings with no loot entry.
    /// OnBuildingBeDestroy uses that null to ignore such buildings.
    /// </summary>
    public S_BuildingCombatData GetBuildingCombatData(int iGUID)
    {
        if (m_BuildingCombatData == null)
            return null;

        if (m_BuildingCombatData.ContainsKey(iGUID) == false)
            return null;

        return m_BuildingCombatData[iGUID];
    }

    /// <summary>
    /// Uses the dictionary indexer, so an unknown road GUID throws rather than returning null.
    /// </summary>
    public S_RoadCombatData GetRoadCombatData(int iGUID)
    {
        return m_RoadCombatData[iGUID];
    }

    public List<OffenseTroops> GetOffenseTroops()
    {
        return m_OffenseTroops;
    }

    public List<OffenseTroops> GetWaitLineTroops()
    {
        return m_WaitLineTroops;
    }

    public List<DefenseTroops> GetDefenseTroops()
    {
        return m_DefenseTroops;
    }

    public int GetCombatMaxTime()
    {
        return m_CombatMaxTime;
    }

    public List<SentTroops> GetSentTroops()
    {
        return m_SentTroops;
    }

    /// <summary>
    /// Queues a citizen to be sent by SendTroops. Non-mercenaries cost
    /// GameDefine.COMBAT_ENERGY_COST energy, floored at 0, and raise SentTroopsCount; mercenaries
    /// (GUID &gt;= 1000) are free. Every queued GUID also goes into the list NotifyServerSendTroops
    /// reports. A null queue, before setup or after ReleaseAllCitizenPrefab, ignores the call.
    /// </summary>
    public void AddTroopsToWaitLine(int citizenGUID, bool showEnergyPoint)
    {
        if (m_WaitLineTroops == null)
            return;
        OffenseTroops newOffenseTroops = new OffenseTroops();
        newOffenseTroops.guid = citizenGUID;

        if (newOffenseTroops.guid >= 1000)
        {
            newOffenseTroops.isMercenary = true;
        }

        newOffenseTroops.buffTmpID = -1;
        newOffenseTroops.buffEndTime = 0;

        m_WaitLineTroops.Add(newOffenseTroops);

        if (!newOffenseTroops.isMercenary)
        {
            int oldEnergyPoint = EnergyPoint;

            m_EnergyPoint -= GameDefine.COMBAT_ENERGY_COST;
            if (m_EnergyPoint < 0)
                m_EnergyPoint = 0;
            if (showEnergyPoint)
            {
                // The HUD counts energy in units of 3, with integer division. Example: 7 energy
                // shows as 2.
                GUIHUDFight.instance.UpdateEnergyPoint(oldEnergyPoint / 3, EnergyPoint / 3);
            }
            m_SentTroopsCount++;
        }

        m_SentTroopsGUIDs.Add(citizenGUID);
    }

    /// <summary>
    /// Sends the head of the wait line through the portal. It records a replay key, shows the
    /// pre-created object, attaches or resets its AI, places it on the portal's drop cell and moves
    /// it to the active list. It does nothing on an empty queue or an unknown citizen. Once
    /// EndCombat has cleared the troop objects it still records the key but sends no troop.
    /// </summary>
    public void SendTroops(float deltaTime)
    {
        if (m_WaitLineTroops.Count == 0)
            return;

        OffenseTroops troop = m_WaitLineTroops[0];
        S_CitizenData citizen = null;
        if (!m_UsePveBarrackFlag)
            citizen = m_OffenseSideRoleData.citizenData[troop.guid];
        else
            citizen = m_DefenseSideRoleData.citizenData[troop.guid];
        if (citizen == null)
            return;
        S_Citizen_Tmp templete = GameDataDB.CitizenDB.GetData(citizen.tmpID);
        if (templete == null)
            return;
        if (!m_IsReplayMode)
        {
            ReplayKeyData replayKeyData = new ReplayKeyData();
            replayKeyData.time = Time.time - m_CombatData.combatStartTime;
            replayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_SendTroops;
            replayKeyData.guid = troop.guid;
            m_ReplayKeyData.Add(replayKeyData);
        }
        if (m_OffenseTroopsGameObject == null)
            return;
        // The object must have been created by PreCreateOffenseSideCitizen under this GUID; the
        // indexer throws otherwise.
        troop.gameObject = m_OffenseTroopsGameObject[troop.guid];
        troop.gameObject.SetActive(true);
        troop.gameObject.GetComponent<Renderer>().enabled = true;
        var ai = troop.gameObject.GetComponent<AIOffenseTroops>();
        // An object sent before already has its AI, which is reset for the new trip. A first send
        // adds the component and initialises it.
        if (ai == null)
        {
            troop.gameObject.AddComponent<AIOffenseTroops>();

            troop.ai = troop.gameObject.GetComponent<AIOffenseTroops>();

            troop.gameObject.GetComponent<AIOffenseTroops>().Init(citizen.guid, troop, m_TroopsOffsetCounter);
        }
        else
        {
            troop.gameObject.GetComponent<AIOffenseTroops>().Reset(troop, m_TroopsOffsetCounter);
            troop.ai = ai;
        }
        troop.ai.m_CorrectionTime = deltaTime;

        m_TroopsOffsetCounter++;

        // m_Portal.putPoint is the combat cell computed in SetPortal.
        troop.gameObject.GetComponent<AIOffenseTroops>().InitPosition((int)m_Portal.putPoint.x, (int)m_Portal.putPoint.y);

        troop.gameObject.GetComponent<tk2dSpriteAnimator>().Play("Run-UR");
        troop.gameObject.GetComponent<tk2dSprite>().FlipX = true;

        m_OffenseTroops.Add(troop);
        m_WaitLineTroops.RemoveAt(0);

        if (troop.isMercenary)
        {
            // In live, non-practice PvE the mercenary is reported and removed from mercenaryIn at
            // once, using its original key (GUID - 1000). For PvP and events that happens in
            // NotifyServerSendTroops instead.
            if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve && !m_IsReplayMode && (m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice))
            {
                JsonSlot_Combat.UseGuildMercenary(ENUM_CombatSysType.ENUM_CombatSys_Pvp, troop.guid - 1000);
                Project2App.instance.roleSystem.GetRoleData().mercenaryIn.Remove(troop.guid - 1000);
            }
            GUIHUDFight.instance.CloseSimplePrompt();
            m_SentMercenaryCount++;
        }

        GameObject effect = GameObject.Instantiate(m_SendTroopsEffectPrefab);

        effect.transform.position = new Vector3(troop.ai.APFeet.position.x, troop.ai.APFeet.position.y, troop.ai.APFeet.position.z);
        // The arrival effect removes itself after 3 seconds.
        Object.Destroy(effect, 3.0f);

        if (templete.SexType == ENUM_SexType.ENUM_SexType_Male)
        {
            Project2App.PlaySoundEffectOneShotByGUID(20203);
        }
        else if (templete.SexType == ENUM_SexType.ENUM_SexType_Female)
        {
            Project2App.PlaySoundEffectOneShotByGUID(20204);
        }
        else
        {
            Project2App.PlaySoundEffectOneShotByGUID(20203);
        }
    }

    /// <summary>
    /// Merges the GUIDs queued since the last call into m_SentTroops, adding one send per
    /// occurrence. Example: [5, 5, 1003] makes 5 → 2 and 1003 → 1. For live PvP and event fights it
    /// then dispatches the army to the server and takes sent mercenaries out of mercenaryIn unless
    /// practicing. The pending list is emptied afterwards, so each GUID is reported only once.
    /// </summary>
    public void NotifyServerSendTroops()
    {
        if (m_SentTroopsGUIDs.Count > 0)
        {
            int[] GUIDs = new int[m_SentTroopsGUIDs.Count];
            for (int i = 0; i < m_SentTroopsGUIDs.Count; i++)
            {
                GUIDs[i] = m_SentTroopsGUIDs[i];

                bool isExist = false;

                for (int j = 0; j < m_SentTroops.Count; j++)
                {
                    if (m_SentTroops[j].guid == m_SentTroopsGUIDs[i])
                    {
                        isExist = true;
                        m_SentTroops[j].times += 1;
                        break;
                    }
                }

                if (!isExist)
                {
                    SentTroops newSentTroops = new SentTroops();
                    newSentTroops.guid = m_SentTroopsGUIDs[i];
                    newSentTroops.times = 1;
                    m_SentTroops.Add(newSentTroops);
                }
            }
            if (m_IsReplayMode == false)
            {
                switch (m_CombatData.combatMode)
                {
                    case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
                    case ENUM_CombatSysType.ENUM_CombatSys_Event:
                        if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Event)
                            JsonSlot_Combat.DispatchArmy(m_CombatData.combatMode, GUIDs, m_EventTemplete.GUID);
                        else
                            JsonSlot_Combat.DispatchArmy(m_CombatData.combatMode, GUIDs);

                        if (m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
                        {
                            for (int i = 0; i < GUIDs.Length; i++)
                            {
                                if (GUIDs[i] >= 1000)
                                {
                                    Project2App.instance.roleSystem.GetRoleData().mercenaryIn.Remove(GUIDs[i] - 1000);
                                }
                            }
                        }
                        break;
                }
            }

            m_SentTroopsGUIDs.Clear();
        }
    }

    /// <summary>
    /// Removes the first active troop with this GUID. When none remain, the HUD checks whether to
    /// show its prompt.
    /// </summary>
    public void RemoveOffenseTroopsByGUID(int guid)
    {
        for (int i = 0; i < m_OffenseTroops.Count; i++)
        {
            if (m_OffenseTroops[i].guid == guid)
            {
                m_OffenseTroops.Remove(m_OffenseTroops[i]);
                break;
            }
        }
        if (m_OffenseTroops.Count == 0)
        {
            GUIHUDFight.instance.CheckShowSimplePrompt();
        }
    }

    public OffenseTroops FindOffenseTroops(int GUID)
    {
        for (int i = 0; i < m_OffenseTroops.Count; i++)
        {
            if (m_OffenseTroops[i].guid == GUID)
            {
                return m_OffenseTroops[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Looks only at sent troops, so a troop still in the wait line returns null.
    /// </summary>
    public AIOffenseTroops FindOffenseTroopsAI(int GUID)
    {
        for (int i = 0; i < m_OffenseTroops.Count; i++)
        {
            if (m_OffenseTroops[i].guid == GUID)
            {
                return m_OffenseTroops[i].gameObject.GetComponent<AIOffenseTroops>();
            }
        }
        return null;
    }

    /// <summary>
    /// Handles a building's destruction. In live non-PvE fights it reports the damage record. It
    /// then clears the building from the BFS map, retargets attackers, collects any bonus, lowers
    /// the counters, recomputes damage percent and stars, and either ends the fight or removes the
    /// building's road protection and redraws the occupied zone. It is ignored outside Battling,
    /// Replaying and OpenningBattle, which stops repeat calls after the end.
    /// </summary>
    public void OnBuildingBeDestroy(int guid)
    {
        if (m_CombatData.state != ENUM_CombatState.ENUM_CombatState_Battling &&
            m_CombatData.state != ENUM_CombatState.ENUM_CombatState_Replaying &&
            m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle)
        {
            return;
        }

        Building building = Project2App.instance.mapManager.FindBuilding(guid);

        if (m_IsReplayMode == false)
        {
            if (m_CombatData.combatMode != ENUM_CombatSysType.ENUM_CombatSys_Pve)
            {
                // Three parallel arrays in the dictionary's enumeration order: attacker type,
                // attacker GUID and total damage for each attacker.
                int iCount = building.UnderAtkData.Count;
                ENUM_AttackerType[] typeArr = new ENUM_AttackerType[iCount];
                int[] guidArr = new int[iCount];
                int[] dmgArr = new int[iCount];

                int iIndex = 0;
                foreach (KeyValuePair<int, S_UnderAttackData> record in building.UnderAtkData)
                {
                    typeArr[iIndex] = record.Value.attackType;
                    guidArr[iIndex] = record.Value.guid;
                    dmgArr[iIndex] = record.Value.totalDmg;

                    iIndex++;
                }

                switch (m_CombatData.combatMode)
                {
                    case ENUM_CombatSysType.ENUM_CombatSys_Event:
                        JsonSlot_Combat.DestroyUnit(m_CombatData.combatMode, ENUM_CombatDestroyUnitType.ENUM_CDUnitType_DefBuilding, guid, typeArr, guidArr, dmgArr, m_EventTemplete.GUID);
                        break;
                    default:
                        JsonSlot_Combat.DestroyUnit(m_CombatData.combatMode, ENUM_CombatDestroyUnitType.ENUM_CDUnitType_DefBuilding, guid, typeArr, guidArr, dmgArr);
                        break;
                }
            }
        }

        S_BuildingData buildingData = m_DefenseSideRoleData.buildingData[guid];
        if (buildingData == null)
            return;

        // Buildings without a loot entry, such as teleports and decorations in PvE, stop here and
        // affect no counters.
        S_BuildingCombatData data = GetBuildingCombatData(guid);
        if (data == null)
            return;

        S_Unit_Tmp template = GameDataDB.UnitDB.GetData(buildingData.tmpID);
        if (template == null)
            return;

        // Type 0 frees the building's tiles in the BFS map, so later searches pass through them.
        BFSSetTileType(buildingData.tmpID, buildingData.x, buildingData.y, 0);

        //讓攻擊這棟建築物的角色，損失攻擊對象
        for (int i = 0; i < m_OffenseTroops.Count; i++)
        {
            if (m_OffenseTroops[i].gameObject != null)
            {
                if (m_OffenseTroops[i].gameObject.GetComponent<AIOffenseTroops>().m_TargetBuilding == guid)
                    m_OffenseTroops[i].gameObject.GetComponent<AIOffenseTroops>().OnBuildingBeDestroy();
            }
        }

        //要在角色搜索新目標後觸發
        if (m_CombatData.buildingCounter == m_BuildingCombatData.Count)
        {
            if (!m_IsReplayMode)
            {
                GUIHUDFight.instance.m_AdvanceTacticalButton.button.enabled = true;
                GUIHUDFight.instance.m_AdvanceTacticalButton.disableGraphic.SetActive(false);
                GUIHUDFight.instance.m_AdvanceTacticalButton.buttonIcon.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
        }

        // Bonuses count only in a live, non-opening battle, because the replay data already holds
        // what was collected.
        if (data.atkBonus != 0 && m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle && m_IsReplayMode == false)
        {
            if (data.atkBonus == 1)
                m_GotedAttackBonus.type1++;
            else if (data.atkBonus == 2)
                m_GotedAttackBonus.type2++;
            else if (data.atkBonus == 3)
                m_GotedAttackBonus.type3++;
            GUIHUDFight.instance.PlayTreasureBoxAnimation(guid);
        }
        m_CombatData.buildingCounter--;
        if (C_RoleDataEx.IsBizBuildingUnit(template.Type))
            m_CombatData.bizCounter--;
        if (C_RoleDataEx.IsDefBuildingUnit(template.Type))
            m_CombatData.defCounter--;
        if (guid == 0)
            m_CastleBeDestroy = true;

        //統一結束戰鬥條件，每個事件還是個別處理
        switch (m_CombatData.combatMode)
        {
            case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
            case ENUM_CombatSysType.ENUM_CombatSys_Pve:
                CalculateDP_Normal();
                break;
            case ENUM_CombatSysType.ENUM_CombatSys_Event:
                // FinishCond 0 uses the normal formula, 1 the castle, 2 business buildings and 3
                // defensive buildings. Any other value leaves gotedPercent unchanged.
                switch (m_EventTemplete.FinishCond)
                {
                    case 0:
                        CalculateDP_Normal();
                        break;
                    case 1:
                        CalculateDP_Castle();
                        break;
                    case 2:
                        CalculateDP_Biz();
                        break;
                    case 3:
                        CalculateDP_Def();
                        break;
                }
                break;
        }

        if (m_IsReplayMode)
        {
            GUIHUDFight.instance.m_ReplayGotedPercentText.text = m_CombatData.gotedPercent.ToString() + "%";
        }
        else
            GUIHUDFight.instance.m_GotedPercentText.text = m_CombatData.gotedPercent.ToString() + "%";

        //計算星星數量
        if (m_CombatData.percentChecker50 == false && m_CombatData.gotedPercent >= 50)
        {
            m_CombatData.percentChecker50 = true;
            m_CombatData.starCounter += 1;
            GUIHUDFight.instance.UpdateStar();
        }

        if (m_CombatData.percentChecker75 == false && m_CombatData.gotedPercent >= 75)
        {
            m_CombatData.percentChecker75 = true;
            m_CombatData.starCounter += 1;
            GUIHUDFight.instance.UpdateStar();
        }
        // Destroying every loot building or reaching 100% sets 3 stars. An opening battle then
        // only stops the AI and keeps its state, while other battles end through EndCombat. The
        // return skips the road protection update below.
        if (m_CombatData.buildingCounter <= 0 || m_CombatData.gotedPercent >= 100)
        {
            m_CombatData.starCounter = 3;
            GUIHUDFight.instance.UpdateStar();
            if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
            {
                StopAllAI();
                return;
            }
            EndCombat();
            return;
        }
        else
        {
            building.BeginShowEnergyAnimation();
        }

        // Removes this building's +1 from the roads around it, then lets the BFS recompute the
        // occupied zone before it is drawn.
        SetRoadProtect(buildingData.x, buildingData.y, template.SpaceX, template.SpaceY, -1);
        m_pBFS.OccupyZoneUpdate();
        ShowOccupyZone();
    }
    /// <summary>
    /// Gives the castle 25% and spreads 75% over the other buildings, with integer division.
    /// Example with 5 buildings: castle standing and 2 others down (counter 3) gives 75 * (4 - 2) /
    /// 4 = 37; castle and 1 other down (counter 3) gives 75 * (4 - 3) / 4 + 25 = 43. The "- 1" on
    /// the counter in the second formula is there because the standing castle is still counted.
    /// </summary>
    private void CalculateDP_Normal()
    {
        if (m_CastleBeDestroy)
        {
            if (m_BuildingCombatData.Count <= 1)
            {
                m_CombatData.gotedPercent = 100;
            }
            else
            {
                m_CombatData.gotedPercent = 75 * (m_BuildingCombatData.Count - 1 - (m_CombatData.buildingCounter)) / (m_BuildingCombatData.Count - 1);
                m_CombatData.gotedPercent += 25;
            }
        }
        else
        {
            m_CombatData.gotedPercent = 75 * (m_BuildingCombatData.Count - 1 - (m_CombatData.buildingCounter - 1)) / (m_BuildingCombatData.Count - 1);
        }
    }
    private void CalculateDP_Castle()
    {
        if (m_CastleBeDestroy)
        {
            m_CombatData.gotedPercent = 100;
        }
        else
        {
            m_CombatData.gotedPercent = 0;
        }
    }
    /// <summary>
    /// Percent of business buildings destroyed. Example: 4 in total with 1 left gives 75. With no
    /// business buildings the previous value stays.
    /// </summary>
    private void CalculateDP_Biz()
    {
        if (m_CombatData.bizTotal <= 0)
            return;

        m_CombatData.gotedPercent = 100 * (m_CombatData.bizTotal - m_CombatData.bizCounter) / m_CombatData.bizTotal;
    }
    private void CalculateDP_Def()
    {
        if (m_CombatData.defTotal <= 0)
            return;

        m_CombatData.gotedPercent = 100 * (m_CombatData.defTotal - m_CombatData.defCounter) / m_CombatData.defTotal;
    }
    /// <summary>
    /// Marks each road tile in the BFS advance list as occupied, 0.1 s after the one before, so the
    /// zone spreads across the map in sequence.
    /// </summary>
    public void ShowOccupyZone()
    {
        int i = 0;


        foreach (KeyValuePair<int, int> Record in m_pBFS.GetAdvanceList())
        {
            Project2App.instance.mapManager.GetTile((uint)Record.Key).DelaySetRoadOccupied(0.1f * i++);
        }
    }

    /// <summary>
    /// Rejects the whole change rather than clamping it when the result would fall below 0 or above
    /// resGold. Example: resGold 100, gotedGold 90, adding 20 gives 110, so the call does nothing
    /// and the total stays 90.
    /// </summary>
    public void AddGotedGold(int value)
    {
        var goldResult = m_CombatData.gotedGold + value;
        if (goldResult < 0 || goldResult > m_CombatData.resGold)
            return;
        m_CombatData.gotedGold = goldResult;
    }

    public void AddGotedSP(int value)
    {
        var goleResult = m_CombatData.gotedSP + value;
        if (goleResult < 0 || goleResult > m_CombatData.resSP)
            return;

        m_CombatData.gotedSP = goleResult;
    }

    /// <summary>
    /// Adds one energy point, capped at GameDefine.COMBAT_ENERGY_MAX. The bar shows progress within
    /// the current group of 3: energy 7 gives 7 % 3 = 1, a third full, and 9 gives 0, treated as 3,
    /// full. A full bar adds a displayed point and resets, except when the cap was hit.
    /// </summary>
    public void AddOneEnergyPoint(bool first, int oldValue)
    {
        bool addOldScoreInUI = true;
        m_EnergyPoint += 1;
        if (m_EnergyPoint > GameDefine.COMBAT_ENERGY_MAX)
        {
            m_EnergyPoint = GameDefine.COMBAT_ENERGY_MAX;
            addOldScoreInUI = false;
        }

        int temp = EnergyPoint % 3;
        if (temp == 0)
            temp = 3;
        float progVal = temp / 3.0f;
        GUIHUDFight.instance.m_EnergyBar.Value = progVal;
        GUIHUDFight.instance.ShowEnergySlotEffect(temp);
        if (progVal == 1.0f)
        {
            if (addOldScoreInUI)
            {
                GUIHUDFight.instance.AddEnergyPoint();
                GUIHUDFight.instance.InvokeResetEnergyBarValue();
            }
        }

    }

    /// <summary>
    /// PvE and castle level 1 or below are free. Otherwise the fee is 80 * game level + 50 * castle
    /// level squared. Example: game level 10 with castle level 3 costs 800 + 450 = 1250.
    /// </summary>
    public static int CalPrepareCombatFee(bool isPVE = false)
    {
        //PvE可以免費出征
        if (isPVE)
            return 0;

        int castleLv = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();

        if (castleLv <= 1)
            return 0;

        return 80 * Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv + 50 * castleLv * castleLv;
    }

    /// <summary>
    /// Sets the attacker's PvP level gain from the star score and the point gap (defender minus
    /// attacker), using the band width D from the attacker's PvP level template. A gap below -D
    /// gives 1. Below D gives 1, or 2 at 3 stars. Below 2D gives the star count. Beyond that, 1, 2
    /// and 3 stars give 1, 3 and 5. The defender loses twice the attacker's gain. Bad input or no
    /// stars gives 0 to both.
    /// </summary>
    public void CalPvpExp(int score, int damagePercent, int atkOrg, int defOrg, ref int atkGot, ref int defGot)
    {
        atkGot = 0;
        defGot = 0;

        if (damagePercent < 0 || damagePercent > 100 ||
            atkOrg < 0 || defOrg < 0)
        {
            return;
        }
        if (score < 1)
        {
            return;
        }

        S_PvpLv_Tmp templete = GameDataDB.PvpLvDB.GetData(Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpLv);
        if (templete == null)
            return;

        int scoreDiff = defOrg - atkOrg;
        if (scoreDiff < -templete.ScoreDiff)
        {
            atkGot = 1;
        }
        else if (scoreDiff < templete.ScoreDiff)
        {
            if (score < 3)
                atkGot = 1;
            else
                atkGot = 2;
        }
        else if (scoreDiff < (templete.ScoreDiff * 2))
        {
            // A score above 3 matches no case here or in the last band and leaves both gains at 0.
            switch (score)
            {
                case 1:
                    atkGot = 1;
                    break;
                case 2:
                    atkGot = 2;
                    break;
                case 3:
                    atkGot = 3;
                    break;
            }
        }
        else
        {
            switch (score)
            {
                case 1:
                    atkGot = 1;
                    break;
                case 2:
                    atkGot = 3;
                    break;
                case 3:
                    atkGot = 5;
                    break;
            }
        }

        defGot = -atkGot * 2;
    }

    /// <summary>
    /// Tells every living defender aimed at this attacker that its target died, except assist-type
    /// AI.
    /// </summary>
    public void OnOffenseTroopsDead(int guid)
    {
        for (int i = 0; i < m_DefenseTroops.Count; i++)
        {
            if (m_DefenseTroops[i].gameObject != null && m_DefenseTroops[i].ai.m_TempCitizenData.hp > 0)
            {
                AIDefenseTroops aiDef = m_DefenseTroops[i].gameObject.GetComponent<AIDefenseTroops>();
                if (aiDef != null && aiDef.m_TargetTroops != null && aiDef.m_TargetTroops.m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE && aiDef.m_TargetTroops.m_GUID == guid && aiDef.m_AIType != ENUM_AIType.ENUM_AIType_Assist)
                {
                    aiDef.OnOffenseTroopsDead();
                }
            }
        }
    }

    public DefenseTroops FindDefenseTroops(int GUID)
    {
        for (int i = 0; i < m_DefenseTroops.Count; i++)
        {
            if (m_DefenseTroops[i].guid == GUID)
            {
                return m_DefenseTroops[i];
            }
        }
        return null;
    }

    public AIDefenseTroops FindDefenseTroopsAI(int GUID)
    {
        for (int i = 0; i < m_DefenseTroops.Count; i++)
        {
            if (m_DefenseTroops[i].guid == GUID)
            {
                return m_DefenseTroops[i].gameObject.GetComponent<AIDefenseTroops>();
            }
        }
        return null;
    }

    /// <summary>
    /// The reverse of OnOffenseTroopsDead, with no AI-type exception.
    /// </summary>
    public void OnDefenseTroopsDead(int guid)
    {
        for (int i = 0; i < m_OffenseTroops.Count; i++)
        {
            if (m_OffenseTroops[i].gameObject != null && m_OffenseTroops[i].ai.m_TempCitizenData.hp > 0)
            {
                AIOffenseTroops aiOff = m_OffenseTroops[i].gameObject.GetComponent<AIOffenseTroops>();
                if (aiOff != null && aiOff.m_TargetTroops != null && aiOff.m_TargetTroops.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE && aiOff.m_TargetTroops.m_GUID == guid)
                {
                    aiOff.OnDefenseTroopsDead();
                }
            }
        }
    }

    //-----
    //攻防輪廓
    //-----
    private GameObject m_CombatTileParent;
    /// <summary>
    /// Combat tile objects keyed by GetCombatTileIndex.
    /// </summary>
    private Dictionary<int, GameObject> m_CombatTile;

    /// <summary>
    /// Creates one combat tile for a path-grid cell. It returns false when that index already
    /// exists, so overlapping road blocks in InitializeAStar add each cell only once. The renderer
    /// is hidden unless debug graphics were on when the tile was created.
    /// </summary>
    private bool AddCombatTile(int x, int y)
    {
        //取得index
        int tileIndex = GetCombatTileIndex(x, y);

        if (m_CombatTile.ContainsKey(tileIndex))
            return false;

        //Load Prefab
        GameObject newTile = GameObject.Instantiate(m_TilePrefab);
        newTile.transform.parent = m_CombatTileParent.transform;
        newTile.name = "CombatTile" + tileIndex.ToString();
        newTile.GetComponent<CombatTile>().Init(tileIndex, x, y, false);

        if (m_ShowDebugGraphic == false)
            newTile.GetComponent<Renderer>().enabled = false;
        //加入清單
        m_CombatTile.Add(tileIndex, newTile);
        return true;
    }
    //FindCombatTile
    public GameObject GetCombatTile(int index)
    {
        if (m_CombatTile.ContainsKey(index))
        {
            return m_CombatTile[index];
        }
        return null;
    }
    public GameObject GetCombatTile(int x, int y)
    {
        int index = GetCombatTileIndex(x, y);
        if (m_CombatTile.ContainsKey(index))
        {
            return m_CombatTile[index];
        }
        return null;
    }
    //TileIndexChange
    public int GetCombatTileIndex(int x, int y)
    {
        return x + (int)Project2App.instance.mapManager.MapSizeY() * 2 * y;
    }
    /// <summary>
    /// Centre cell of a tile in the 2x grid. Example: tile 5 gives cell 11. GetTileX reverses it by
    /// halving, so cells 10 and 11 both give tile 5.
    /// </summary>
    public int GetCombatTileX(int x)
    {
        return x * 2 + 1;
    }
    public int GetCombatTileY(int y)
    {
        return y * 2 + 1;
    }
    public int GetTileIndex(int x, int y)
    {
        int tileX = x / 2;
        int tileY = y / 2;

        return (int)Project2App.instance.mapManager.TileIndex((uint)tileX, (uint)tileY);
    }
    public int GetTileX(int x)
    {
        return x / 2;
    }
    public int GetTileY(int y)
    {
        return y / 2;
    }

    //-----
    //神力
    //-----
    private bool m_IsGodPowerCasting;
    private int m_GodPowerCasting;
    private int m_UsedGodPowerCount;
    private List<UsedGodPower> m_UsedGodPower;

    private GPFireStone m_GPFireStone;
    private GPAngelHeal m_GPAngelHeal;
    private GPFreeze m_GPFreeze;

    /// <summary>
    /// Creates the effect for god power 0, 1 or 2, set up with ID (godPowerID + 1) * 10 + level;
    /// for example, power 1 at level 3 gets 23. During replay the cast runs at once with the
    /// recorded key. IDs 3 and 4 create nothing, but still turn on their HUD effects, so the HUD
    /// effect arrays must hold those indices.
    /// </summary>
    public void StartCastGodPower(int godPowerID, int level, ReplayKeyData replayKeyData)
    {
        switch (godPowerID)
        {
            case 0:
                {
                    GPFireStone fireStone = GameObject.Instantiate(Resources.Load("Prefabs/GodPower/GPFireStone") as GameObject).GetComponent<GPFireStone>();
                    fireStone.Init((godPowerID + 1) * 10 + level);
                    m_GPFireStone = fireStone;
                    if (m_IsReplayMode)
                        fireStone.CastGodPower(replayKeyData);
                    break;
                }
            case 1:
                {
                    GPAngelHeal angelHeal = GameObject.Instantiate(Resources.Load("Prefabs/GodPower/GPAngelHeal") as GameObject).GetComponent<GPAngelHeal>();
                    angelHeal.Init((godPowerID + 1) * 10 + level);
                    m_GPAngelHeal = angelHeal;
                    if (m_IsReplayMode)
                        angelHeal.CastGodPower(replayKeyData);
                    break;
                }
            case 2:
                {
                    GPFreeze freeze = GameObject.Instantiate(Resources.Load("Prefabs/GodPower/GPFreeze") as GameObject).GetComponent<GPFreeze>();
                    freeze.Init((godPowerID + 1) * 10 + level);
                    m_GPFreeze = freeze;
                    if (m_IsReplayMode)
                        freeze.CastGodPower(replayKeyData);
                    break;
                }
            case 3:
                break;
            case 4:
                break;
        }

        GUIHUDFight.instance.m_GodPowerUIEffectLeft[godPowerID].SetActive(true);
        GUIHUDFight.instance.m_GodPowerUIEffectRight[godPowerID].SetActive(true);

        // Only a live cast is tracked, so EndCombat can cancel it.
        if (m_IsReplayMode == false)
        {
            m_GodPowerCasting = godPowerID;
            m_IsGodPowerCasting = true;
        }
    }
    /// <summary>
    /// A GUID of -1 ends the cast without counting it. Any other GUID raises its count in
    /// UsedGodPower, or adds it with a count of 1.
    /// </summary>
    public void EndCastGodPower(int godPowerGUID)
    {
        if (godPowerGUID != -1)
        {
            bool isExist = false;

            for (int i = 0; i < UsedGodPower.Count; i++)
            {
                if (UsedGodPower[i].guid == godPowerGUID)
                {
                    UsedGodPower[i].count++;
                    isExist = true;
                    break;
                }
            }

            if (!isExist)
            {
                UsedGodPower newUsedGodPower = new UsedGodPower();
                newUsedGodPower.guid = godPowerGUID;
                newUsedGodPower.count = 1;
                UsedGodPower.Add(newUsedGodPower);
            }
        }
        m_GodPowerCasting = -1;
        m_IsGodPowerCasting = false;
    }

    public bool IsGodPowerCasting()
    {
        return m_IsGodPowerCasting;
    }

    //-----
    //士氣
    //-----
    private int m_EnergyPoint;

    //-----
    //戰術
    //-----
    private bool m_IsTargetingTacticalCasting;
    private int m_TargetingTacticalUseCount;
    private bool m_IsAdvanceTacticalCasting;
    private int m_AdvanceTacticalUseCount;

    /// <summary>
    /// Creates the targeting tactical object and marks it as casting. EndCastTactical later counts
    /// it if it was actually cast, and that count goes into the finish record as tacticalCostA.
    /// </summary>
    public TacticalTargeting StartCastTargetingTactical()
    {
        TacticalTargeting tt = (GameObject.Instantiate(Resources.Load("Prefabs/Tactical/TargetingTactical")) as GameObject).GetComponent<TacticalTargeting>();
        tt.Init();

        m_IsTargetingTacticalCasting = true;

        return tt;
    }
    public TacticalAdvance StartCastAdvanceTactical()
    {
        TacticalAdvance at = (GameObject.Instantiate(Resources.Load("Prefabs/Tactical/AdvanceTactical")) as GameObject).GetComponent<TacticalAdvance>();
        at.Init();

        m_IsAdvanceTacticalCasting = true;

        return at;
    }

    /// <summary>
    /// The targeting flag is checked first, so each call ends at most one tactical. A cancelled
    /// cast, with isCasted false, clears the flag without counting.
    /// </summary>
    public void EndCastTactical(bool isCasted)
    {
        if (m_IsTargetingTacticalCasting)
        {
            if (isCasted)
                m_TargetingTacticalUseCount++;
            m_IsTargetingTacticalCasting = false;
        }
        else if (m_IsAdvanceTacticalCasting)
        {
            if (isCasted)
                m_AdvanceTacticalUseCount++;
            m_IsAdvanceTacticalCasting = false;
        }
    }

    public bool IsTacticalCasting()
    {
        if (m_IsTargetingTacticalCasting || m_IsAdvanceTacticalCasting)
            return true;

        return false;
    }

    //other
    private bool m_IsBattleConfirmExit;
    //---傳送門---
    Portal m_Portal;
    /// <summary>
    /// Child effects of the portal object, switched by SetPortal and PortalOut.
    /// </summary>
    GameObject m_Portal_In;
    GameObject m_Portal_Out;
    //----------------------------A*搜尋-------------------------------------
    AStar m_pAStar;
    /// <summary>
    /// Path from the last successful AStarFindPath. Every search call replaces it.
    /// </summary>
    List<S_Coor<int>> m_AStarPath;
    //---------------------------方向規劃------------------------------------
    List<S_PathNode> m_PathNodes;

    /// <summary>
    /// Moves the portal to tile (x, y) and sets the drop cell where SendTroops places troops: x
    /// becomes 2x, and y becomes 2(y - 1) + 1 = 2y - 1. Example: tile (10,8) drops troops at cell
    /// (20,15). The object sits 48 units above the tile, with z moved by -0.1.
    /// </summary>
    public void SetPortal(int x, int y)
    {
        m_Portal_In.SetActive(true);
        m_Portal_Out.SetActive(false);
        m_Portal.position.x = x;
        m_Portal.position.y = y;
        m_Portal.putPoint.x = GetCombatTileX((int)m_Portal.position.x) - 1;
        m_Portal.putPoint.y = GetCombatTileY((int)m_Portal.position.y - 1);

        GameObject go = Project2App.instance.mapManager.GetTileObject((uint)m_Portal.position.x, (uint)m_Portal.position.y);

        m_Portal.gameObject.transform.position = new Vector3(go.gameObject.transform.position.x, go.gameObject.transform.position.y + 48, go.gameObject.transform.position.z - 0.1f);
    }

    public void PortalOut()
    {
        m_Portal_In.SetActive(false);
        m_Portal_Out.SetActive(true);
    }

    //-----
    //AStar
    //-----
    public void InitializeAStar()
    {
        if (m_pAStar == null)
            m_pAStar = new AStar();

        //路徑地圖部分
        m_pAStar.CreatePathMap((int)Project2App.instance.mapManager.MapSizeX() * PATHMAP_LENGTHSCALE, (int)Project2App.instance.mapManager.MapSizeY() * PATHMAP_LENGTHSCALE);
        m_pAStar.CreateArray();

        foreach (KeyValuePair<int, S_RoadData> Record in m_DefenseSideRoleData.roadData)
        {
            int x = Record.Value.x * PATHMAP_LENGTHSCALE + 1;
            int y = Record.Value.y * PATHMAP_LENGTHSCALE + 1;


            int startx = x - PATHMAP_LENGTHSCALE - 1;
            int starty = y - PATHMAP_LENGTHSCALE - 1;
            int endx = x;
            int endy = y;

            for (int i = startx; i <= endx; ++i)
            {
                for (int k = starty; k <= endy; ++k)
                {
                    m_pAStar.SetPathMap(i, k, 0);
                    AddCombatTile(i, k);
                }
            }
        }
    }

    /// <summary>
    /// Tile-resolution search map used for the nearest-building search and the occupied-zone
    /// display.
    /// </summary>
    BFS m_pBFS;

    /// <summary>
    /// Builds the BFS map from the teleport building, marking roads as type 1 and road-connected
    /// buildings other than teleports and decorations as type 2. With no teleport the map is
    /// neither built nor marked ready. OnBuildingBeDestroy later sets destroyed buildings to type
    /// 0.
    /// </summary>
    public void InitializeBFS()
    {
        if (m_pBFS == null)
            m_pBFS = new BFS();

        S_BuildingData teleport = m_DefenseSideRoleData.GetBuildingData_Teleport();

        if (teleport == null)
            return;

        m_pBFS.CreateMap((int)Project2App.instance.mapManager.MapSizeX(), (int)Project2App.instance.mapManager.MapSizeY(), teleport.x, teleport.y);
        //路徑地圖設置
        foreach (KeyValuePair<int, S_RoadData> Record in m_DefenseSideRoleData.roadData)
        {
            BFSSetTileType(Record.Value.tmpID, Record.Value.x, Record.Value.y, 1);
        }

        //設置建築物佔據
        foreach (KeyValuePair<int, S_BuildingData> buildingData in m_DefenseSideRoleData.buildingData)
        {
            if (buildingData.Value.roadConnect == true)
            {
                S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(buildingData.Value.tmpID);
                if (templete == null)
                    continue;
                if (templete.Type == ENUM_UnitType.ENUM_UnitType_Teleport || templete.Type == ENUM_UnitType.ENUM_UnitType_Deco)
                    continue;

                BFSSetTileType(buildingData.Value.tmpID, buildingData.Value.x, buildingData.Value.y, 2);
            }
        }

        m_pBFS.SetMapReady();
    }

    public void SetAStarStart(int x, int y)
    {
        m_pAStar.SetStart(x, y);
    }
    public void SetAStarTarget(int x, int y)
    {
        m_pAStar.SetTarget(x, y);
    }
    /// <summary>
    /// Searches from start to target with the direction flag on and switches it off on both
    /// outcomes. A FindPath result of 1 means success and stores the path in m_AStarPath. A failure
    /// leaves the previous path in place.
    /// </summary>
    public bool AStarFindPath(int StartX, int StartY, int TargetX, int TargetY)
    {
        m_pAStar.SetDirection(true);
        m_pAStar.SetStart(StartX, StartY);
        m_pAStar.SetTarget(TargetX, TargetY);
        if (m_pAStar.FindPath() == 1)
        {
            m_AStarPath = m_pAStar.GetPath();
            m_pAStar.SetDirection(false);
            return true;
        }
        m_pAStar.SetDirection(false);
        return false;
    }
    public void ClearAStarPath()
    {
        m_AStarPath.Clear();
    }

    public AStar GetAStar()
    {
        return m_pAStar;
    }
    public List<S_Coor<int>> GetAStarPath()
    {
        return m_AStarPath;
    }
    public List<S_PathNode> GetPathNodes()
    {
        return m_PathNodes;
    }

    /// <summary>
    /// Turns the last A* path into path nodes, each carrying the direction to the next node. The
    /// last node gets INVALID_DIR. The path's z coordinate is used as y. Example: (0,0) → (1,0) →
    /// (1,1) gives directions for (1,0) and (0,1), then INVALID_DIR.
    /// </summary>
    public void CalcuDirection()
    {
        if (m_AStarPath == null)
            return;

        m_PathNodes.Clear();

        Vector2 offset;
        S_PathNode addNode = new S_PathNode();

        for (int i = 0; i < m_AStarPath.Count - 1; i++)
        {
            offset.x = m_AStarPath[i + 1].x - m_AStarPath[i].x;
            offset.y = m_AStarPath[i + 1].z - m_AStarPath[i].z;
            addNode.x = m_AStarPath[i].x;
            addNode.y = m_AStarPath[i].z;
            addNode.dir = Project2App.instance.mapManager.Vector2toDirection(offset);

            m_PathNodes.Add(addNode);
        }
        addNode.x = m_AStarPath[m_AStarPath.Count - 1].x;
        addNode.y = m_AStarPath[m_AStarPath.Count - 1].z;
        addNode.dir = eDirection.INVALID_DIR;

        m_PathNodes.Add(addNode);
    }

    /// <summary>
    /// Sets the A* value over a building's footprint in the 2x grid, anchored at its max corner.
    /// Example: SpaceX 2 at iX 20 covers cells 17..20.
    /// </summary>
    public void UpdateAStarMapData(int iTmpID, int iX, int iY, short Val)
    {
        S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(iTmpID);
        if (templete == null)
            return;

        int startx = iX - (templete.SpaceX * PATHMAP_LENGTHSCALE - 1);
        int starty = iY - (templete.SpaceY * PATHMAP_LENGTHSCALE - 1);
        int endx = iX;
        int endy = iY;

        for (int i = startx; i <= endx; i++)
        {
            for (int k = starty; k <= endy; k++)
            {
                m_pAStar.SetPathMap(i, k, Val);
            }
        }
    }

    /// <summary>
    /// Same footprint rule at tile resolution: cells posX-(SpaceX-1)..posX by posY-(SpaceY-1)..posY
    /// all get the given BFS type.
    /// </summary>
    public void BFSSetTileType(int tmpID, int posX, int posY, int type)
    {
        S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(tmpID);
        if (templete == null)
            return;

        int startx = posX - (templete.SpaceX - 1);
        int starty = posY - (templete.SpaceY - 1);
        int endx = posX;
        int endy = posY;

        for (int i = startx; i <= endx; i++)
        {
            for (int k = starty; k <= endy; k++)
            {
                m_pBFS.SetTileType(i, k, type);
            }
        }
    }

    /// <summary>
    /// Converts a combat cell to its tile, lets the BFS find the nearest tile of either unit type,
    /// and returns the GUID of the building whose footprint holds that tile. The BFS result goes
    /// out as distance. A result of 0 or less returns -1. The inner break ends only the inner loop,
    /// so if several footprints hold the tile, the last one enumerated wins.
    /// </summary>
    public int FindNearestBuilding_BFS(int posX, int posY, ENUM_UnitType unitType1, ENUM_UnitType unitType2, ref int distance)
    {
        int x = GetTileX(posX);
        int y = GetTileY(posY);

        m_pBFS.SetStartPoint(x, y);

        int targetX = -1;
        int targetY = -1;
        int ret = m_pBFS.FindTarget(ref targetX, ref targetY, unitType1, unitType2);
        distance = ret;

        if (ret <= 0)
            return -1;

        int result = -1;

        foreach (KeyValuePair<int, S_BuildingData> record in m_DefenseSideRoleData.buildingData)
        {
            S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(record.Value.tmpID);
            if (templete == null)
                continue;

            int startx = record.Value.x - (templete.SpaceX - 1);
            int starty = record.Value.y - (templete.SpaceY - 1);
            int endx = record.Value.x;
            int endy = record.Value.y;

            for (int i = startx; i <= endx; i++)
            {
                for (int k = starty; k <= endy; k++)
                {
                    if (i == targetX && k == targetY)
                    {
                        result = record.Value.guid;
                        break;
                    }
                }
            }
        }

        return result;
    }

    public delegate void FindNearestCombatTile_CB(int nearestCombatTile, int nearestBuilding);
    /// <summary>
    /// Finds the free cell next to a building that has the shortest A* path from the start, with
    /// ties going to the smaller straight-line distance, and passes its index and the building GUID
    /// to the callback. The range is set to 1, so the search covers one ring of cells around the
    /// footprint. It has no yield before the end, so the whole search runs in one step. Each trial
    /// overwrites m_AStarPath, which afterwards holds the last path tried, not the chosen one.
    /// </summary>
    public IEnumerator FindNearestCombatTile_CR(int buildingGUID, int attackRange, int startX, int startY, FindNearestCombatTile_CB pCB)
    {
        attackRange = 1;
        //如果在目標範圍內，則不可走度來判斷可否走到目標，所以先判斷
        List<Vector2> isInRange = new List<Vector2>();

        int result = -1;

        S_BuildingData buildingData = m_DefenseSideRoleData.buildingData[buildingGUID];
        if (buildingData == null)
            yield break;
        S_Unit_Tmp template = GameDataDB.UnitDB.GetData(buildingData.tmpID);
        if (template == null)
            yield break;

        int nearest = 999999;
        int nearestTileX = -1;
        int nearestTileY = -1;

        int leftTopX = GetCombatTileX(buildingData.x);
        int leftTopY = GetCombatTileY(buildingData.y);

        int sizeX = template.SpaceX * PATHMAP_LENGTHSCALE;
        int sizeY = template.SpaceY * PATHMAP_LENGTHSCALE;

        // The footprint's top cell is 2x+1 and the scan runs from one cell beyond it down to one
        // cell before the footprint. Example: a 2 by 2 tile building at x 5 has sizeX 4 and scans
        // i = 12 down to 7, so cells 8..11 are covered plus 12 and 7. Only walkable cells (value
        // 0) at non-negative indices are tried.
        for (int i = leftTopX + attackRange; i >= leftTopX + attackRange - (sizeX + attackRange * 2) + 1; --i)
        {
            for (int k = leftTopY + attackRange; k >= leftTopY + attackRange - (sizeY + attackRange * 2) + 1; --k)
            {
                if (i >= 0 && k >= 0 && m_pAStar.GetPathMap(i, k) == 0)
                {
                    // Cells already marked occupied are kept as a fallback and only tried when no
                    // free cell can be reached.
                    if (GetCombatTile(i, k).GetComponent<CombatTile>().occupy == true)
                    {
                        isInRange.Add(new Vector2(i, k));
                    }
                    else
                    {
                        if (AStarFindPath(startX, startY, i, k))
                        {
                            if (m_AStarPath.Count - 1 == nearest)
                            {
                                Vector2 p0;
                                p0.x = startX;
                                p0.y = startY;
                                Vector2 p1;
                                p1.x = i;
                                p1.y = k;
                                Vector2 p2;
                                p2.x = nearestTileX;
                                p2.y = nearestTileY;

                                var dis01 = Vector2.Distance(p0, p1);
                                var dis02 = Vector2.Distance(p0, p2);

                                if (dis01 < dis02)
                                {
                                    nearest = m_AStarPath.Count - 1;
                                    nearestTileX = i;
                                    nearestTileY = k;
                                }
                            }
                            else if (m_AStarPath.Count - 1 < nearest)
                            {
                                nearest = m_AStarPath.Count - 1;
                                nearestTileX = i;
                                nearestTileY = k;
                            }
                        }
                    }
                }
            }
        }
        result = GetCombatTileIndex(nearestTileX, nearestTileY);

        // A result below -1 means no free cell was found, because (-1,-1) maps to a negative
        // index. The occupied cells are then tried with the same shortest-path and tie-break
        // rules.
        if (result < -1)
        {
            nearest = 999999;
            for (int i = 0; i < isInRange.Count; i++)
            {
                if (AStarFindPath(startX, startY, (int)isInRange[i].x, (int)isInRange[i].y))
                {
                    if (m_AStarPath.Count - 1 == nearest)
                    {
                        Vector2 p0;
                        p0.x = startX;
                        p0.y = startY;
                        Vector2 p1;
                        p1.x = (int)isInRange[i].x;
                        p1.y = (int)isInRange[i].y;
                        Vector2 p2;
                        p2.x = nearestTileX;
                        p2.y = nearestTileY;

                        var dis01 = Vector2.Distance(p0, p1);
                        var dis02 = Vector2.Distance(p0, p2);
                        if (dis01 < dis02)
                        {
                            nearest = m_AStarPath.Count - 1;
                            nearestTileX = (int)isInRange[i].x;
                            nearestTileY = (int)isInRange[i].y;
                        }
                    }
                    else if (m_AStarPath.Count - 1 < nearest)
                    {
                        nearest = m_AStarPath.Count - 1;
                        nearestTileX = (int)isInRange[i].x;
                        nearestTileY = (int)isInRange[i].y;
                    }

                    result = GetCombatTileIndex(nearestTileX, nearestTileY);
                }
            }
        }

        pCB(result, buildingGUID);
        yield break;
    }

    /// <summary>
    /// Same search as FindNearestCombatTile_CR, returned directly and without setting occupied
    /// cells aside. When nothing is reachable it logs a warning and returns an index below -1.
    /// </summary>
    public int FindNearestCombatTile(int buildingGUID, int attackRange, int startX, int startY)
    {
        attackRange = 1;

        int result = -1;

        S_BuildingData buildingData = m_DefenseSideRoleData.buildingData[buildingGUID];
        if (buildingData == null)
            return result;
        S_Unit_Tmp template = GameDataDB.UnitDB.GetData(buildingData.tmpID);
        if (template == null)
            return result;

        int nearest = 999999;
        int nearestTileX = -1;
        int nearestTileY = -1;

        int leftTopX = GetCombatTileX(buildingData.x);
        int leftTopY = GetCombatTileY(buildingData.y);

        int sizeX = template.SpaceX * PATHMAP_LENGTHSCALE;
        int sizeY = template.SpaceY * PATHMAP_LENGTHSCALE;

        for (int i = leftTopX + attackRange; i >= leftTopX + attackRange - (sizeX + attackRange * 2) + 1; --i)
        {
            for (int k = leftTopY + attackRange; k >= leftTopY + attackRange - (sizeY + attackRange * 2) + 1; --k)
            {
                if (i >= 0 && k >= 0 && m_pAStar.GetPathMap(i, k) == 0)
                {
                    if (AStarFindPath(startX, startY, i, k))
                    {
                        if (m_AStarPath.Count - 1 == nearest)
                        {
                            Vector2 p0;
                            p0.x = startX;
                            p0.y = startY;
                            Vector2 p1;
                            p1.x = i;
                            p1.y = k;
                            Vector2 p2;
                            p2.x = nearestTileX;
                            p2.y = nearestTileY;

                            var dis01 = Vector2.Distance(p0, p1);
                            var dis02 = Vector2.Distance(p0, p2);

                            if (dis01 < dis02)
                            {
                                nearest = m_AStarPath.Count - 1;
                                nearestTileX = i;
                                nearestTileY = k;
                            }
                        }
                        else if (m_AStarPath.Count - 1 < nearest)
                        {
                            nearest = m_AStarPath.Count - 1;
                            nearestTileX = i;
                            nearestTileY = k;
                        }
                    }
                }
            }
        }
        result = GetCombatTileIndex(nearestTileX, nearestTileY);

        if (result < -1)
        {
            Debug.LogWarning("FindNearestCombatTile return < -1!! nearestTileX: " + nearestTileX + "nearestTileY" + nearestTileY);
        }

        return result;
    }

    //-----
    //重播
    //-----
    public void SaveReplayData()
    {
        m_ReplayData.defenseSideRoadData = new List<S_RoadData>();
        foreach (KeyValuePair<int, S_RoadData> record in m_DefenseSideRoleData.roadData)
        {
            m_ReplayData.defenseSideRoadData.Add(record.Value);
        }

        m_ReplayData.defenseSideBuildingData = new List<S_BuildingData>();
        foreach (KeyValuePair<int, S_BuildingData> record in m_DefenseSideRoleData.buildingData)
        {
            if (record.Value.state == ENUM_BuildingState.ENUM_BuildingState_Destroyed)
                record.Value.state = ENUM_BuildingState.ENUM_BuildingState_Normal;
            m_ReplayData.defenseSideBuildingData.Add(record.Value);
        }

        m_ReplayData.defenseSideTrapData = new List<S_TrapData>();
        foreach (KeyValuePair<int, S_TrapData> record in m_DefenseSideRoleData.trapData)
        {
            m_ReplayData.defenseSideTrapData.Add(record.Value);
        }

        m_ReplayData.defenseSideCitizenData = new List<S_CitizenData>();
        foreach (KeyValuePair<int, S_CitizenData> record in m_DefenseSideRoleData.citizenData)
        {
            m_ReplayData.defenseSideCitizenData.Add(record.Value);
        }

        m_ReplayData.defenseSideBuildingCombatData = new List<S_BuildingCombatData>();
        foreach (KeyValuePair<int, S_BuildingCombatData> record in m_BuildingCombatData)
        {
            m_ReplayData.defenseSideBuildingCombatData.Add(record.Value);
        }

        m_ReplayData.offenseSideBaseRoleData = Project2App.instance.roleSystem.GetRoleData().baseRoleData;
        m_ReplayData.offenseSideBarrackData = Project2App.instance.roleSystem.GetRoleData().barrackData;
        // In a challenge event the troops came from the defender's barrack, so that barrack is
        // recorded instead of the player's.
        if (m_EventTemplete != null && m_EventTemplete.IsChallenge == 1)
            m_ReplayData.offenseSideBarrackData = Project2App.instance.combatManager.DefenseSideRoleData.barrackData;

        m_ReplayData.offenseSideCitizenData = new List<S_CitizenData>();
        foreach (KeyValuePair<int, S_CitizenData> record in Project2App.instance.roleSystem.GetRoleData().citizenData)
        {
            m_ReplayData.offenseSideCitizenData.Add(record.Value);
        }

        m_ReplayData.offenseSideDefaultEnergyPoint = Project2App.instance.roleSystem.GetRoleData().GetCombatInitialEnergy();
        m_ReplayData.replayKeyData = m_ReplayKeyData;
    }

    public void CreateReplayData()
    {
        m_ReplayData = new ReplayData();
    }

    /// <summary>
    /// Reads a replay from replay.dat under Application.dataPath. DTD processing is prohibited and
    /// no XML resolver is set, so external entities are not resolved. File.Open throws if the file
    /// is missing.
    /// </summary>
    public void LoadReplayData()
    {
        m_ReplayData = new ReplayData();
        FileStream stream = File.Open(Application.dataPath + "/replay.dat", FileMode.Open);
        XmlSerializer serializer = new XmlSerializer(typeof(ReplayData));
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.DtdProcessing = DtdProcessing.Prohibit;
        settings.XmlResolver = null;
        using (XmlReader reader = XmlReader.Create(stream, settings))
        {
            m_ReplayData = (ReplayData)serializer.Deserialize(reader);
        }
        // The reader does not close the stream it was given, so it is closed here.
        stream.Close();
    }

    /// <summary>
    /// Starts playback of m_ReplayData. It builds a new combat record, runs InitCombatData in
    /// replay mode, rebuilds the defender's roads, buildings, traps, citizens and loot table and
    /// the attacker's citizens from the saved lists, sets replay mode, and moves to the combat
    /// scene. m_ReplayPracticeFlag and the two role DB IDs must be set beforehand.
    /// </summary>
    public void Replay(bool isOpenningBattle, bool bIsEventChallenge = false)
    {
        if (isOpenningBattle)
            ZalleNo.Log(MsgLv.ENUM_Combat, "開始播放開場戰鬥.");
        else
            ZalleNo.Log(MsgLv.ENUM_Combat, "開始重播.");

        S_CombatData combatData = new S_CombatData();
        if (bIsEventChallenge)
            combatData.combatMode = ENUM_CombatSysType.ENUM_CombatSys_Event;
        combatData.resGold = m_ReplayData.pvpPrepareCombatResult.iResGold;
        combatData.resSP = m_ReplayData.pvpPrepareCombatResult.iResSP;
        if (m_ReplayPracticeFlag)
            combatData.mode = ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice;

        InitCombatData(combatData, true);

        //防守方資料
        m_DefenseSideRoleData.baseRoleData = m_ReplayData.defenseSideBaseRoleData;

        // Rebuilds the dictionaries in place from the saved lists. Trap and citizen lists may be
        // null in saved data and are skipped; roads, buildings and loot entries are expected.
        m_DefenseSideRoleData.roadData.Clear();
        for (int i = 0; i < m_ReplayData.defenseSideRoadData.Count; i++)
        {
            m_DefenseSideRoleData.roadData.Add(m_ReplayData.defenseSideRoadData[i].guid, m_ReplayData.defenseSideRoadData[i]);
        }

        m_DefenseSideRoleData.buildingData.Clear();
        for (int i = 0; i < m_ReplayData.defenseSideBuildingData.Count; i++)
        {
            S_BuildingData buildingData = m_ReplayData.defenseSideBuildingData[i];
            m_DefenseSideRoleData.buildingData.Add(buildingData.guid, buildingData);

            S_TempBuildingData temp = new S_TempBuildingData();
            temp.buildAttr = new S_BuildAttr();
            temp.buildAttr.table = new S_BuildAttr_Table();
            temp.buildAttr.final = new S_BuildAttr_Final();
            m_DefenseSideRoleData.tempBuildingData.Add(buildingData.guid, temp);
            m_DefenseSideRoleData.SetBuildAttr(buildingData.guid);
        }

        m_DefenseSideRoleData.trapData.Clear();
        if (m_ReplayData.defenseSideTrapData != null)
        {
            for (int i = 0; i < m_ReplayData.defenseSideTrapData.Count; i++)
            {
                m_DefenseSideRoleData.trapData.Add(m_ReplayData.defenseSideTrapData[i].guid, m_ReplayData.defenseSideTrapData[i]);
            }
        }

        m_DefenseSideRoleData.citizenData.Clear();
        if (m_ReplayData.defenseSideCitizenData != null)
        {
            for (int i = 0; i < m_ReplayData.defenseSideCitizenData.Count; i++)
            {
                S_CitizenData citizenData = m_ReplayData.defenseSideCitizenData[i];
                m_DefenseSideRoleData.citizenData.Add(citizenData.guid, citizenData);

                S_TempCitizenData temp = new S_TempCitizenData();
                temp.citizenAttr = new S_CharAttr();
                temp.citizenAttr.table = new S_CharAttr_Table();
                temp.citizenAttr.final = new S_CharAttr_Final();
                m_DefenseSideRoleData.tempCitizenData.Add(citizenData.guid, temp);
                m_DefenseSideRoleData.SetCitizenAttr(citizenData.guid, true);
            }
        }

        m_BuildingCombatData.Clear();
        for (int i = 0; i < m_ReplayData.defenseSideBuildingCombatData.Count; i++)
        {
            S_BuildingCombatData buildingCombatData = m_ReplayData.defenseSideBuildingCombatData[i];
            S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(m_DefenseSideRoleData.buildingData[buildingCombatData.guid].tmpID);
            // HP is reset to the template maximum because the saved entries hold HP from the end
            // of the recorded fight.
            buildingCombatData.hp = templete.Attr.MaxHP;

            if (m_ReplayPracticeFlag)
            {
                buildingCombatData.resGold = 0;
                buildingCombatData.resSP = 0;
                buildingCombatData.atkBonus = 0;
            }

            // Applies the loss ratio from InitCombatData, with 0 and 1 meaning no change,
            // truncated per building.
            if (m_CombatData.defAtkGoldResRatio != 0 && m_CombatData.defAtkGoldResRatio != 1)
                buildingCombatData.resGold = (int)(buildingCombatData.resGold * m_CombatData.defAtkGoldResRatio);
            if (m_CombatData.defAtkSPResRatio != 0 && m_CombatData.defAtkSPResRatio != 1)
                buildingCombatData.resSP = (int)(buildingCombatData.resSP * m_CombatData.defAtkSPResRatio);

            m_BuildingCombatData.Add(buildingCombatData.guid, buildingCombatData);

            if (buildingCombatData.atkBonus == 1)
                m_TotalAttackBonus.type1++;
            else if (buildingCombatData.atkBonus == 2)
                m_TotalAttackBonus.type2++;
            else if (buildingCombatData.atkBonus == 3)
                m_TotalAttackBonus.type3++;
        }

        //誤差補到主堡
        if (m_CombatData.defAtkGoldResRatio != 1)
        {
            int totalGold = 0;
            foreach (KeyValuePair<int, S_BuildingCombatData> record in m_BuildingCombatData)
            {
                totalGold += record.Value.resGold;
            }
            m_BuildingCombatData[0].resGold += m_CombatData.resGold - totalGold;
        }
        if (m_CombatData.defAtkSPResRatio != 1)
        {
            int totalSP = 0;
            foreach (KeyValuePair<int, S_BuildingCombatData> record in m_BuildingCombatData)
            {
                totalSP += record.Value.resSP;
            }
            m_BuildingCombatData[0].resSP += m_CombatData.resSP - totalSP;
        }

        m_DefenseSideRoleData.SetAllCitizenAttr(true);

        //進攻方資料
        m_OffenseSideRoleData = new C_RoleDataEx();
        m_OffenseSideRoleData.baseRoleData = m_ReplayData.offenseSideBaseRoleData;
        m_OffenseSideRoleData.barrackData = m_ReplayData.offenseSideBarrackData;
        m_OffenseSideRoleData.citizenData.Clear();
        for (int i = 0; i < m_ReplayData.offenseSideCitizenData.Count; i++)
        {
            S_CitizenData citizenData = m_ReplayData.offenseSideCitizenData[i];
            m_OffenseSideRoleData.citizenData.Add(citizenData.guid, citizenData);

            S_TempCitizenData temp = new S_TempCitizenData();
            temp.citizenAttr = new S_CharAttr();
            temp.citizenAttr.table = new S_CharAttr_Table();
            temp.citizenAttr.final = new S_CharAttr_Final();
            m_OffenseSideRoleData.tempCitizenData.Add(citizenData.guid, temp);
            m_OffenseSideRoleData.SetCitizenAttr(citizenData.guid, false);
        }
        m_OffenseSideRoleData.SetAllCitizenAttr(false);

        // For the opening battle the barrack is rebuilt from the saved citizens in ascending GUID
        // order, and the remaining slots stay -1. Example: GUIDs 7, 2 and 5 fill slots 0–2 with 2,
        // 5 and 7.
        if (isOpenningBattle)
        {
            List<int> citizenGUIDs = new List<int>();
            for (int i = 0; i < m_ReplayData.offenseSideCitizenData.Count; i++)
            {
                citizenGUIDs.Add(m_ReplayData.offenseSideCitizenData[i].guid);
            }
            citizenGUIDs.Sort();

            m_OffenseSideRoleData.barrackData = new S_BarrackData();
            for (int i = 0; i < 16; i++)
            {
                m_OffenseSideRoleData.barrackData.citizenGUID[i] = -1;
            }
            for (int i = 0; i < citizenGUIDs.Count; i++)
            {
                m_OffenseSideRoleData.barrackData.citizenGUID[i] = citizenGUIDs[i];
            }
        }

        m_ReplayKeyData = m_ReplayData.replayKeyData;
        // Set after InitCombatData, which resets it to false.
        m_IsReplayMode = true;

        if (isOpenningBattle)
            m_CombatData.state = ENUM_CombatState.ENUM_CombatState_OpenningBattle;

        Project2App.instance.TransferToCombatScene();
    }

    /// <summary>
    /// Returns the stored element, so the caller can add targets to it later.
    /// </summary>
    public ReplayKeyData AddReplayKeyData(ReplayKeyData replayKeyData)
    {
        m_ReplayKeyData.Add(replayKeyData);
        return m_ReplayKeyData[m_ReplayKeyData.Count - 1];
    }

    /// <summary>
    /// Sends the key list held in m_ReplayData, so SaveReplayData must have run first.
    /// </summary>
    public void SendReplayKeyData(string combatDBID, int iIsChallenge = 0, int iEventTmpGUID = -1)
    {
        JsonSlot_Combat.ReplayKeyData(combatDBID, m_ReplayData.replayKeyData, iIsChallenge, iEventTmpGUID);
    }

    /// <summary>
    /// Replaces the targets of the first key whose time and GUID match exactly. The float time must
    /// be the same value stored when the key was recorded. No match does nothing.
    /// </summary>
    public void AssignTargetsToReplayKeyData(float time, List<int> targets, int guid)
    {
        for (int i = 0; i < m_ReplayKeyData.Count; i++)
        {
            if (m_ReplayKeyData[i].time == time && m_ReplayKeyData[i].guid == guid)
            {
                m_ReplayKeyData[i].targets.Clear();
                for (int j = 0; j < targets.Count; j++)
                {
                    m_ReplayKeyData[i].targets.Add(targets[j]);
                }
                return;
            }
        }
    }

    public bool IsPractiseMode()
    {
        if (m_CombatData != null && m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
            return true;

        return false;
    }

    /// <summary>
    /// Writes the current replay as XML to OpenningBattle.dat under Application.dataPath.
    /// LoadOpenningBattleData reads a Resources asset named OpenningBattle, so the file must be
    /// placed in a Resources folder to be loaded.
    /// </summary>
    public void SaveReplayToOpenningBattle()
    {
        FileStream stream = File.Create(Application.dataPath + "/OpenningBattle.dat");
        XmlSerializer serializer = new XmlSerializer(typeof(ReplayData));
        serializer.Serialize(stream, m_ReplayData);
        stream.Close();
    }

    public void LoadOpenningBattleData()
    {
        m_ReplayData = new ReplayData();
        TextAsset textAsset = (TextAsset)Resources.Load("OpenningBattle", typeof(TextAsset));
        StringReader stringReader = new StringReader(textAsset.text);
        XmlSerializer serializer = new XmlSerializer(typeof(ReplayData));
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.DtdProcessing = DtdProcessing.Prohibit;
        settings.XmlResolver = null;
        using (XmlReader reader = XmlReader.Create(stringReader, settings))
        {
            m_ReplayData = (ReplayData)serializer.Deserialize(reader);
        }
    }

    //預先建立進攻方角色
    public void PreCreateOffenseSideCitizen()
    {
        if (m_IsReplayMode)
        {
            foreach (KeyValuePair<int, S_CitizenData> record in m_OffenseSideRoleData.citizenData)
            {
                S_Citizen_Tmp templete = GameDataDB.CitizenDB.GetData(record.Value.tmpID);
                if (templete == null)
                    return;

                GameObject troopPrefab = m_PreLoadedCitizenPrefab["A_" + templete.ResID];
                if (troopPrefab == null)
                {
                    Debug.LogWarning("找不到居民prefab: A_" + templete.ResID);
                    return;
                }

                GameObject troop = GameObject.Instantiate(troopPrefab);
                troop.name = "OffenseTroops" + record.Value.guid.ToString();
                troop.tag = "OffenseSide";
                troop.GetComponent<Renderer>().enabled = false;
                // Dictionary.Add throws on a GUID already present, so this runs once per battle,
                // with EndCombat discarding the dictionary.
                m_OffenseTroopsGameObject.Add(record.Value.guid, troop);
            }
        }
        else if (!m_UsePveBarrackFlag)
        {
            for (int i = 0; i < 16; i++)
            {
                if (m_OffenseSideRoleData.barrackData.citizenGUID[i] >= 0)
                {
                    S_CitizenData citizenData = m_OffenseSideRoleData.citizenData[m_OffenseSideRoleData.barrackData.citizenGUID[i]];
                    if (citizenData == null)
                        return;
                    S_Citizen_Tmp citizenTempData = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
                    if (citizenTempData == null)
                        return;

                    GameObject troopPrefab = m_PreLoadedCitizenPrefab["A_" + citizenTempData.ResID];
                    if (troopPrefab == null)
                    {
                        Debug.LogWarning("找不到居民prefab: A_" + citizenTempData.ResID);
                        return;
                    }

                    GameObject troop = GameObject.Instantiate(troopPrefab);
                    troop.name = "OffenseTroops" + citizenData.guid.ToString();
                    troop.tag = "OffenseSide";
                    troop.GetComponent<Renderer>().enabled = false;
                    m_OffenseTroopsGameObject.Add(citizenData.guid, troop);
                }
            }

            if (m_OffenseSideRoleData.mercenaryIn.Count > 0)
            {
                foreach (KeyValuePair<int, S_MercenaryIn> mercenary in m_OffenseSideRoleData.mercenaryIn)
                {
                    S_Citizen_Tmp citizenTempData = GameDataDB.CitizenDB.GetData(mercenary.Value.tmpID);
                    if (citizenTempData == null)
                        return;

                    GameObject troopPrefab = m_PreLoadedCitizenPrefab["A_" + citizenTempData.ResID];
                    if (troopPrefab == null)
                    {
                        Debug.LogWarning("找不到居民prefab: A_" + citizenTempData.ResID);
                        return;
                    }

                    GameObject troop = GameObject.Instantiate(troopPrefab);
                    int mercenaryGUID = mercenary.Key + 1000;
                    troop.name = "OffenseTroops" + mercenaryGUID.ToString();
                    troop.tag = "OffenseSide";
                    troop.GetComponent<Renderer>().enabled = false;
                    m_OffenseTroopsGameObject.Add(mercenaryGUID, troop);
                }
            }
        }
        else
        {
            for (int i = 0; i < 16; i++)
            {
                if (m_DefenseSideRoleData.barrackData.citizenGUID[i] >= 0)
                {
                    S_CitizenData citizenData = m_DefenseSideRoleData.citizenData[m_DefenseSideRoleData.barrackData.citizenGUID[i]];
                    if (citizenData == null)
                        return;
                    S_Citizen_Tmp citizenTempData = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
                    if (citizenTempData == null)
                        return;

                    GameObject troopPrefab = m_PreLoadedCitizenPrefab["A_" + citizenTempData.ResID];
                    if (troopPrefab == null)
                    {
                        Debug.LogWarning("找不到居民prefab: A_" + citizenTempData.ResID);
                        return;
                    }

                    GameObject troop = GameObject.Instantiate(troopPrefab);
                    troop.name = "OffenseTroops" + citizenData.guid.ToString();
                    troop.tag = "OffenseSide";
                    troop.GetComponent<Renderer>().enabled = false;
                    m_OffenseTroopsGameObject.Add(citizenData.guid, troop);
                }
            }
        }
    }

    /// <summary>
    /// Drops references to every troop object and nulls the troop lists, so AddTroopsToWaitLine
    /// then does nothing. Cached prefabs are destroyed as assets only when resources come from the
    /// RunTime source; otherwise the cache is just emptied. Initialize or PreLoadAllCitizen(false)
    /// must recreate the cache before the next battle.
    /// </summary>
    public void ReleaseAllCitizenPrefab()
    {
        for (int i = 0; i < m_DefenseTroops.Count; i++)
        {
            m_DefenseTroops[i].gameObject = null;
        }
        m_DefenseTroops.Clear();
        m_DefenseTroops = null;

        for (int i = 0; i < m_OffenseTroops.Count; i++)
        {
            m_OffenseTroops[i].gameObject = null;
        }
        m_OffenseTroops.Clear();
        m_OffenseTroops = null;

        for (int i = 0; i < m_WaitLineTroops.Count; i++)
        {
            m_WaitLineTroops[i].gameObject = null;
        }
        m_WaitLineTroops.Clear();
        m_WaitLineTroops = null;

        foreach (KeyValuePair<string, GameObject> record in m_PreLoadedCitizenPrefab)
        {
            if (C_ResourceControl.NowResourceType == ENUM_ResourceType.RunTime)
                Object.DestroyImmediate(record.Value, true);
        }
        m_PreLoadedCitizenPrefab.Clear();
        m_PreLoadedCitizenPrefab = null;
    }

    //從預覽切換到備戰
    public void SwitchToPrepare()
    {
        m_CombatData.isPreview = false;

        if (m_OffenseSideRoleData.mercenaryIn.Count > 0)
            MercenaryToCitizen();

        if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve)
            InitBuildingCombatData_PVE();

        CreateBuildingList();

        m_CombatData.state = ENUM_CombatState.ENUM_CombatState_BattleConfirm;
        m_CombatData.battleConfirmStartTime = Time.time;
        GUIHUDFight.instance.BeginBattleConfirm();
        Project2App.instance.PlayBGMusicByGUID(10022); //戰鬥曲

        if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve)
            Singleton<GUIUserGuide>.instance.PlayByTypeAndCondition(ENUM_UserGuideType.FirstTimeEnterStage, m_PVETemplete.GetGUID());

        InitRoadCombatData();
        InitPortal();

        m_CombatData.buildingCounter = m_BuildingCombatData.Count;
        m_CombatData.bizCounter = m_CombatData.bizTotal;
        m_CombatData.defCounter = m_CombatData.defTotal;

        Project2App.instance.mapManager.PreloadCombatGameObject();
        PreCreateOffenseSideCitizen();
        PreLoadAllCitizen(true);

        GUIHUDFight.instance.SwitchToPrepare();
        GUIHUDFight.instance.Initialize();
        Project2App.instance.mapManager.DeSelectSelectingUnit();
    }

    /// <summary>
    /// True only for an event whose template has IsChallenge set to 1. Such fights skip the win
    /// quests in NotifyServerEndCombat.
    /// </summary>
    private bool IsEventChallene()
    {
        if (m_EventTemplete == null)
            return false;

        if (m_EventTemplete.IsChallenge == 1)
            return true;

        return false;
    }

    /// <summary>
    /// Protect counts per road GUID, built by InitRoadCombatData and changed by SetRoadProtect.
    /// </summary>
    Dictionary<int, S_RoadCombatData> m_RoadCombatData;
    /// <summary>
    /// Troops already sent, in send order.
    /// </summary>
    List<OffenseTroops> m_OffenseTroops;
    /// <summary>
    /// Queue read from index 0 by SendTroops.
    /// </summary>
    List<OffenseTroops> m_WaitLineTroops;
    /// <summary>
    /// GUIDs queued since the last NotifyServerSendTroops, mercenaries included.
    /// </summary>
    List<int> m_SentTroopsGUIDs;
    List<DefenseTroops> m_DefenseTroops;

    List<Building> m_Buildings;

    /// <summary>
    /// Both send counts go into the finish record as troopCost and gmCost.
    /// </summary>
    int m_SentTroopsCount;
    int m_SentMercenaryCount;

    AttackBonusCount m_GotedAttackBonus;

    bool m_CastleBeDestroy;

    int m_TroopsOffsetCounter;
    private bool m_UsePveBarrackFlag;

    private GameObject m_TilePrefab;

    //---prefab----
    private GameObject m_SendTroopsEffectPrefab;

    /// <summary>
    /// Hidden attacker objects keyed by troop GUID. EndCombat sets this to null, which makes
    /// SendTroops return.
    /// </summary>
    private Dictionary<int, GameObject> m_OffenseTroopsGameObject;

    /// <summary>
    /// Prefab cache keyed by "A_" + ResID, filled by PreCreateCitizenAfterPreload.
    /// </summary>
    private Dictionary<string, GameObject> m_PreLoadedCitizenPrefab;

    public int m_ReplayFlag;
    /// <summary>
    /// Makes Replay build a practice record with all building loot zeroed.
    /// </summary>
    public bool m_ReplayPracticeFlag;
    /// <summary>
    /// DB ID of the combat being replayed. InitCombatData uses it to look up the defender's history
    /// entry.
    /// </summary>
    public ulong m_ReplayCombatDBID;
    public ulong m_RevengeCombatDBID;
    private uint m_RivalLastLogoutTime;
    private bool m_NeedReload;


    private CombatReplayer m_CombatReplayer;

    /// <summary>
    /// Keys recorded in a live battle, or the saved keys during a replay.
    /// </summary>
    List<ReplayKeyData> m_ReplayKeyData;

}
