/*
 * Receives role-synchronisation packets from the game server and writes their contents into the
 * client's role system, the combat replay buffers and some open GUI panels; it also sends a few
 * role-setting requests back. initServerHandler binds each server packet ID to a packet type and a
 * private callback. The callbacks cast the incoming object, copy numbered wire fields into the
 * matching S_ struct arrays, and turn empty time strings into a fixed date before DateTime.Parse.
 * They then forward the result keyed by the packet's role DB ID. When m_ReplayFlag is 1 and the
 * packet's role matches the replay attacker or defender, road, building, deco, citizen, mercenary
 * and trap records go into combatManager.ReplayData instead of the role system. The Done packet
 * closes a sync: for the player's role it sets the game state, updates the loading UI and runs a
 * DBF check, and for a PvP or event defender it builds building combat data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Robot;
using GameFramework;

/// <summary>
/// Handler bound to the application. All incoming work happens in the callbacks registered by
/// initServerHandler, and the static send methods at the end can be called without an instance.
/// </summary>
public class JsonSlot_RoleSync : BaseHandler
{
    /// <summary>
    /// Hands the application to BaseHandler and keeps no state of its own. Every callback reaches
    /// the role system, combat manager and GUI through the static Project2App.instance rather than
    /// through a field.
    /// </summary>
    public JsonSlot_RoleSync(Project2App gameApplication) : base(gameApplication) { }

    /// <summary>
    /// Each registerServerListener call pairs a packet ID with the concrete type the payload is
    /// read as and the callback that receives it as object. The callback casts it back with as, so
    /// the type given here has to be the one the callback expects, or castObj would be null.
    /// </summary>
    protected override void initServerHandler()
    {
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_OpenID, typeof(JSONPG_StoC_RoleSync_OpenID), _JSONPG_StoC_RoleSync_OpenID);

        // Generic single-field updates: the payload carries an enum type plus an int and a time
        // value, and _JSONPG_StoC_RoleSync_Value chooses the setter from the enum.
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_Value, typeof(JSONPG_StoC_RoleSync_Value), _JSONPG_StoC_RoleSync_Value);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_BaseRoleData, typeof(JSONPG_StoC_RoleSync_BaseRoleData), _JSONPG_StoC_RoleSync_BaseRoleData);

        // Several data kinds are registered as a pair. The _All packet carries a whole fixed-size
        // block, and the plain packet carries an iIndex plus one entry for that position.
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleBarrackData_All, typeof(JSONPG_StoC_RoleSync_RoleBarrackData_All), _JSONPG_StoC_RoleSync_RoleBarrackData_All);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleBarrackData, typeof(JSONPG_StoC_RoleSync_RoleBarrackData), _JSONPG_StoC_RoleSync_RoleBarrackData);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleAchievement_All, typeof(JSONPG_StoC_RoleSync_RoleAchievement_All), _JSONPG_StoC_RoleSync_RoleAchievement_All);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleAchievement, typeof(JSONPG_StoC_RoleSync_RoleAchievement), _JSONPG_StoC_RoleSync_RoleAchievement);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RolePveData_All, typeof(JSONPG_StoC_RoleSync_RolePveData_All), _JSONPG_StoC_RoleSync_RolePveData_All);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RolePveData, typeof(JSONPG_StoC_RoleSync_RolePveData), _JSONPG_StoC_RoleSync_RolePveData);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleEventData_All, typeof(JSONPG_StoC_RoleSync_RoleEventData_All), _JSONPG_StoC_RoleSync_RoleEventData_All);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleEventData, typeof(JSONPG_StoC_RoleSync_RoleEventData), _JSONPG_StoC_RoleSync_RoleEventData);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleLoginBonusData_All, typeof(JSONPG_StoC_RoleSync_RoleLoginBonusData_All), _JSONPG_StoC_RoleSync_RoleLoginBonusData_All);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleSlotBonusData_All, typeof(JSONPG_StoC_RoleSync_RoleSlotBonusData_All), _JSONPG_StoC_RoleSync_RoleSlotBonusData_All);

        // Road, building, deco and citizen packets each carry one record addressed by iIndex, so
        // larger collections are filled one packet at a time.
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleRoadData, typeof(JSONPG_StoC_RoleSync_RoleRoadData), _JSONPG_StoC_RoleSync_RoleRoadData);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleBuildingData, typeof(JSONPG_StoC_RoleSync_RoleBuildingData), _JSONPG_StoC_RoleSync_RoleBuildingData);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleDecoData, typeof(JSONPG_StoC_RoleSync_RoleDecoData), _JSONPG_StoC_RoleSync_RoleDecoData);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleCitizenData, typeof(JSONPG_StoC_RoleSync_RoleCitizenData), _JSONPG_StoC_RoleSync_RoleCitizenData);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleCombatHistory, typeof(JSONPG_StoC_RoleSync_RoleCombatHistory), _JSONPG_StoC_RoleSync_RoleCombatHistory);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleQuestData, typeof(JSONPG_StoC_RoleSync_RoleQuestData), _JSONPG_StoC_RoleSync_RoleQuestData);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleItemData, typeof(JSONPG_StoC_RoleSync_RoleItemData), _JSONPG_StoC_RoleSync_RoleItemData);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RolePveLevelData, typeof(JSONPG_StoC_RoleSync_RolePveLevelData), _JSONPG_StoC_RoleSync_RolePveLevelData);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleGodPower, typeof(JSONPG_StoC_RoleSync_RoleGodPower), _JSONPG_StoC_RoleSync_RoleGodPower);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RolePvpRivalData, typeof(JSONPG_StoC_RoleSync_RolePvpRivalData), _JSONPG_StoC_RoleSync_RolePvpRivalData);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RolePKDefCitizen, typeof(JSONPG_StoC_RoleSync_RolePKDefCitizen), _JSONPG_StoC_RoleSync_RolePKDefCitizen);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleMercenaryIn, typeof(JSONPG_StoC_RoleSync_RoleMercenaryIn), _JSONPG_StoC_RoleSync_RoleMercenaryIn);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleMailData, typeof(JSONPG_StoC_RoleSync_RoleMailData), _JSONPG_StoC_RoleSync_RoleMailData);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleFriendData, typeof(JSONPG_StoC_RoleSync_RoleFriendData), _JSONPG_StoC_RoleSync_RoleFriendData);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleTrapData, typeof(JSONPG_StoC_RoleSync_RoleTrapData), _JSONPG_StoC_RoleSync_RoleTrapData);

        // The Done handler reads the account name, role name and level from role data that the
        // earlier packets in this list fill in.
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_Done, typeof(JSONPG_StoC_RoleSync_Done), _JSONPG_StoC_RoleSync_Done);

        // The remaining listeners handle item mall point notices, daily reset, offline building
        // completion, visitor records and the replies to the request methods at the bottom of the
        // class.
        registerServerListener(PacketID.ENUM_JSONPG_StoC_ReceiveItemMallPoint, typeof(JSONPG_StoC_ReceiveItemMallPoint), _JSONPG_StoC_ReceiveItemMallPoint);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_DailyReset, typeof(JSONPG_StoC_DailyReset), _JSONPG_StoC_DailyReset);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_OfflineBuildingFinish, typeof(JSONPG_StoC_OfflineBuildingFinish), _JSONPG_StoC_OfflineBuildingFinish);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_VisitorData, typeof(JSONPG_StoC_VisitorData), _JSONPG_StoC_VisitorData);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSetValueResult, typeof(JSONPG_StoC_RoleSetValueResult), _JSONPG_StoC_RoleSetValueResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSetStringResult, typeof(JSONPG_StoC_RoleSetStringResult), _JSONPG_StoC_RoleSetStringResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_CheckDBFMD5Result, typeof(JSONPG_StoC_CheckDBFMD5Result), _JSONPG_StoC_CheckDBFMD5Result);

        registerServerListener(PacketID.ENUM_JSONPG_StoC_SetSocialFriendInGameResult, typeof(JSONPG_StoC_SetSocialFriendInGameResult), _JSONPG_StoC_SetSocialFriendInGameResult);
    }

    /// <summary>
    /// Forwards the role's open ID string to the role system unchanged, keyed by the packet's role
    /// DB ID.
    /// </summary>
    void _JSONPG_StoC_RoleSync_OpenID(object data)
    {
        JSONPG_StoC_RoleSync_OpenID castObj = data as JSONPG_StoC_RoleSync_OpenID;

        Project2App.instance.roleSystem.UpdateRoleOpenID(castObj.iRoleDBID, castObj.strOpenID);
    }

    /// <summary>
    /// Dispatches one typed value to its role-system setter. Setters for times and cooldowns take
    /// tValue, and counters, levels and IDs take iValue, so each case reads exactly one of the two
    /// fields and ignores the other.
    /// </summary>
    void _JSONPG_StoC_RoleSync_Value(object data)
    {
        JSONPG_StoC_RoleSync_Value castObj = data as JSONPG_StoC_RoleSync_Value;
        // The switch has no default case, so any emType not listed here is ignored without error.
        // This includes the language, platform, name and country types used by the set-result
        // handlers.
        switch (castObj.emType)
        {
            case ENUM_RoleSyncType.ENUM_RoleSyncType_LastDailyResetTime:
                Project2App.instance.roleSystem.UpdateRoleLastDailyResetTime(castObj.iRoleDBID, castObj.tValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_LastRefreshDailyRTime:
                Project2App.instance.roleSystem.UpdateRoleLastRefreshDailyRTime(castObj.iRoleDBID, castObj.tValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_ProtectEndTime:
                Project2App.instance.roleSystem.UpdateRoleProtectEndTime(castObj.iRoleDBID, castObj.tValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_ProtectCD:
                Project2App.instance.roleSystem.UpdateRoleProtectCD(castObj.iRoleDBID, castObj.tValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_PvpRivalListCD:
                Project2App.instance.roleSystem.UpdateRolePvpRivalListCD(castObj.iRoleDBID, castObj.tValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_RefreshRivalListCount:
                Project2App.instance.roleSystem.UpdateRoleRefreshRivalListCount(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_RefreshRivalListCount_IM:
                Project2App.instance.roleSystem.UpdateRoleRefreshRivalListCount_IM(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_ZoneMsgFreeCount:
                Project2App.instance.roleSystem.UpdateRoleZoneMsgFreeCount(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_JoinGuildCD:
                Project2App.instance.roleSystem.UpdateRoleJoinGuildCD(castObj.iRoleDBID, castObj.tValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_SlotAvailableTime:
                Project2App.instance.roleSystem.UpdateRoleSlotAvailableTime(castObj.iRoleDBID, castObj.tValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_SlotFreeSpinCount:
                Project2App.instance.roleSystem.UpdateRoleSlotFreeSpinCount(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_OptionFlag:
                Project2App.instance.roleSystem.UpdateRoleOptionFlag(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_ItemMallPointP:
                Project2App.instance.roleSystem.UpdateRoleItemMallPointP(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_ItemMallPointPSum:
                Project2App.instance.roleSystem.UpdateRoleItemMallPointPSum(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_ItemMallPointG:
                Project2App.instance.roleSystem.UpdateRoleItemMallPointG(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_ItemMallPointGSum:
                Project2App.instance.roleSystem.UpdateRoleItemMallPointGSum(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_BonusPoint:
                Project2App.instance.roleSystem.UpdateRoleBonusPoint(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_StarChip:
                Project2App.instance.roleSystem.UpdateRoleStarChip(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_Gold:
                // Gold and SP are the only setters in this switch called with a third bool
                // argument, passed as false.
                Project2App.instance.roleSystem.UpdateRoleGold(castObj.iRoleDBID, castObj.iValue, false);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_SP:
                Project2App.instance.roleSystem.UpdateRoleSP(castObj.iRoleDBID, castObj.iValue, false);
                break;

            // The four evolution point types share one call. The enum value itself is forwarded
            // rather than turned into an index here, whereas the base-data handler writes
            // evolutionPoint[0] to [3] directly.
            case ENUM_RoleSyncType.ENUM_RoleSyncType_EvolutionPoint0:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_EvolutionPoint1:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_EvolutionPoint2:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_EvolutionPoint3:
                Project2App.instance.roleSystem.UpdateRoleEvolutionPoint(castObj.iRoleDBID, castObj.emType, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_MapExpandLv:
                Project2App.instance.roleSystem.UpdateRoleMapExpandLv(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GameLv:
                Project2App.instance.roleSystem.UpdateRoleGameLv(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GameExp:
                Project2App.instance.roleSystem.UpdateRoleGameExp(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_PvpLv:
                Project2App.instance.roleSystem.UpdateRolePvpLv(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_PvpExp:
                Project2App.instance.roleSystem.UpdateRolePvpExp(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaLv_IM:
                Project2App.instance.roleSystem.UpdateRoleGachaLv_IM(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaExp_IM:
                Project2App.instance.roleSystem.UpdateRoleGachaExp_IM(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaLv_SP:
                Project2App.instance.roleSystem.UpdateRoleGachaLv_SP(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_ChooseSummonLV:
                Project2App.instance.roleSystem.UpdateChooseSummonLV(castObj.iRoleDBID, castObj.iValue);
                break;
            // The five IM gacha scores, and below them the five SP gacha scores, follow the same
            // pattern: emType is passed through so the setter receives the slot identity.
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaScore_IM_0:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaScore_IM_1:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaScore_IM_2:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaScore_IM_3:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaScore_IM_4:
                Project2App.instance.roleSystem.UpdateRoleGachaScore_IM(castObj.iRoleDBID, castObj.emType, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaScore_SP_0:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaScore_SP_1:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaScore_SP_2:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaScore_SP_3:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaScore_SP_4:
                Project2App.instance.roleSystem.UpdateRoleGachaScore_SP(castObj.iRoleDBID, castObj.emType, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_VisitorGift_Total:
                Project2App.instance.roleSystem.UpdateRoleVisitorGift_Total(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_VisitorGift_IM:
                Project2App.instance.roleSystem.UpdateRoleVisitorGift_IM(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_VisitorEmployTmpID:
                Project2App.instance.roleSystem.UpdateRoleVisitorEmployTmpID(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_ResGoldMax:
                Project2App.instance.roleSystem.UpdateRoleResGoldMax(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_ResSPMax:
                Project2App.instance.roleSystem.UpdateRoleResSPMax(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_TimeCard_TmpID:
                Project2App.instance.roleSystem.UpdateRoleTimeCard_TmpID(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_TimeCard_Progress:
                Project2App.instance.roleSystem.UpdateRoleTimeCard_Progress(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_TimeCard_State:
                Project2App.instance.roleSystem.UpdateRoleTimeCard_State(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_TimeCard_Ninety_TmpID:
                Project2App.instance.roleSystem.UpdateRoleTimeCard_Ninety_TmpID(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_TimeCard_Ninety_Progress:
                Project2App.instance.roleSystem.UpdateRoleTimeCard_Ninety_Progress(castObj.iRoleDBID, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_TimeCard_Ninety_State:
                Project2App.instance.roleSystem.UpdateRoleTimeCard_Ninety_State(castObj.iRoleDBID, castObj.iValue);
                break;
            // The four space-expand sync types all go to UpdateRoleSpaceExpand, translated to the
            // matching ENUM_ResourceMaxType member. The building packet carries the same four
            // castle values in iValue0 to iValue3.
            case ENUM_RoleSyncType.ENUM_RoleSyncType_SpaceExpand_Worker:
                Project2App.instance.roleSystem.UpdateRoleSpaceExpand(castObj.iRoleDBID, ENUM_ResourceMaxType.ENUM_ResourceMax_Worker, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_SpaceExpand_Citizen:
                Project2App.instance.roleSystem.UpdateRoleSpaceExpand(castObj.iRoleDBID, ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_SpaceExpand_Road:
                Project2App.instance.roleSystem.UpdateRoleSpaceExpand(castObj.iRoleDBID, ENUM_ResourceMaxType.ENUM_ResourceMax_Road, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_SpaceExpand_BarrackStarLv:
                Project2App.instance.roleSystem.UpdateRoleSpaceExpand(castObj.iRoleDBID, ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv, castObj.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaNewbieFreeProgress:
                Project2App.instance.roleSystem.UpdateRoleGachaNewbieFreeProgress(castObj.iRoleDBID, castObj.iValue);
                break;
        }
    }

    /// <summary>
    /// Builds a complete S_BaseRoleData from one packet and hands it over in a single call, unlike
    /// the per-field updates of the Value packet.
    /// </summary>
    void _JSONPG_StoC_RoleSync_BaseRoleData(object data)
    {
        JSONPG_StoC_RoleSync_BaseRoleData castObj = data as JSONPG_StoC_RoleSync_BaseRoleData;

        //CheckNull
        if (castObj.CreateTime.Length == 0) { castObj.CreateTime = "1900/01/01"; }
        // Every time field goes through the same guard: an empty string becomes 1900/01/01.
        // DateTime.Parse throws FormatException on an empty string, and that would abort the
        // handler before anything is stored.
        if (castObj.LastLoginTime.Length == 0) { castObj.LastLoginTime = "1900/01/01"; }
        if (castObj.LastLogoutTime.Length == 0) { castObj.LastLogoutTime = "1900/01/01"; }
        if (castObj.LastDailyResetTime.Length == 0) { castObj.LastDailyResetTime = "1900/01/01"; }
        if (castObj.LastRefreshDailyRTime.Length == 0) { castObj.LastRefreshDailyRTime = "1900/01/01"; }
        if (castObj.ProtectEndTime.Length == 0) { castObj.ProtectEndTime = "1900/01/01"; }
        if (castObj.ProtectCD.Length == 0) { castObj.ProtectCD = "1900/01/01"; }
        if (castObj.PvpRivalListCD.Length == 0) { castObj.PvpRivalListCD = "1900/01/01"; }
        if (castObj.JoinGuildCD.Length == 0) { castObj.JoinGuildCD = "1900/01/01"; }



        // Fields are copied one to one. Only the nine time strings are parsed and the option value
        // is unpacked; every other field keeps its wire value.
        S_BaseRoleData data_s = new S_BaseRoleData();
        data_s.roleName = castObj.strRoleName;
        // DateTime.Parse without a format provider reads the string under the current culture, so
        // 1900/01/01 and the server's time strings are interpreted with the device's culture
        // settings.
        data_s.createTime = DateTime.Parse(castObj.CreateTime);
        data_s.lastLoginTime = DateTime.Parse(castObj.LastLoginTime);
        data_s.lastLogoutTime = DateTime.Parse(castObj.LastLogoutTime);
        data_s.lastDailyResetTime = DateTime.Parse(castObj.LastDailyResetTime);
        data_s.lastRefreshDailyRTime = DateTime.Parse(castObj.LastRefreshDailyRTime);
        data_s.protectEndTime = DateTime.Parse(castObj.ProtectEndTime);
        data_s.protectCD = DateTime.Parse(castObj.ProtectCD);
        data_s.pvpRivalListCD = DateTime.Parse(castObj.PvpRivalListCD);
        data_s.refreshRivalListCount = castObj.iRefreshRivalListCount;
        data_s.refreshRivalListCount_IM = castObj.iRefreshRivalListCount_IM;
        data_s.zoneMsgFreeCount = castObj.iZoneMsgFreeCount;
        data_s.joinGuildCD = DateTime.Parse(castObj.JoinGuildCD);
        data_s.guildDBID = castObj.iGuildDBID;
        // iOptionValue is a single int on the wire. FlagConvertor.IntToBit receives
        // data_s.optionFlag by ref and writes the unpacked flags into it.
        FlagConvertor.IntToBit(castObj.iOptionValue, ref data_s.optionFlag);
        data_s.itemMallPointP = castObj.iItemMallPointP;
        data_s.itemMallPointPSum = castObj.iItemMallPointPSum;
        data_s.itemMallPointG = castObj.iItemMallPointG;
        data_s.itemMallPointGSum = castObj.iItemMallPointGSum;
        data_s.bonusPoint = castObj.iBonusPoint;
        data_s.starChip = castObj.iStarChip;
        data_s.gold = castObj.iGold;
        data_s.sp = castObj.iSP;
        // The four numbered evolution point fields go to indices 0 to 3 in field order, matching
        // the EvolutionPoint0 to EvolutionPoint3 sync types.
        data_s.evolutionPoint[0] = castObj.iEvolutionPoint0;
        data_s.evolutionPoint[1] = castObj.iEvolutionPoint1;
        data_s.evolutionPoint[2] = castObj.iEvolutionPoint2;
        data_s.evolutionPoint[3] = castObj.iEvolutionPoint3;
        data_s.mapExpandLv = castObj.iMapExpandLv;
        data_s.gameLv = castObj.iGameLv;
        data_s.gameExp = castObj.iGameExp;
        data_s.pvpLv = castObj.iPvpLv;
        data_s.pvpExp = castObj.iPvpExp;
        data_s.languageType = castObj.emLanguageType;
        data_s.platform = castObj.emPlatform;
        data_s.userGuideFlag1 = castObj.iUserGuideFlag1;
        data_s.userGuideFlag2 = castObj.iUserGuideFlag2;
        data_s.orgFBFriendInGame = castObj.iOrgFBFriendInGame;
        data_s.country = castObj.strCountry;
        data_s.gachaLv_IM = castObj.iGachaLv_IM;
        data_s.gachaExp_IM = castObj.iGachaExp_IM;
        data_s.gachaLv_SP = castObj.iGachaLv_SP;
        data_s.ChooseSummonLV = castObj.iChooseSummonLV;
        // Gacha scores arrive as five IM and five SP fields. Each is stored at index 0 to 4 of its
        // array, so iGachaScore_SP_3 ends up in gachaScore_SP[3].
        data_s.gachaScore_IM[0] = castObj.iGachaScore_IM_0;
        data_s.gachaScore_IM[1] = castObj.iGachaScore_IM_1;
        data_s.gachaScore_IM[2] = castObj.iGachaScore_IM_2;
        data_s.gachaScore_IM[3] = castObj.iGachaScore_IM_3;
        data_s.gachaScore_IM[4] = castObj.iGachaScore_IM_4;
        data_s.gachaScore_SP[0] = castObj.iGachaScore_SP_0;
        data_s.gachaScore_SP[1] = castObj.iGachaScore_SP_1;
        data_s.gachaScore_SP[2] = castObj.iGachaScore_SP_2;
        data_s.gachaScore_SP[3] = castObj.iGachaScore_SP_3;
        data_s.gachaScore_SP[4] = castObj.iGachaScore_SP_4;
        data_s.visitorGift_Total = castObj.iVisitorGift_Total;
        data_s.visitorGift_IM = castObj.iVisitorGift_IM;
        data_s.visitorEmployTmpID = castObj.iVisitorEmployTmpID;
        data_s.resGoldMax = castObj.iResGoldMax;
        data_s.resSPMax = castObj.iResSPMax;
        data_s.castleLv = castObj.iCastleLv;
        data_s.timeCard_TmpID = castObj.iTimeCard_TmpID;
        data_s.timeCard_Progress = castObj.iTimeCard_Progress;
        data_s.timeCard_State = castObj.iTimeCard_State;
        data_s.timeCard_Ninety_TmpID = castObj.iTimeCard_Ninety_TmpID;
        data_s.timeCard_Ninety_Progress = castObj.iTimeCard_Ninety_Progress;
        data_s.timeCard_Ninety_State = castObj.iTimeCard_Ninety_State;

        // The role system receives the finished struct first. CheckRolePlatform then runs with the
        // platform value copied from the same packet.
        Project2App.instance.roleSystem.UpdateBaseRoleData(castObj.iRoleDBID, data_s);

        Project2App.instance.roleSystem.CheckRolePlatform(data_s.platform);
    }

    /// <summary>
    /// Copies the sixteen numbered citizen GUID fields into citizenGUID[0] to [15] and passes the
    /// block as a whole. The single-slot handler below changes one of these positions.
    /// </summary>
    void _JSONPG_StoC_RoleSync_RoleBarrackData_All(object data)
    {
        JSONPG_StoC_RoleSync_RoleBarrackData_All castObj = data as JSONPG_StoC_RoleSync_RoleBarrackData_All;
        S_BarrackData data_s = new S_BarrackData();
        data_s.citizenGUID[0] = castObj.iCitizenGUID_0;
        data_s.citizenGUID[1] = castObj.iCitizenGUID_1;
        data_s.citizenGUID[2] = castObj.iCitizenGUID_2;
        data_s.citizenGUID[3] = castObj.iCitizenGUID_3;
        data_s.citizenGUID[4] = castObj.iCitizenGUID_4;
        data_s.citizenGUID[5] = castObj.iCitizenGUID_5;
        data_s.citizenGUID[6] = castObj.iCitizenGUID_6;
        data_s.citizenGUID[7] = castObj.iCitizenGUID_7;
        data_s.citizenGUID[8] = castObj.iCitizenGUID_8;
        data_s.citizenGUID[9] = castObj.iCitizenGUID_9;
        data_s.citizenGUID[10] = castObj.iCitizenGUID_10;
        data_s.citizenGUID[11] = castObj.iCitizenGUID_11;
        data_s.citizenGUID[12] = castObj.iCitizenGUID_12;
        data_s.citizenGUID[13] = castObj.iCitizenGUID_13;
        data_s.citizenGUID[14] = castObj.iCitizenGUID_14;
        data_s.citizenGUID[15] = castObj.iCitizenGUID_15;

        Project2App.instance.roleSystem.UpdateRoleBarrackData(castObj.iRoleDBID, data_s);
    }

    /// <summary>
    /// Updates only barrack position iIndex with one citizen GUID. It is the counterpart of the
    /// sixteen-slot _All handler.
    /// </summary>
    void _JSONPG_StoC_RoleSync_RoleBarrackData(object data)
    {
        JSONPG_StoC_RoleSync_RoleBarrackData castObj = data as JSONPG_StoC_RoleSync_RoleBarrackData;

        Project2App.instance.roleSystem.UpdateRoleBarrackDataByPos(castObj.iRoleDBID, castObj.iIndex, castObj.iCitizenGUID);
    }

    void _JSONPG_StoC_RoleSync_RoleAchievement_All(object data)
    {
        JSONPG_StoC_RoleSync_RoleAchievement_All castObj = data as JSONPG_StoC_RoleSync_RoleAchievement_All;
        // Each of the twenty achievements has three wire values copied into three parallel arrays
        // at the same index. For example, entry 7 becomes rewardStage[7], finishStage[7] and
        // value[7], so the arrays must stay aligned by index.
        S_Achievement data_s = new S_Achievement();
        data_s.rewardStage[0] = castObj.iRewardStage_0;
        data_s.finishStage[0] = castObj.iFinishStage_0;
        data_s.value[0] = castObj.iValue_0;
        data_s.rewardStage[1] = castObj.iRewardStage_1;
        data_s.finishStage[1] = castObj.iFinishStage_1;
        data_s.value[1] = castObj.iValue_1;
        data_s.rewardStage[2] = castObj.iRewardStage_2;
        data_s.finishStage[2] = castObj.iFinishStage_2;
        data_s.value[2] = castObj.iValue_2;
        data_s.rewardStage[3] = castObj.iRewardStage_3;
        data_s.finishStage[3] = castObj.iFinishStage_3;
        data_s.value[3] = castObj.iValue_3;
        data_s.rewardStage[4] = castObj.iRewardStage_4;
        data_s.finishStage[4] = castObj.iFinishStage_4;
        data_s.value[4] = castObj.iValue_4;
        data_s.rewardStage[5] = castObj.iRewardStage_5;
        data_s.finishStage[5] = castObj.iFinishStage_5;
        data_s.value[5] = castObj.iValue_5;
        data_s.rewardStage[6] = castObj.iRewardStage_6;
        data_s.finishStage[6] = castObj.iFinishStage_6;
        data_s.value[6] = castObj.iValue_6;
        data_s.rewardStage[7] = castObj.iRewardStage_7;
        data_s.finishStage[7] = castObj.iFinishStage_7;
        data_s.value[7] = castObj.iValue_7;
        data_s.rewardStage[8] = castObj.iRewardStage_8;
        data_s.finishStage[8] = castObj.iFinishStage_8;
        data_s.value[8] = castObj.iValue_8;
        data_s.rewardStage[9] = castObj.iRewardStage_9;
        data_s.finishStage[9] = castObj.iFinishStage_9;
        data_s.value[9] = castObj.iValue_9;
        data_s.rewardStage[10] = castObj.iRewardStage_10;
        data_s.finishStage[10] = castObj.iFinishStage_10;
        data_s.value[10] = castObj.iValue_10;
        data_s.rewardStage[11] = castObj.iRewardStage_11;
        data_s.finishStage[11] = castObj.iFinishStage_11;
        data_s.value[11] = castObj.iValue_11;
        data_s.rewardStage[12] = castObj.iRewardStage_12;
        data_s.finishStage[12] = castObj.iFinishStage_12;
        data_s.value[12] = castObj.iValue_12;
        data_s.rewardStage[13] = castObj.iRewardStage_13;
        data_s.finishStage[13] = castObj.iFinishStage_13;
        data_s.value[13] = castObj.iValue_13;
        data_s.rewardStage[14] = castObj.iRewardStage_14;
        data_s.finishStage[14] = castObj.iFinishStage_14;
        data_s.value[14] = castObj.iValue_14;
        data_s.rewardStage[15] = castObj.iRewardStage_15;
        data_s.finishStage[15] = castObj.iFinishStage_15;
        data_s.value[15] = castObj.iValue_15;
        data_s.rewardStage[16] = castObj.iRewardStage_16;
        data_s.finishStage[16] = castObj.iFinishStage_16;
        data_s.value[16] = castObj.iValue_16;
        data_s.rewardStage[17] = castObj.iRewardStage_17;
        data_s.finishStage[17] = castObj.iFinishStage_17;
        data_s.value[17] = castObj.iValue_17;
        data_s.rewardStage[18] = castObj.iRewardStage_18;
        data_s.finishStage[18] = castObj.iFinishStage_18;
        data_s.value[18] = castObj.iValue_18;
        data_s.rewardStage[19] = castObj.iRewardStage_19;
        data_s.finishStage[19] = castObj.iFinishStage_19;
        data_s.value[19] = castObj.iValue_19;

        Project2App.instance.roleSystem.UpdateRoleAchievement_All(castObj.iRoleDBID, data_s);
    }

    /// <summary>
    /// Updates one achievement by passing its three values for position iIndex directly, without
    /// building an S_Achievement.
    /// </summary>
    void _JSONPG_StoC_RoleSync_RoleAchievement(object data)
    {
        JSONPG_StoC_RoleSync_RoleAchievement castObj = data as JSONPG_StoC_RoleSync_RoleAchievement;

        Project2App.instance.roleSystem.UpdateRoleAchievementByPos(castObj.iRoleDBID, castObj.iIndex, castObj.iRewardStage, castObj.iFinishStage, castObj.iValue);
    }

    void _JSONPG_StoC_RoleSync_RolePveData_All(object data)
    {
        JSONPG_StoC_RoleSync_RolePveData_All castObj = data as JSONPG_StoC_RoleSync_RolePveData_All;
        // Ten hard-level values, copied in field order to hardLv[0] through hardLv[9].
        S_PveData data_s = new S_PveData();
        data_s.hardLv[0] = castObj.iHardLv_0;
        data_s.hardLv[1] = castObj.iHardLv_1;
        data_s.hardLv[2] = castObj.iHardLv_2;
        data_s.hardLv[3] = castObj.iHardLv_3;
        data_s.hardLv[4] = castObj.iHardLv_4;
        data_s.hardLv[5] = castObj.iHardLv_5;
        data_s.hardLv[6] = castObj.iHardLv_6;
        data_s.hardLv[7] = castObj.iHardLv_7;
        data_s.hardLv[8] = castObj.iHardLv_8;
        data_s.hardLv[9] = castObj.iHardLv_9;

        Project2App.instance.roleSystem.UpdateRolePveData_All(castObj.iRoleDBID, data_s);
    }

    /// <summary>
    /// Single-position counterpart of the PVE _All handler: only hardLv at iIndex is sent on.
    /// </summary>
    void _JSONPG_StoC_RoleSync_RolePveData(object data)
    {
        JSONPG_StoC_RoleSync_RolePveData castObj = data as JSONPG_StoC_RoleSync_RolePveData;

        Project2App.instance.roleSystem.UpdateRolePveDataByPos(castObj.iRoleDBID, castObj.iIndex, castObj.iHardLv);
    }

    void _JSONPG_StoC_RoleSync_RoleEventData_All(object data)
    {
        JSONPG_StoC_RoleSync_RoleEventData_All castObj = data as JSONPG_StoC_RoleSync_RoleEventData_All;

        //CheckNull
        if (castObj.EndTime_0.Length == 0) { castObj.EndTime_0 = "1900/01/01"; }
        // Same empty-string guard as above, applied to each of the five event end times before
        // parsing.
        if (castObj.EndTime_1.Length == 0) { castObj.EndTime_1 = "1900/01/01"; }
        if (castObj.EndTime_2.Length == 0) { castObj.EndTime_2 = "1900/01/01"; }
        if (castObj.EndTime_3.Length == 0) { castObj.EndTime_3 = "1900/01/01"; }
        if (castObj.EndTime_4.Length == 0) { castObj.EndTime_4 = "1900/01/01"; }

        // Each of the five event slots gets its template ID, parsed end time and progress at the
        // same array index, so slot 2 uses tmpID[2], endTime[2] and progress[2].
        S_EventData data_s = new S_EventData();
        data_s.tmpID[0] = castObj.iTmpID_0;
        data_s.endTime[0] = DateTime.Parse(castObj.EndTime_0);
        data_s.progress[0] = castObj.iProgress_0;
        data_s.tmpID[1] = castObj.iTmpID_1;
        data_s.endTime[1] = DateTime.Parse(castObj.EndTime_1);
        data_s.progress[1] = castObj.iProgress_1;
        data_s.tmpID[2] = castObj.iTmpID_2;
        data_s.endTime[2] = DateTime.Parse(castObj.EndTime_2);
        data_s.progress[2] = castObj.iProgress_2;
        data_s.tmpID[3] = castObj.iTmpID_3;
        data_s.endTime[3] = DateTime.Parse(castObj.EndTime_3);
        data_s.progress[3] = castObj.iProgress_3;
        data_s.tmpID[4] = castObj.iTmpID_4;
        data_s.endTime[4] = DateTime.Parse(castObj.EndTime_4);
        data_s.progress[4] = castObj.iProgress_4;

        Project2App.instance.roleSystem.UpdateRoleEventData_All(castObj.iRoleDBID, data_s);
    }

    /// <summary>
    /// Single event update for slot iIndex.
    /// </summary>
    void _JSONPG_StoC_RoleSync_RoleEventData(object data)
    {
        JSONPG_StoC_RoleSync_RoleEventData castObj = data as JSONPG_StoC_RoleSync_RoleEventData;

        //CheckNull
        if (castObj.EndTime.Length == 0) { castObj.EndTime = "1900/01/01"; }

        // Unlike the _All handler, the end time is forwarded as a string after the empty-string
        // guard, not as a parsed DateTime.
        Project2App.instance.roleSystem.UpdateRoleEventDataByPos(castObj.iRoleDBID, castObj.iIndex, castObj.iTmpID, castObj.EndTime, castObj.iProgress);
    }

    void _JSONPG_StoC_RoleSync_RoleLoginBonusData_All(object data)
    {
        JSONPG_StoC_RoleSync_RoleLoginBonusData_All castObj = data as JSONPG_StoC_RoleSync_RoleLoginBonusData_All;
        // pvpLv and progress are single values for the whole block. The six gift boxes follow as
        // template ID and state pairs at indices 0 to 5.
        S_LoginBonusData data_s = new S_LoginBonusData();
        data_s.pvpLv = castObj.iPvpLv;
        data_s.progress = castObj.iProgress;

        data_s.giftBoxTmpID[0] = castObj.iGiftBoxTmpID_0;
        data_s.state[0] = castObj.iState_0;
        data_s.giftBoxTmpID[1] = castObj.iGiftBoxTmpID_1;
        data_s.state[1] = castObj.iState_1;
        data_s.giftBoxTmpID[2] = castObj.iGiftBoxTmpID_2;
        data_s.state[2] = castObj.iState_2;
        data_s.giftBoxTmpID[3] = castObj.iGiftBoxTmpID_3;
        data_s.state[3] = castObj.iState_3;
        data_s.giftBoxTmpID[4] = castObj.iGiftBoxTmpID_4;
        data_s.state[4] = castObj.iState_4;
        data_s.giftBoxTmpID[5] = castObj.iGiftBoxTmpID_5;
        data_s.state[5] = castObj.iState_5;

        // iDayUpdate and iWeekUpdate are not stored in the struct; they are passed to the role
        // system next to it.
        Project2App.instance.roleSystem.UpdateRoleLoginBonusData_All(castObj.iRoleDBID, castObj.iDayUpdate, castObj.iWeekUpdate, data_s);
    }

    void _JSONPG_StoC_RoleSync_RoleSlotBonusData_All(object data)
    {
        JSONPG_StoC_RoleSync_RoleSlotBonusData_All castObj = data as JSONPG_StoC_RoleSync_RoleSlotBonusData_All;
        // freeSpinCount is filled from the packet's iFreeSlotCount field, whose wire name differs
        // from the struct field.
        S_SlotBonusData data_s = new S_SlotBonusData();
        data_s.payCount = castObj.iPayCount;
        data_s.freeSpinCount = castObj.iFreeSlotCount;

        //CheckNull
        if (castObj.RefreshTime.Length == 0) { castObj.RefreshTime = "1900/01/01"; }
        // Both slot-bonus times get the empty-string guard before the DateTime.Parse calls below.
        if (castObj.AvailableTime.Length == 0) { castObj.AvailableTime = "1900/01/01"; }

        data_s.refreshTime = DateTime.Parse(castObj.RefreshTime);
        data_s.availableTime = DateTime.Parse(castObj.AvailableTime);

        // Fourteen slot boxes, indices 0 to 13, each stored as a template ID and a state at the
        // same index.
        data_s.slotBoxTmpID[0] = castObj.iSlotBoxTmpID_0;
        data_s.state[0] = castObj.iState_0;
        data_s.slotBoxTmpID[1] = castObj.iSlotBoxTmpID_1;
        data_s.state[1] = castObj.iState_1;
        data_s.slotBoxTmpID[2] = castObj.iSlotBoxTmpID_2;
        data_s.state[2] = castObj.iState_2;
        data_s.slotBoxTmpID[3] = castObj.iSlotBoxTmpID_3;
        data_s.state[3] = castObj.iState_3;
        data_s.slotBoxTmpID[4] = castObj.iSlotBoxTmpID_4;
        data_s.state[4] = castObj.iState_4;
        data_s.slotBoxTmpID[5] = castObj.iSlotBoxTmpID_5;
        data_s.state[5] = castObj.iState_5;
        data_s.slotBoxTmpID[6] = castObj.iSlotBoxTmpID_6;
        data_s.state[6] = castObj.iState_6;
        data_s.slotBoxTmpID[7] = castObj.iSlotBoxTmpID_7;
        data_s.state[7] = castObj.iState_7;
        data_s.slotBoxTmpID[8] = castObj.iSlotBoxTmpID_8;
        data_s.state[8] = castObj.iState_8;
        data_s.slotBoxTmpID[9] = castObj.iSlotBoxTmpID_9;
        data_s.state[9] = castObj.iState_9;
        data_s.slotBoxTmpID[10] = castObj.iSlotBoxTmpID_10;
        data_s.state[10] = castObj.iState_10;
        data_s.slotBoxTmpID[11] = castObj.iSlotBoxTmpID_11;
        data_s.state[11] = castObj.iState_11;
        data_s.slotBoxTmpID[12] = castObj.iSlotBoxTmpID_12;
        data_s.state[12] = castObj.iState_12;
        data_s.slotBoxTmpID[13] = castObj.iSlotBoxTmpID_13;
        data_s.state[13] = castObj.iState_13;

        Project2App.instance.roleSystem.UpdateRoleSlotBonusData_All(castObj.iRoleDBID, data_s);
    }

    void _JSONPG_StoC_RoleSync_RoleRoadData(object data)
    {
        JSONPG_StoC_RoleSync_RoleRoadData castObj = data as JSONPG_StoC_RoleSync_RoleRoadData;
        // A road record holds its GUID, road template ID and map coordinates. iIndex is kept
        // outside the struct.
        S_RoadData data_s = new S_RoadData();
        data_s.guid = castObj.iGUID;
        data_s.tmpID = castObj.iRoadID;
        data_s.x = castObj.x;
        data_s.y = castObj.y;
        // Replay routing: when m_ReplayFlag is 1 and this road belongs to the replay's defending
        // role, the record is appended to ReplayData and the role system is not called. The role's
        // own road data is therefore left unchanged by this packet.
        if (Project2App.instance.combatManager.m_ReplayFlag == 1 && Project2App.instance.combatManager.m_ReplayRoleDBID_Def == castObj.iRoleDBID)
        {
            // The replay list is created on first use and then appended to in arrival order. Its
            // order follows packet order, and iIndex plays no part in the replay branch.
            if (Project2App.instance.combatManager.ReplayData.defenseSideRoadData == null)
            {
                Project2App.instance.combatManager.ReplayData.defenseSideRoadData = new List<S_RoadData>();
            }
            Project2App.instance.combatManager.ReplayData.defenseSideRoadData.Add(data_s);
        }
        else
        {
            // Outside that replay case the road is stored at position iIndex of the role's road
            // data.
            Project2App.instance.roleSystem.UpdateRoleRoadData(castObj.iRoleDBID, castObj.iIndex, data_s);
        }
    }

    void _JSONPG_StoC_RoleSync_RoleBuildingData(object data)
    {
        JSONPG_StoC_RoleSync_RoleBuildingData castObj = data as JSONPG_StoC_RoleSync_RoleBuildingData;
        // The building's unit template is looked up first. An unknown iBuildingID makes GetData
        // return null, and the handler returns before anything is parsed or stored, so such a
        // packet has no effect.
        S_Unit_Tmp tmpData = GameDataDB.UnitDB.GetData(castObj.iBuildingID);
        if (tmpData == null) { return; }

        //CheckNull
        if (castObj.CreateTime.Length == 0) { castObj.CreateTime = "1900/01/01"; }
        // Both building time strings get the empty-string guard before parsing.
        if (castObj.BuffEndTime.Length == 0) { castObj.BuffEndTime = "1900/01/01"; }

        S_BuildingData data_s = new S_BuildingData();
        data_s.guid = castObj.iGUID;
        data_s.tmpID = castObj.iBuildingID;
        data_s.x = castObj.x;
        data_s.y = castObj.y;
        data_s.hp = castObj.iHP;
        data_s.createTime = DateTime.Parse(castObj.CreateTime);
        // bRoadConnect is an int on the wire, and only the value 1 counts as connected. Any other
        // value, such as 0 or 2, gives false.
        data_s.roadConnect = (castObj.bRoadConnect == 1) ? true : false;
        data_s.state = castObj.emState;
        data_s.buffEndTime = DateTime.Parse(castObj.BuffEndTime);
        // iValue0 to iValue5 are generic slots whose meaning depends on the unit type. A castle
        // reads the first four as space-expand limits, a business building reads three citizen
        // GUIDs and a start time, and a bunker reads three citizen GUIDs and three defence
        // positions. Any other type reads none of them.
        if (tmpData.Type == ENUM_UnitType.ENUM_UnitType_Castle)
        {
            data_s.castle.spaceExpand_Worker = castObj.iValue0;
            data_s.castle.spaceExpand_Citizen = castObj.iValue1;
            data_s.castle.spaceExpand_Road = castObj.iValue2;
            data_s.castle.spaceExpand_BarrackStarLv = castObj.iValue3;
        }
        else if (C_RoleDataEx.IsBizBuildingUnit(tmpData.Type))
        {
            data_s.business.citizenGUID[0] = castObj.iValue0;
            data_s.business.citizenGUID[1] = castObj.iValue1;
            data_s.business.citizenGUID[2] = castObj.iValue2;
            // iValue3 is a count of seconds after 1970-01-01 00:00:00. For example, 86400 gives
            // 1970-01-02 00:00:00 and 3600 gives 01:00 on the first day. The result has
            // DateTimeKind.Unspecified, so no time zone conversion is applied.
            data_s.business.startTime = new DateTime(1970, 1, 1) + new TimeSpan(0, 0, castObj.iValue3);
        }
        else if (tmpData.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
        {
            // A bunker uses all six slots: three stationed citizen GUIDs in iValue0 to iValue2 and
            // three defence position indices in iValue3 to iValue5.
            data_s.bunker.citizenGUID[0] = castObj.iValue0;
            data_s.bunker.citizenGUID[1] = castObj.iValue1;
            data_s.bunker.citizenGUID[2] = castObj.iValue2;
            data_s.bunker.defPosIndex[0] = castObj.iValue3;
            data_s.bunker.defPosIndex[1] = castObj.iValue4;
            data_s.bunker.defPosIndex[2] = castObj.iValue5;
        }


        // Same replay routing as roads: the defender's buildings go to
        // ReplayData.defenseSideBuildingData in arrival order, and the role system is not updated.
        if (Project2App.instance.combatManager.m_ReplayFlag == 1 && Project2App.instance.combatManager.m_ReplayRoleDBID_Def == castObj.iRoleDBID)
        {
            if (Project2App.instance.combatManager.ReplayData.defenseSideBuildingData == null)
            {
                Project2App.instance.combatManager.ReplayData.defenseSideBuildingData = new List<S_BuildingData>();
            }
            Project2App.instance.combatManager.ReplayData.defenseSideBuildingData.Add(data_s);
        }
        else
        {
            // Outside replay the building is stored at iIndex, then its attributes are set on
            // whichever role data matches the current context.
            Project2App.instance.roleSystem.UpdateRoleBuildingData(castObj.iRoleDBID, castObj.iIndex, data_s);

            // The three targets are tried in order. The player's own role is used when not in
            // practise mode, then the visited host while the visit system is receiving data, and
            // otherwise the combat defense side. A building for another role outside a visit is
            // therefore applied to the defender's data.
            if (Project2App.instance.roleSystem.m_PlayerRoleData.roleDBID == castObj.iRoleDBID && !Project2App.instance.combatManager.IsPractiseMode())
            {
                Project2App.instance.roleSystem.GetRoleData().SetBuildAttr(data_s.guid);
            }
            else if (Project2App.instance.m_VisitSystem.BeginReciveDataFlag)
            {
                Project2App.instance.m_VisitSystem.HostRoleData.SetBuildAttr(data_s.guid);
            }
            else
            {
                Project2App.instance.combatManager.DefenseSideRoleData.SetBuildAttr(data_s.guid);
            }
            // GUI refresh happens only for the player's own role, only when the map manager exists
            // and is in main city mode. Buildings of other roles never touch these panels.
            if (Project2App.instance.roleSystem.m_PlayerRoleData.roleDBID == castObj.iRoleDBID && Project2App.instance.mapManager != null && Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_MainCity)
            {
                // The build and summon panels are refreshed only when their singletons are awake
                // and their objects active in the hierarchy. The building panel's portrait colours
                // are reset only for bunker updates.
                if (Singleton<GUIBuildNew>.m_IsAwake && Singleton<GUIBuildNew>.instance.gameObject.activeInHierarchy) { Singleton<GUIBuildNew>.instance.RefreshSlotAll(); }
                if (Singleton<GUISummon>.m_IsAwake && Singleton<GUISummon>.instance.gameObject.activeInHierarchy) { Singleton<GUISummon>.instance.RefreshSlotAllByBuildingLv(); }
                if (Singleton<GUIBuilding>.instance.gameObject.activeInHierarchy && tmpData.Type == ENUM_UnitType.ENUM_UnitType_Bunker) { Singleton<GUIBuilding>.instance.resetPortraitColor(); }
            }
        }
    }

    void _JSONPG_StoC_RoleSync_RoleDecoData(object data)
    {
        JSONPG_StoC_RoleSync_RoleDecoData castObj = data as JSONPG_StoC_RoleSync_RoleDecoData;
        // The deco record is stored first in every case, even when iTmpID is -1.
        S_DecoData data_s = new S_DecoData();
        data_s.tmpID = castObj.iTmpID;
        data_s.x = castObj.x;
        data_s.y = castObj.y;

        Project2App.instance.roleSystem.UpdateRoleDecoData(castObj.iRoleDBID, castObj.iIndex, data_s);
        // Only a deco whose template ID is not -1 is mirrored as a building. Its GUID is iIndex +
        // 1000, so deco index 3 becomes building GUID 1003.
        if (castObj.iTmpID != -1)
        {
            S_BuildingData data_bd = new S_BuildingData();
            data_bd.guid = castObj.iIndex + 1000;
            data_bd.tmpID = castObj.iTmpID;
            data_bd.x = castObj.x;
            data_bd.y = castObj.y;
            // The mirror gets HP 0, no road connection, the Normal state and 1970-01-01 for both
            // times, because the deco packet carries none of these values.
            data_bd.hp = 0;
            data_bd.createTime = new DateTime(1970, 1, 1);
            data_bd.roadConnect = false;
            data_bd.state = ENUM_BuildingState.ENUM_BuildingState_Normal;
            data_bd.buffEndTime = new DateTime(1970, 1, 1);

            // In a replay of the defending role, the mirrored building joins the same
            // defenseSideBuildingData list as real buildings, so that list can hold both kinds.
            if (Project2App.instance.combatManager.m_ReplayFlag == 1 && Project2App.instance.combatManager.m_ReplayRoleDBID_Def == castObj.iRoleDBID)
            {
                if (Project2App.instance.combatManager.ReplayData.defenseSideBuildingData == null)
                {
                    Project2App.instance.combatManager.ReplayData.defenseSideBuildingData = new List<S_BuildingData>();
                }
                Project2App.instance.combatManager.ReplayData.defenseSideBuildingData.Add(data_bd);
            }
            else
            {
                // The building index uses the same +1000 offset as the GUID, so the mirror of deco
                // 3 sits at index 1003 with GUID 1003. The two offsets have to match.
                Project2App.instance.roleSystem.UpdateRoleBuildingData(castObj.iRoleDBID, castObj.iIndex + 1000, data_bd);

                // Only the build panel is refreshed here, and only for the player's own role in
                // main city mode while the panel is awake and active.
                if (Project2App.instance.roleSystem.m_PlayerRoleData.roleDBID == castObj.iRoleDBID && Project2App.instance.mapManager != null && Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_MainCity)
                {
                    if (Singleton<GUIBuildNew>.m_IsAwake && Singleton<GUIBuildNew>.instance.gameObject.activeInHierarchy) { Singleton<GUIBuildNew>.instance.RefreshSlotAll(); }
                }
            }
        }
    }

    void _JSONPG_StoC_RoleSync_RoleCitizenData(object data)
    {
        JSONPG_StoC_RoleSync_RoleCitizenData castObj = data as JSONPG_StoC_RoleSync_RoleCitizenData;
        // The citizen struct is filled completely before routing; the replay and normal paths
        // below store the same data_s.
        S_CitizenData data_s = new S_CitizenData();
        data_s.guid = castObj.iGUID;
        data_s.nameID = castObj.iNameID;
        data_s.tmpID = castObj.iCitizenID;
        data_s.normalLV = castObj.iNormalLV;
        data_s.exp = castObj.iEXP;
        data_s.bizGUID = castObj.iBizGUID;
        data_s.bunkerGUID = castObj.iBunkerGUID;
        FlagConvertor.IntToBit(castObj.iOptionValue, ref data_s.optionFlag);
        data_s.maxHP = castObj.iMaxHP;
        data_s.attack = castObj.iAttack;
        data_s.defense = castObj.iDefense;
        data_s.gold = castObj.iGold;
        data_s.sp = castObj.iSP;
        data_s.quility_MaxHP = castObj.iQuility_MaxHP;
        data_s.quility_Attack = castObj.iQuility_Attack;
        data_s.quility_Defense = castObj.iQuility_Defense;
        data_s.quility_Gold = castObj.iQuility_Gold;
        data_s.quility_SP = castObj.iQuility_SP;

        // In replay, citizens of the attacking role and of the defending role go to separate
        // lists, and the handler returns at once. If the replay flag is set but the role matches
        // neither side, the packet falls through to the normal path below.
        if (Project2App.instance.combatManager.m_ReplayFlag == 1)
        {
            if (Project2App.instance.combatManager.m_ReplayRoleDBID_Atk == castObj.iRoleDBID)
            {
                // Each side's list is created on first use and appended to in arrival order;
                // iIndex is not used in replay.
                if (Project2App.instance.combatManager.ReplayData.offenseSideCitizenData == null)
                {
                    Project2App.instance.combatManager.ReplayData.offenseSideCitizenData = new List<S_CitizenData>();
                }
                Project2App.instance.combatManager.ReplayData.offenseSideCitizenData.Add(data_s);
                return;
            }
            else if (Project2App.instance.combatManager.m_ReplayRoleDBID_Def == castObj.iRoleDBID)
            {
                if (Project2App.instance.combatManager.ReplayData.defenseSideCitizenData == null)
                {
                    Project2App.instance.combatManager.ReplayData.defenseSideCitizenData = new List<S_CitizenData>();
                }
                Project2App.instance.combatManager.ReplayData.defenseSideCitizenData.Add(data_s);
                return;
            }
        }

        // An iIndex of -1 sends the citizen to SetTemp_VisitorData instead of the indexed citizen
        // list, and no panels are refreshed for it.
        if (castObj.iIndex == -1)
        {
            Project2App.instance.roleSystem.SetTemp_VisitorData(castObj.iRoleDBID, data_s);
        }
        else
        {
            Project2App.instance.roleSystem.UpdateRoleCitizenData(castObj.iRoleDBID, castObj.iIndex, data_s);

            // Panel updates follow the same player-role and main-city condition as buildings.
            if (Project2App.instance.roleSystem.m_PlayerRoleData.roleDBID == castObj.iRoleDBID && Project2App.instance.mapManager != null && Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_MainCity)
            {                
                // All three citizen panels receive the data even when hidden. The mini and min
                // lists redraw only when active, while the full list redraws on every such packet.
                Singleton<GUICitizenListNew_Mini>.instance.UpdateRoleCitizenData(castObj.iRoleDBID, data_s);                
                if (Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy)
                {
                    Singleton<GUICitizenListNew_Mini>.instance.RefreshCitizenListAll();                    
                }
                Singleton<GUICitizenListNew_Full>.instance.UpdateRoleCitizenData(castObj.iRoleDBID, data_s);
                Singleton<GUICitizenListNew_Full>.instance.RefreshCitizenListAll();
                Singleton<GUICitizenList_Min>.instance.UpdateRoleCitizenData(castObj.iRoleDBID, data_s);
                if (Singleton<GUICitizenList_Min>.instance.gameObject.activeInHierarchy)
                {
                    Singleton<GUICitizenList_Min>.instance.RefreshCitizenListAll();
                }
            }
        }
    }

    void _JSONPG_StoC_RoleSync_RoleCombatHistory(object data)
    {
        JSONPG_StoC_RoleSync_RoleCombatHistory castObj = data as JSONPG_StoC_RoleSync_RoleCombatHistory;
        // One combat history entry, addressed by both iType and iIndex.
        S_CombatHistory data_s = new S_CombatHistory();

        //CheckNull
        if (castObj.CreateTime.Length == 0) { castObj.CreateTime = "1900/01/01"; }
        // A missing combat DB ID drops the whole packet. The check comes after the time guard but
        // before any parsing, since ulong.Parse would throw on an empty string.
        if (castObj.uiCombatDBID.Length == 0) { return; }

        // The combat ID travels as a string and is parsed as ulong. A numeric string beyond
        // ulong's range, such as one with 21 digits, throws OverflowException.
        data_s.combatDBID = ulong.Parse(castObj.uiCombatDBID);
        data_s.createTime = DateTime.Parse(castObj.CreateTime);
        data_s.score = castObj.iScore;
        data_s.damagePercent = castObj.iDamagePercent;
        data_s.gotGold = castObj.iGotGold;
        data_s.gotSP = castObj.iGotSP;
        data_s.gotPvpExp = castObj.iGotPvpExp;
        data_s.bonusTmpID = castObj.iBonusTmpID;
        data_s.iGameLv = castObj.iGameLv;
        data_s.iPvpExp = castObj.iPvpExp;
        data_s.country = castObj.strCountry;
        // Ten attacker troop template IDs are copied in field order to atkTroopTmpID[0] to [9].
        data_s.atkTroopTmpID[0] = castObj.iAtkTroopTmpID0;
        data_s.atkTroopTmpID[1] = castObj.iAtkTroopTmpID1;
        data_s.atkTroopTmpID[2] = castObj.iAtkTroopTmpID2;
        data_s.atkTroopTmpID[3] = castObj.iAtkTroopTmpID3;
        data_s.atkTroopTmpID[4] = castObj.iAtkTroopTmpID4;
        data_s.atkTroopTmpID[5] = castObj.iAtkTroopTmpID5;
        data_s.atkTroopTmpID[6] = castObj.iAtkTroopTmpID6;
        data_s.atkTroopTmpID[7] = castObj.iAtkTroopTmpID7;
        data_s.atkTroopTmpID[8] = castObj.iAtkTroopTmpID8;
        data_s.atkTroopTmpID[9] = castObj.iAtkTroopTmpID9;
        // The packet's iValue is unpacked into the flag field the same way the option flags are,
        // through FlagConvertor.IntToBit with a ref target.
        FlagConvertor.IntToBit(castObj.iValue, ref data_s.flag);
        data_s.rivalRoleDBID = castObj.iRivalRoleDBID;
        data_s.rivalRoleName = castObj.strRivalRoleName;
        data_s.rivalOpenID = castObj.strRivalOpenID;
        data_s.rivalGuildName = castObj.strRivalGuildName;
        data_s.rivalGuildIcon1 = castObj.iRivalGuildIcon1;
        data_s.rivalGuildIcon2 = castObj.iRivalGuildIcon2;
        data_s.rivalGuildIcon3 = castObj.iRivalGuildIcon3;
        data_s.rivalGameLv = castObj.iRivalGameLv;
        data_s.rivalPvpExp = castObj.iRivalPvpExp;
        data_s.RivalCountry = castObj.strRivalCountry;
        data_s.RivalMood = castObj.iRivalMood;
        // The same record goes to both the role system and the combat history manager with
        // identical role, type and index, so both copies come from one packet.
        Project2App.instance.roleSystem.UpdateRoleCombatHistory(castObj.iRoleDBID, castObj.iType, castObj.iIndex, data_s);
        Project2App.instance.m_CombatHistoryManager.UpdateRoleCombatHistory(castObj.iRoleDBID, castObj.iType, castObj.iIndex, data_s);
    }

    void _JSONPG_StoC_RoleSync_RoleQuestData(object data)
    {
        JSONPG_StoC_RoleSync_RoleQuestData castObj = data as JSONPG_StoC_RoleSync_RoleQuestData;
        S_QuestData data_s = new S_QuestData();
        data_s.tmpID = castObj.iTmpID;
        data_s.progress = castObj.iProgress;
        data_s.state = castObj.emState;
        Project2App.instance.roleSystem.UpdateRoleQuestData(castObj.iRoleDBID, castObj.iIndex, data_s);
    }

    void _JSONPG_StoC_RoleSync_RoleItemData(object data)
    {
        JSONPG_StoC_RoleSync_RoleItemData castObj = data as JSONPG_StoC_RoleSync_RoleItemData;
        // An item record holds its DBF ID, creation time, count and cooldown, stored at iIndex.
        S_ItemData data_s = new S_ItemData();

        //CheckNull
        if (castObj.CreateTime.Length == 0) { castObj.CreateTime = "1900/01/01"; }

        data_s.itemDBFID = castObj.iItemDBFID;
        data_s.createTime = DateTime.Parse(castObj.CreateTime);
        data_s.count = castObj.iCount;
        data_s.coolDown = castObj.iCoolDown;
        Project2App.instance.roleSystem.UpdateRoleItemData(castObj.iRoleDBID, castObj.iIndex, data_s);

        //以下為Summon專用
        if (Singleton<GUISummon>.m_IsAwake && Singleton<GUISummon>.instance.gameObject.activeInHierarchy && !Singleton<GUISummon>.instance.m_ContinuousSummon)
        {
            // The summon panel redraws only when it is awake, active and not in a continuous
            // summon. Item updates that arrive during a continuous summon do not redraw it here.
            Singleton<GUISummon>.instance.RefreshSlotAll();
            Singleton<GUISummon>.instance.RefreshDescAndButtom();
        }
    }

    void _JSONPG_StoC_RoleSync_RolePveLevelData(object data)
    {
        JSONPG_StoC_RoleSync_RolePveLevelData castObj = data as JSONPG_StoC_RoleSync_RolePveLevelData;
        // Stores the score and the gold and SP gained for the PVE level at iIndex.
        S_PveLevelData data_s = new S_PveLevelData();
        data_s.score = castObj.iScore;
        data_s.gotGold = castObj.iGotGold;
        data_s.gotSP = castObj.iGotSP;
        Project2App.instance.roleSystem.UpdateRolePveLevelData(castObj.iRoleDBID, castObj.iIndex, data_s);
    }

    void _JSONPG_StoC_RoleSync_RoleGodPower(object data)
    {
        JSONPG_StoC_RoleSync_RoleGodPower castObj = data as JSONPG_StoC_RoleSync_RoleGodPower;
        S_GodPower data_s = new S_GodPower();

        //CheckNull
        if (castObj.CreateTime.Length == 0) { castObj.CreateTime = "1900/01/01"; }
        // Both god power time strings get the empty-string guard before parsing.
        if (castObj.UpgradeTime.Length == 0) { castObj.UpgradeTime = "1900/01/01"; }

        // Level, current and waiting counts and creation order are copied as they arrive; only the
        // two times are parsed.
        data_s.lv = castObj.iLv;
        data_s.nowCount = castObj.iNowCount;
        data_s.waitCount = castObj.iWaitCount;
        data_s.createOrder = castObj.iCreateOrder;
        data_s.createTime = DateTime.Parse(castObj.CreateTime);
        data_s.upgradeTime = DateTime.Parse(castObj.UpgradeTime);
        Project2App.instance.roleSystem.UpdateRoleGodPower(castObj.iRoleDBID, castObj.iIndex, data_s);
    }

    void _JSONPG_StoC_RoleSync_RolePvpRivalData(object data)
    {
        JSONPG_StoC_RoleSync_RolePvpRivalData castObj = data as JSONPG_StoC_RoleSync_RolePvpRivalData;
        // A PvP rival entry for slot iIndex. The rival's own role ID is rivalRoleDBID, while
        // iRoleDBID names the role that owns this rival list.
        S_PvpRivalData data_s = new S_PvpRivalData();
        data_s.rivalRoleDBID = castObj.iRivalRoleDBID;
        data_s.roleName = castObj.strRoleName;
        data_s.openID = castObj.strOpenID;
        data_s.guildName = castObj.strGuildName;
        data_s.guildIcon1 = castObj.iGuildIcon1;
        data_s.guildIcon2 = castObj.iGuildIcon2;
        data_s.guildIcon3 = castObj.iGuildIcon3;
        data_s.resGold = castObj.iResGold;
        data_s.resSP = castObj.iResSP;
        data_s.gameLv = castObj.iGameLv;
        data_s.pvpExp = castObj.iPvpExp;
        data_s.country = castObj.strCountry;
        data_s.attackTimes = castObj.iAttackTimes;
        Project2App.instance.roleSystem.UpdateRolePvpRivalData(castObj.iRoleDBID, castObj.iIndex, data_s);
    }

    void _JSONPG_StoC_RoleSync_RolePKDefCitizen(object data)
    {
        JSONPG_StoC_RoleSync_RolePKDefCitizen castObj = data as JSONPG_StoC_RoleSync_RolePKDefCitizen;
        // One defensive citizen entry with template, position, level and combat stats, stored at
        // iIndex.
        S_PKDefCitizen data_s = new S_PKDefCitizen();
        data_s.citizenGUID = castObj.iCitizenGUID;
        data_s.tmpID = castObj.iTmpID;
        data_s.defPos = castObj.iDefPos;
        data_s.normalLV = castObj.iNormalLV;
        data_s.maxHP = castObj.iMaxHP;
        data_s.attack = castObj.iAttack;
        data_s.defense = castObj.iDefense;
        Project2App.instance.roleSystem.UpdateRolePKDefCitizen(castObj.iRoleDBID, castObj.iIndex, data_s);
    }

    void _JSONPG_StoC_RoleSync_RoleMercenaryIn(object data)
    {
        JSONPG_StoC_RoleSync_RoleMercenaryIn castObj = data as JSONPG_StoC_RoleSync_RoleMercenaryIn;
        // The mercenary struct keeps fromRoleDBID and the three quality values, which the replay
        // conversion below does not carry over.
        S_MercenaryIn data_s = new S_MercenaryIn();
        data_s.guid = castObj.iGUID;
        data_s.fromRoleDBID = castObj.iFromRoleDBID;
        data_s.tmpID = castObj.iTmpID;
        data_s.normalLV = castObj.iNormalLV;
        data_s.maxHP = castObj.iMaxHP;
        data_s.attack = castObj.iAttack;
        data_s.defense = castObj.iDefense;
        data_s.quility_MaxHP = castObj.iQuility_MaxHP;
        data_s.quility_Attack = castObj.iQuility_Attack;
        data_s.quility_Defense = castObj.iQuility_Defense;

        // In replay, mercenaries of the attacking role are turned into citizen records and
        // appended to offenseSideCitizenData. The replay attacker list therefore holds both
        // citizens and mercenaries.
        if (Project2App.instance.combatManager.m_ReplayFlag == 1 && Project2App.instance.combatManager.m_ReplayRoleDBID_Atk == castObj.iRoleDBID)
        {
            if (Project2App.instance.combatManager.ReplayData.offenseSideCitizenData == null)
            {
                Project2App.instance.combatManager.ReplayData.offenseSideCitizenData = new List<S_CitizenData>();
            }

            S_CitizenData data_ct = new S_CitizenData();
            // The citizen GUID is the mercenary GUID plus 1000, so mercenary 5 becomes 1005. Only
            // template, level, HP, attack and defense are copied.
            data_ct.guid = data_s.guid + 1000;
            data_ct.tmpID = data_s.tmpID;
            data_ct.normalLV = data_s.normalLV;
            data_ct.maxHP = data_s.maxHP;
            data_ct.attack = data_s.attack;
            data_ct.defense = data_s.defense;
            Project2App.instance.combatManager.ReplayData.offenseSideCitizenData.Add(data_ct);
        }
        else
        {
            // Outside that case, including replays where this role is the defender, the mercenary
            // is stored at iIndex through UpdateRoleMercenaryIn.
            Project2App.instance.roleSystem.UpdateRoleMercenaryIn(castObj.iRoleDBID, castObj.iIndex, data_s);
        }
    }

    void _JSONPG_StoC_RoleSync_RoleMailData(object data)
    {
        JSONPG_StoC_RoleSync_RoleMailData castObj = data as JSONPG_StoC_RoleSync_RoleMailData;
        S_MailData data_s = new S_MailData();

        //CheckNull
        if (castObj.SendTime.Length == 0) { castObj.SendTime = "1900/01/01"; }
        // Send and valid times get the empty-string guard before the parses below.
        if (castObj.ValidTime.Length == 0) { castObj.ValidTime = "1900/01/01"; }

        data_s.mailDBID = castObj.iMailDBID;
        data_s.mailType = castObj.emMailType;
        data_s.sendTime = DateTime.Parse(castObj.SendTime);
        data_s.validTime = DateTime.Parse(castObj.ValidTime);
        data_s.senderName = castObj.strSenderName;
        data_s.title = castObj.strTitle;
        data_s.content = castObj.strContent;
        data_s.link = castObj.strLink;
        data_s.giftBoxID = castObj.iGiftBoxID;
        data_s.moneyType = castObj.emMoneyType;
        data_s.moneyCount = castObj.iMoneyCount;
        data_s.attachState = castObj.iAttachState;

        Project2App.instance.roleSystem.UpdateRoleMailData(castObj.iRoleDBID, castObj.iIndex, data_s);

        // After storing, an open and awake mail panel rebuilds its whole list through
        // InitMailList.
        if (Singleton<GUIMessage>.m_IsAwake && Singleton<GUIMessage>.instance.gameObject.activeInHierarchy) { Singleton<GUIMessage>.instance.InitMailList(); }
    }

    void _JSONPG_StoC_RoleSync_RoleFriendData(object data)
    {
        JSONPG_StoC_RoleSync_RoleFriendData castObj = data as JSONPG_StoC_RoleSync_RoleFriendData;
        // iRoleDBID is the role that owns the friend list, and iFRoleDBID is the friend's own role
        // ID, stored in data_s.roleDBID.
        S_FriendData data_s = new S_FriendData();
        data_s.worldID = castObj.iWorldID;
        data_s.accountDBID = castObj.iAccountDBID;
        data_s.roleDBID = castObj.iFRoleDBID;
        data_s.openID = castObj.strOpenID;
        data_s.roleName = castObj.strRoleName;
        data_s.gameLv = castObj.iGameLv;
        data_s.pvpExp = castObj.iPvpExp;
        data_s.guildName = castObj.strGuildName;
        data_s.guildIcon1 = castObj.iGuildIcon1;
        data_s.guildIcon2 = castObj.iGuildIcon2;
        data_s.guildIcon3 = castObj.iGuildIcon3;
        data_s.country = castObj.strCountry;
        Project2App.instance.roleSystem.UpdateRoleFriendData(castObj.iRoleDBID, castObj.iIndex, data_s);
    }

    void _JSONPG_StoC_RoleSync_RoleTrapData(object data)
    {
        JSONPG_StoC_RoleSync_RoleTrapData castObj = data as JSONPG_StoC_RoleSync_RoleTrapData;
        S_TrapData data_s = new S_TrapData();
        // The trap's GUID is its iIndex; the packet has no separate GUID field.
        data_s.guid = castObj.iIndex;
        data_s.tmpID = castObj.iTmpID;
        data_s.roadGUID = castObj.iRoadGUID;

        // Traps of the replay's defending role go to defenseSideTrapData instead of the role
        // system, in arrival order.
        if (Project2App.instance.combatManager.m_ReplayFlag == 1 && Project2App.instance.combatManager.m_ReplayRoleDBID_Def == castObj.iRoleDBID)
        {
            if (Project2App.instance.combatManager.ReplayData.defenseSideTrapData == null)
            {
                Project2App.instance.combatManager.ReplayData.defenseSideTrapData = new List<S_TrapData>();
            }
            Project2App.instance.combatManager.ReplayData.defenseSideTrapData.Add(data_s);
        }
        else
        {
            Project2App.instance.roleSystem.UpdateRoleTrapData(castObj.iRoleDBID, castObj.iIndex, data_s);
        }
    }

    void _JSONPG_StoC_RoleSync_Done(object data)
    {
        JSONPG_StoC_RoleSync_Done castObj = data as JSONPG_StoC_RoleSync_Done;

        // roleDBID selects one of two paths below: the player's own completed sync, or a combat
        // defender's.
        int roleDBID = castObj.iRoleDBID;

        // The player's own role outside practise mode takes the full completion path. In practise
        // mode, or for any other role, the packet is checked as a possible combat defender
        // instead.
        if (Project2App.instance.roleSystem.GetRoleData().roleDBID == roleDBID && !Project2App.instance.combatManager.IsPractiseMode())
        {
            // In the Farm state the analytics manager gets the account name, role name, world ID
            // and game level, all read from role data filled in by earlier packets.
            if (castObj.emGameState == ENUM_RoleGameState.ENUM_RoleGameState_Farm)
            {
                Project2App.instance.m_TalkingDataManager.SetAccount(Project2App.instance.roleSystem.GetRoleData().accountData.accountName);
                Project2App.instance.m_TalkingDataManager.SetAccountName(Project2App.instance.roleSystem.GetRoleData().baseRoleData.roleName);
                Project2App.instance.m_TalkingDataManager.SetGameServer((Project2App.instance.serverSevice.GetGameClient().GetWorldID()).ToString());
                Project2App.instance.m_TalkingDataManager.SetLevel(Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv);

                // This reads tempRoleData.gameState before SetTemp_GameState runs below, so it
                // sees the state from before this packet. A pending WaitFightEnd invoke is
                // cancelled only when that earlier state was Defense.
                if (Project2App.instance.roleSystem.m_PlayerRoleData.tempRoleData.gameState == ENUM_RoleGameState.ENUM_RoleGameState_Defense && GUILogin.instance.IsInvoking("WaitFightEnd"))
                {
                    GUILogin.instance.CancelInvoke("WaitFightEnd");
                }
                // The empty check comes first, so Substring is not reached for an empty open ID.
                // An ID starting with 1_ sets the bound open ID type to Facebook.
                if (Project2App.instance.roleSystem.m_PlayerRoleData.accountData.openID != "" && Project2App.instance.roleSystem.m_PlayerRoleData.accountData.openID.Substring(0, 2) == "1_")
                {
                    Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID = ENUM_OpenIDType.ENUM_OpenID_Facebook;
                }                

                // Defense history and mail list updates run after the analytics and open ID steps,
                // still only in the Farm state.
                Project2App.instance.m_GameDataManager.m_GameSystemData.UpdateNewDefenseHistory();                
                Project2App.instance.m_GameDataManager.m_GameSystemData.UpdateNewNewMailList();

                //查詢ServerTime
                JsonSlot_SystemCmd.GetServerNowTime();
            }

            // The switch below reads tempRoleData.gameState after SetTemp_GameState has run with
            // this packet's state.
            Project2App.instance.roleSystem.SetTemp_GameState(roleDBID, castObj.emGameState);

            switch (Project2App.instance.roleSystem.m_PlayerRoleData.tempRoleData.gameState)
            {
                // Farm shows its loading message, passes 0.3 and 3.0 to the loading progress bar
                // and starts the temple's god power create and upgrade processes. Defense only
                // shows its message, and Null or any other state does nothing here.
                case ENUM_RoleGameState.ENUM_RoleGameState_Farm:
                GUILogin.instance.ShowMessage(GameDataDB.StrID(509), 0.0f);
                GUILogin.instance.DynamicUpdateLoadingProgressBar(0.3f, 3.0f);
                    Singleton<GUITemple>.instance.GodPowerCreateProcessInvoke();
                    Singleton<GUITemple>.instance.GodPowerUpgradeProcessInvoke();
                    break;
                case ENUM_RoleGameState.ENUM_RoleGameState_Defense:
                    GUILogin.instance.ShowMessage(GameDataDB.StrID(510), 0.1f);
                    break;
                case ENUM_RoleGameState.ENUM_RoleGameState_Null:
                    break;
            }
            // DBFCheck runs after each completed sync for the player's role outside practise mode,
            // whatever the game state.
            ClientCommand.DBFCheck(null);
        }
        else if (!Project2App.instance.m_VisitSystem.BeginReciveDataFlag && Project2App.instance.combatManager.GetCombatData().defRoleDBID == roleDBID)
        {
            // For a role that is the current combat's defender, and only while the visit system is
            // not receiving data, building combat data is built, and only for PvP and event
            // combats.
            if (Project2App.instance.combatManager.GetCombatData().combatMode == ENUM_CombatSysType.ENUM_CombatSys_PvP ||
                Project2App.instance.combatManager.GetCombatData().combatMode == ENUM_CombatSysType.ENUM_CombatSys_Event)
            {
                Project2App.instance.combatManager.InitBuildingCombatData_StoC();
            }
        }
    }

    void _JSONPG_StoC_ReceiveItemMallPoint(object data)
    {
        // Item mall point notices are dropped entirely while the map is in combat mode; nothing is
        // kept to show later.
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
        {
            return;
        }

        JSONPG_StoC_ReceiveItemMallPoint castObj = data as JSONPG_StoC_ReceiveItemMallPoint;

        string message;
        // Only five service types have a message. Any other type returns without showing anything.
        switch (castObj.emType)
        {
            case ENUM_ItemMallServiceType.ENUM_IMService_MapExpandBonus:
                message = GameDataDB.StrID(6001);
                break;
            case ENUM_ItemMallServiceType.ENUM_IMService_GameLvUpgradeBonus:
                message = GameDataDB.StrID(6002);
                break;
            case ENUM_ItemMallServiceType.ENUM_IMService_PvpDefBonus:
                message = GameDataDB.StrID(6003);
                break;
            case ENUM_ItemMallServiceType.ENUM_IMService_OpenGiftBox:
                message = GameDataDB.StrID(6004);
                break;
            case ENUM_ItemMallServiceType.ENUM_IMService_GuildMercenary:
                message = GameDataDB.StrID(6005);
                break;
            default:
                return;
        }
        // The count is formatted into localised string 6009 and appended to the type message, and
        // the combined text is shown in an OK box.
        message += string.Format(GameDataDB.StrID(6009), castObj.iCount);
        Singleton<GUIMessageBox>.instance.Show(message, GameDataDB.StrID(6010), ENUM_MessageBoxType.OK);
    }

    void _JSONPG_StoC_DailyReset(object data)
    {
        JSONPG_StoC_DailyReset castObj = data as JSONPG_StoC_DailyReset;
        // Passes the week flag from the packet to the role system's daily reset.
        Project2App.instance.roleSystem.DailyReset(castObj.iWeekUpdate);
    }

    void _JSONPG_StoC_OfflineBuildingFinish(object data) 
    {
        JSONPG_StoC_OfflineBuildingFinish castObj = data as JSONPG_StoC_OfflineBuildingFinish;
        // Five building GUID fields are packed in order into a fixed array of five and handed over
        // in one call.
        int[] buildingGUID = new int[5];
        buildingGUID[0] = castObj.iBuildingGUID_0;
        buildingGUID[1] = castObj.iBuildingGUID_1;
        buildingGUID[2] = castObj.iBuildingGUID_2;
        buildingGUID[3] = castObj.iBuildingGUID_3;
        buildingGUID[4] = castObj.iBuildingGUID_4;
        Project2App.instance.roleSystem.UpdateRoleOfflineFinishBuildings(buildingGUID);
    }

    void _JSONPG_StoC_VisitorData(object data)
    {
        JSONPG_StoC_VisitorData castObj = data as JSONPG_StoC_VisitorData;
        // Visits by the player's own role are ignored.
        if (Project2App.instance.roleSystem.GetRoleData().roleDBID == castObj.iRoleDBID) { return; }
        // Two parallel lists hold open IDs and names. They are changed together, so index i of
        // each describes the same visitor.
        List<string> m_PlayerTouristsID = Project2App.instance.m_GameDataManager.m_GameSystemData.PlayerTouristOpenIDs;
        List<string> m_PlayerTouristsName = Project2App.instance.m_GameDataManager.m_GameSystemData.PlayerTouristNames;
        bool checkSame = false;
        // The duplicate check compares open IDs only. A known visitor arriving with a new name
        // keeps the earlier name and position.
        for (int i = 0; i < m_PlayerTouristsID.Count; i++)
        {
            if (m_PlayerTouristsID[i] == castObj.strOpenID) { checkSame = true; break; }
        }
        if (!checkSame)
        {
            // The lists keep at most ten visitors. With ten already present, the oldest entry at
            // index 0 is removed from both before appending, so an eleventh distinct visitor
            // leaves the count at ten.
            if (m_PlayerTouristsID.Count >= 10)
            {
                m_PlayerTouristsID.RemoveAt(0);
                m_PlayerTouristsName.RemoveAt(0);
            }
            m_PlayerTouristsID.Add(castObj.strOpenID);
            m_PlayerTouristsName.Add(castObj.strRoleName);
        }
    }

    void _JSONPG_StoC_RoleSetValueResult(object data)
    {
        JSONPG_StoC_RoleSetValueResult castObj = data as JSONPG_StoC_RoleSetValueResult;
        string messageContent;

        // A result of 0 shows a debug message box with the type and value. The switch below still
        // runs, but only applies a change when iResult is 1, so any other result, such as 2,
        // neither reports nor applies.
        if (castObj.iResult == 0)
        {
            messageContent = "RoleSetValue failed, Type=" + castObj.emType + ", Value=" + castObj.iValue;
            Singleton<GUIMessageBox>.instance.DebugShow(messageContent, "_JSONPG_StoC_RoleSetValueResult Failed!", ENUM_MessageBoxType.OK);
        }
        
        switch (castObj.emType)
        {
            case ENUM_RoleSyncType.ENUM_RoleSyncType_LanguageType:
                if (castObj.iResult == 1)
                {
                    // The int value is cast straight to the enum; the cast does not check whether
                    // the value is a defined member.
                    ENUM_LanguageType curLanguageType = (ENUM_LanguageType)castObj.iValue;
                    Project2App.instance.roleSystem.UpdateRoleLanguageType(curLanguageType);
                }
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_Platform:
                if (castObj.iResult == 1)
                {
                    ENUM_GamePlatform curPlatform = (ENUM_GamePlatform)castObj.iValue;
                    Project2App.instance.roleSystem.UpdateRolePlatform(curPlatform);
                }
                break;
        }
    }

    void _JSONPG_StoC_RoleSetStringResult(object data)
    {
        JSONPG_StoC_RoleSetStringResult castObj = data as JSONPG_StoC_RoleSetStringResult;
        string messageContent;
        // The wait dialog is closed first, whatever the result.
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (castObj.iResult == 0)
        {
            messageContent = "RoleSetString failed, Type=" + castObj.emType + ", String=" + castObj.strContent;
            Singleton<GUIMessageBox>.instance.DebugShow(messageContent, "_JSONPG_StoC_RoleSetStringResult Failed!", ENUM_MessageBoxType.OK);
        }

        switch (castObj.emType)
        {
            case ENUM_RoleSyncType.ENUM_RoleSyncType_RoleName:
                // NameInput receives every result, success or not. Only when iResult is 1 is the
                // name stored, TalkingData started and the newbie gacha notification scheduled.
                Singleton<NameInput>.instance.GetSetNameResult(castObj.iResult, castObj.strContent);
                if (castObj.iResult == 1)
                {
                    Project2App.instance.roleSystem.UpdateRoleName(castObj.strContent);

                    //啟用TalkingData
                    Project2App.instance.m_TalkingDataManager.FirstLog();
                    Project2App.instance.m_TalkingDataManager.OnReward(500, "Initial");

                    Project2App.instance.LocalNotificationSys.localNotificationData.NotificationForNewbieGacha();
                }
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_Country:
                // The country string is stored without checking iResult.
                Project2App.instance.roleSystem.UpdateRoleCountry(castObj.strContent);
                break;
        }
    }

    void _JSONPG_StoC_CheckDBFMD5Result(object data)
    {
        JSONPG_StoC_CheckDBFMD5Result castObj = data as JSONPG_StoC_CheckDBFMD5Result;
        if (castObj.iResult == 0)
        {
            // Only a failed check (iResult 0) is shown, with the file name appended to the
            // message. Other results produce nothing.
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1711) + " " + castObj.FileName, GameDataDB.StrID(1710), ENUM_MessageBoxType.OK);
        }
    }

    void _JSONPG_StoC_SetSocialFriendInGameResult(object data)
    {
        JSONPG_StoC_SetSocialFriendInGameResult castObj = data as JSONPG_StoC_SetSocialFriendInGameResult;
        Singleton<GUIWaitServerResponse>.instance.CloseEX();
        // The wait dialog closes for every reply, but only a successful type-0 reply changes role
        // data, storing iCount for the player's own role.
        if (castObj.iResult == 1 && castObj.iType == 0)
        {
            Project2App.instance.roleSystem.UpdateRoleOrgFBFriendInGame(Project2App.instance.roleSystem.GetRoleData().roleDBID, castObj.iCount);
        }
    }

    /// <summary>
    /// Sends the request and returns true straight away. The true only means a send was issued; any
    /// outcome comes later through the result listener registered above.
    /// </summary>
    public static bool RoleSetValue(ENUM_RoleSyncType type, int value)
    {
        SwdServerService.send(new JSONPG_CtoS_RoleSetValue()
        {
            emType = type,
            iValue = value
        });
        return true;
    }

    /// <summary>
    /// Same pattern as RoleSetValue, with a string payload. The reply is handled by the string
    /// result callback, which also closes the wait dialog.
    /// </summary>
    public static bool RoleSetString(ENUM_RoleSyncType type, string content)
    {
        SwdServerService.send(new JSONPG_CtoS_RoleSetString()
        {
            emType = type,
            strContent = content
        });
        return true;
    }

    /// <summary>
    /// Sends a file name and code pair with no return value. A mismatch would be shown only if the
    /// reply handler receives iResult 0.
    /// </summary>
    public static void CheckDBFMD5(string FileName, string Code)
    {
        SwdServerService.send(new JSONPG_CtoS_CheckDBFMD5()
        {
            FileName = FileName,
            Code = Code
        });
    }

    public static bool SetUserGuideFlag(int flagID, bool value)
    {
        // Flag IDs outside 0 to 63 return false without sending anything, for example 64 or -1.
        // Valid IDs send the bool as 1 or 0.
        if (flagID < 0 || flagID >= 64)
        { return false; }

        SwdServerService.send(new JSONPG_CtoS_SetUserGuideFlag()
        {
            iFlagID = flagID,
            iValue = value ? 1 : 0
        });
        return true;
    }

    /// <summary>
    /// Sends type and count and returns true at once. Role data changes only when the reply has
    /// iResult 1 and iType 0.
    /// </summary>
    public static bool SetSocialFriendInGame(int type, int count)
    {
        SwdServerService.send(new JSONPG_CtoS_SetSocialFriendInGame()
        {
            iType = type,
            iCount = count
        });
        return true;
    }

    /// <summary>
    /// Sends the chosen summon level and returns true. This method does not change the local value;
    /// that happens through the ChooseSummonLV sync type.
    /// </summary>
    public static bool SetChooseSummonLV(int iChooseSummonLV)
    {
        SwdServerService.send(new JSONPG_CtoS_SetChooseSummonLV()
        {
            iChooseSummonLV = iChooseSummonLV
        });
        return true;
    }
}
