/*
 * Declares plain message classes whose public fields hold the message contents; none of them has
 * methods. Each class sets its own int PKID default. The prefixes mark direction: the quest
 * handler receives StoC classes and sends CtoS classes. Several request and reply pairs use
 * adjacent PKIDs, such as 220 and 221. The RoleSync classes all carry iRoleDBID and come in two
 * shapes: _All classes spell out every slot as numbered fields, while single-entry classes carry
 * one slot plus an iIndex. Times and cooldowns are carried as strings throughout.
 */
using Robot;

/// <summary>
/// Pairs one role id with an open id string.
/// </summary>
public class JSONPG_StoC_RoleSync_OpenID
{
    public int PKID = 120;
    public int iRoleDBID;
    public string strOpenID;
}

/// <summary>
/// emType picks which role setting is synced. iValue, fValue and tValue give one slot each for an
/// int, float or string value. Its PKID of 270 sits far from the other RoleSync classes.
/// </summary>
public class JSONPG_StoC_RoleSync_Value
{
    public int PKID = 270;
    public int iRoleDBID;
    public ENUM_RoleSyncType emType;
    public int iValue;
    public float fValue;
    public string tValue;
}
/// <summary>
/// Full base record of a role. The time and cooldown fields, such as ProtectCD, JoinGuildCD and
/// PvpRivalListCD, are strings, so the receiver must parse them. Numbered groups are separate
/// fields rather than arrays, so changing a group's size means adding or removing fields here.
/// </summary>
public class JSONPG_StoC_RoleSync_BaseRoleData
{
    public int PKID = 130;
    public int iRoleDBID;
    public string strRoleName;
    public string CreateTime;
    public string LastLoginTime;
    public string LastLogoutTime;
    public string LastDailyResetTime;
    public string LastRefreshDailyRTime;
    public string ProtectEndTime;
    public string ProtectCD;
    public string PvpRivalListCD;
    public int iRefreshRivalListCount;
    public int iRefreshRivalListCount_IM;
    public int iZoneMsgFreeCount;
    public string JoinGuildCD;
    public int iGuildDBID;
    public int iOptionValue;
    /// <summary>
    /// Each item mall point kind, P and G, comes as a current value plus a Sum field.
    /// </summary>
    public int iItemMallPointP;
    public int iItemMallPointPSum;
    public int iItemMallPointG;
    public int iItemMallPointGSum;
    public int iBonusPoint;
    public int iStarChip;
    public int iGold;
    public int iSP;
    public int iEvolutionPoint0;
    public int iEvolutionPoint1;
    public int iEvolutionPoint2;
    public int iEvolutionPoint3;
    public int iMapExpandLv;
    public int iGameLv;
    public int iGameExp;
    public int iPvpLv;
    public int iPvpExp;
    public ENUM_LanguageType emLanguageType;
    public ENUM_GamePlatform emPlatform;
    public int iUserGuideFlag1;
    public int iUserGuideFlag2;
    public int iOrgFBFriendInGame;
    public string strCountry;
    public int iGachaLv_IM;
    public int iGachaExp_IM;
    public int iGachaLv_SP;
    public int iChooseSummonLV;
    /// <summary>
    /// Two gacha score sets, IM and SP, each numbered 0 to 4.
    /// </summary>
    public int iGachaScore_IM_0;
    public int iGachaScore_IM_1;
    public int iGachaScore_IM_2;
    public int iGachaScore_IM_3;
    public int iGachaScore_IM_4;
    public int iGachaScore_SP_0;
    public int iGachaScore_SP_1;
    public int iGachaScore_SP_2;
    public int iGachaScore_SP_3;
    public int iGachaScore_SP_4;
    public int iVisitorGift_Total;
    public int iVisitorGift_IM;
    public int iVisitorEmployTmpID;
    public int iResGoldMax;
    public int iResSPMax;
    public int iCastleLv;
    /// <summary>
    /// Two time card sets, plain and Ninety, each with a template id, progress and state.
    /// </summary>
    public int iTimeCard_TmpID;
    public int iTimeCard_Progress;
    public int iTimeCard_State;
    public int iTimeCard_Ninety_TmpID;
    public int iTimeCard_Ninety_Progress;
    public int iTimeCard_Ninety_State;
}

/// <summary>
/// The whole barrack in one message: 40 citizen GUID slots numbered _0 to _39. The class below
/// carries one slot at a time, chosen by iIndex.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleBarrackData_All
{
    public int PKID = 135;
    public int iRoleDBID;
    public int iCitizenGUID_0;
    public int iCitizenGUID_1;
    public int iCitizenGUID_2;
    public int iCitizenGUID_3;
    public int iCitizenGUID_4;
    public int iCitizenGUID_5;
    public int iCitizenGUID_6;
    public int iCitizenGUID_7;
    public int iCitizenGUID_8;
    public int iCitizenGUID_9;
    public int iCitizenGUID_10;
    public int iCitizenGUID_11;
    public int iCitizenGUID_12;
    public int iCitizenGUID_13;
    public int iCitizenGUID_14;
    public int iCitizenGUID_15;
    public int iCitizenGUID_16;
    public int iCitizenGUID_17;
    public int iCitizenGUID_18;
    public int iCitizenGUID_19;
    public int iCitizenGUID_20;
    public int iCitizenGUID_21;
    public int iCitizenGUID_22;
    public int iCitizenGUID_23;
    public int iCitizenGUID_24;
    public int iCitizenGUID_25;
    public int iCitizenGUID_26;
    public int iCitizenGUID_27;
    public int iCitizenGUID_28;
    public int iCitizenGUID_29;
    public int iCitizenGUID_30;
    public int iCitizenGUID_31;
    public int iCitizenGUID_32;
    public int iCitizenGUID_33;
    public int iCitizenGUID_34;
    public int iCitizenGUID_35;
    public int iCitizenGUID_36;
    public int iCitizenGUID_37;
    public int iCitizenGUID_38;
    public int iCitizenGUID_39;
}

/// <summary>
/// Single barrack slot: iIndex names which of the 40 numbered slots in the _All form is being sent.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleBarrackData
{
    public int PKID = 136;
    public int iRoleDBID;
    public int iIndex;
    public int iCitizenGUID;
}


/// <summary>
/// Twenty achievement entries, _0 to _19, each a triple of reward stage, finish stage and value.
/// The class below, PKID 138, carries one such triple with an iIndex.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleAchievement_All
{
    public int PKID = 137;
    public int iRoleDBID;
    public int iRewardStage_0;
    public int iFinishStage_0;
    public int iValue_0;
    public int iRewardStage_1;
    public int iFinishStage_1;
    public int iValue_1;
    public int iRewardStage_2;
    public int iFinishStage_2;
    public int iValue_2;
    public int iRewardStage_3;
    public int iFinishStage_3;
    public int iValue_3;
    public int iRewardStage_4;
    public int iFinishStage_4;
    public int iValue_4;
    public int iRewardStage_5;
    public int iFinishStage_5;
    public int iValue_5;
    public int iRewardStage_6;
    public int iFinishStage_6;
    public int iValue_6;
    public int iRewardStage_7;
    public int iFinishStage_7;
    public int iValue_7;
    public int iRewardStage_8;
    public int iFinishStage_8;
    public int iValue_8;
    public int iRewardStage_9;
    public int iFinishStage_9;
    public int iValue_9;
    public int iRewardStage_10;
    public int iFinishStage_10;
    public int iValue_10;
    public int iRewardStage_11;
    public int iFinishStage_11;
    public int iValue_11;
    public int iRewardStage_12;
    public int iFinishStage_12;
    public int iValue_12;
    public int iRewardStage_13;
    public int iFinishStage_13;
    public int iValue_13;
    public int iRewardStage_14;
    public int iFinishStage_14;
    public int iValue_14;
    public int iRewardStage_15;
    public int iFinishStage_15;
    public int iValue_15;
    public int iRewardStage_16;
    public int iFinishStage_16;
    public int iValue_16;
    public int iRewardStage_17;
    public int iFinishStage_17;
    public int iValue_17;
    public int iRewardStage_18;
    public int iFinishStage_18;
    public int iValue_18;
    public int iRewardStage_19;
    public int iFinishStage_19;
    public int iValue_19;
}

public class JSONPG_StoC_RoleSync_RoleAchievement
{
    public int PKID = 138;
    public int iRoleDBID;
    public int iIndex;
    public int iRewardStage;
    public int iFinishStage;
    public int iValue;
}

/// <summary>
/// Ten hard levels, _0 to _9. The next class, PKID 140, carries one of them by iIndex.
/// </summary>
public class JSONPG_StoC_RoleSync_RolePveData_All
{
    public int PKID = 139;
    public int iRoleDBID;
    public int iHardLv_0;
    public int iHardLv_1;
    public int iHardLv_2;
    public int iHardLv_3;
    public int iHardLv_4;
    public int iHardLv_5;
    public int iHardLv_6;
    public int iHardLv_7;
    public int iHardLv_8;
    public int iHardLv_9;
}

public class JSONPG_StoC_RoleSync_RolePveData
{
    public int PKID = 140;
    public int iRoleDBID;
    public int iIndex;
    public int iHardLv;
}

/// <summary>
/// Five event entries, _0 to _4, each made of a template id, an end time string and a progress
/// value. PKID 142 below is the one-entry form.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleEventData_All
{
    public int PKID = 141;
    public int iRoleDBID;
    public int iTmpID_0;
    public string EndTime_0;
    public int iProgress_0;
    public int iTmpID_1;
    public string EndTime_1;
    public int iProgress_1;
    public int iTmpID_2;
    public string EndTime_2;
    public int iProgress_2;
    public int iTmpID_3;
    public string EndTime_3;
    public int iProgress_3;
    public int iTmpID_4;
    public string EndTime_4;
    public int iProgress_4;
}

public class JSONPG_StoC_RoleSync_RoleEventData
{
    public int PKID = 142;
    public int iRoleDBID;
    public int iIndex;
    public int iTmpID;
    public string EndTime;
    public int iProgress;
}

/// <summary>
/// Login bonus state: day and week update values, a PvP level, progress, and six gift boxes, _0 to
/// _5, each paired with a state.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleLoginBonusData_All
{
    public int PKID = 143;
    public int iRoleDBID;
    public int iDayUpdate;
    public int iWeekUpdate;
    public int iPvpLv;
    public int iProgress;
    public int iGiftBoxTmpID_0;
    public int iState_0;
    public int iGiftBoxTmpID_1;
    public int iState_1;
    public int iGiftBoxTmpID_2;
    public int iState_2;
    public int iGiftBoxTmpID_3;
    public int iState_3;
    public int iGiftBoxTmpID_4;
    public int iState_4;
    public int iGiftBoxTmpID_5;
    public int iState_5;
}

/// <summary>
/// Slot bonus state: pay and free counts, two time strings, and fourteen slot boxes, _0 to _13,
/// each paired with a state.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleSlotBonusData_All
{
    public int PKID = 145;
    public int iRoleDBID;
    public int iPayCount;
    public int iFreeSlotCount;
    public string RefreshTime;
    public string AvailableTime;
    public int iSlotBoxTmpID_0;
    public int iState_0;
    public int iSlotBoxTmpID_1;
    public int iState_1;
    public int iSlotBoxTmpID_2;
    public int iState_2;
    public int iSlotBoxTmpID_3;
    public int iState_3;
    public int iSlotBoxTmpID_4;
    public int iState_4;
    public int iSlotBoxTmpID_5;
    public int iState_5;
    public int iSlotBoxTmpID_6;
    public int iState_6;
    public int iSlotBoxTmpID_7;
    public int iState_7;
    public int iSlotBoxTmpID_8;
    public int iState_8;
    public int iSlotBoxTmpID_9;
    public int iState_9;
    public int iSlotBoxTmpID_10;
    public int iState_10;
    public int iSlotBoxTmpID_11;
    public int iState_11;
    public int iSlotBoxTmpID_12;
    public int iState_12;
    public int iSlotBoxTmpID_13;
    public int iState_13;
}

/// <summary>
/// One road entry: GUID, road id and x, y position, with iIndex naming the slot.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleRoadData
{
    public int PKID = 150;
    public int iRoleDBID;
    public int iIndex;
    public int iGUID;
    public int iRoadID;
    public int x;
    public int y;
}

/// <summary>
/// One building entry. bRoadConnect is an int, not a bool. iValue0 to iValue9 are ten numbered ints
/// whose meaning the class does not name.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleBuildingData
{
    public int PKID = 151;
    public int iRoleDBID;
    public int iIndex;
    public int iGUID;
    public int iBuildingID;
    public int x;
    public int y;
    public int iHP;
    public string CreateTime;
    public int bRoadConnect;
    public ENUM_BuildingState emState;
    public string BuffEndTime;
    public int iValue0;
    public int iValue1;
    public int iValue2;
    public int iValue3;
    public int iValue4;
    public int iValue5;
    public int iValue6;
    public int iValue7;
    public int iValue8;
    public int iValue9;
}

/// <summary>
/// One decoration entry: template id and x, y position.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleDecoData
{
    public int PKID = 152;
    public int iRoleDBID;
    public int iIndex;
    public int iTmpID;
    public int x;
    public int y;
}

/// <summary>
/// One citizen. MaxHP, Attack, Defense, Gold and SP appear as plain stats, and MaxHP, Attack and
/// Defense also have iQuility_ counterparts, spelled as the field names are.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleCitizenData
{
    public int PKID = 160;
    public int iRoleDBID;
    public int iIndex;
    public int iGUID;
    public int iNameID;
    public int iCitizenID;
    public int iNormalLV;
    public int iEXP;
    public int iBunkerGUID;
    public int iBizGUID;
    public int iOptionValue;
    public int iMaxHP;
    public int iAttack;
    public int iDefense;
    public int iGold;
    public int iSP;
    public int iQuility_MaxHP;
    public int iQuility_Attack;
    public int iQuility_Defense;
    public int iQuility_Gold;
    public int iQuility_SP;
}


/// <summary>
/// One combat history entry. uiCombatDBID is a string despite its prefix. The ten attacking troop
/// template ids are fields 0 to 9, and the rival's name, open id, guild, three icons, level, PvP
/// exp, country and mood are copied into the entry.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleCombatHistory
{
    public int PKID = 161;
    public int iRoleDBID;
    public int iType;
    public int iIndex;
    public string uiCombatDBID;
    public string CreateTime;
    public int iScore;
    public int iDamagePercent;
    public int iGotGold;
    public int iGotSP;
    public int iGotPvpExp;
    public int iBonusTmpID;
    public int iGameLv;
    public int iPvpExp;
    public string strCountry;
    public int iAtkTroopTmpID0;
    public int iAtkTroopTmpID1;
    public int iAtkTroopTmpID2;
    public int iAtkTroopTmpID3;
    public int iAtkTroopTmpID4;
    public int iAtkTroopTmpID5;
    public int iAtkTroopTmpID6;
    public int iAtkTroopTmpID7;
    public int iAtkTroopTmpID8;
    public int iAtkTroopTmpID9;
    public int iValue;
    public int iRivalRoleDBID;
    public string strRivalRoleName;
    public string strRivalOpenID;
    public string strRivalGuildName;
    public int iRivalGuildIcon1;
    public int iRivalGuildIcon2;
    public int iRivalGuildIcon3;
    public int iRivalGameLv;
    public int iRivalPvpExp;
    public string strRivalCountry;
    public int iRivalMood;
}

/// <summary>
/// One quest slot: template id, progress and emState. These parallel the pos, progress and state
/// that UpdateQuestData sends.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleQuestData
{
    public int PKID = 162;
    public int iRoleDBID;
    public int iIndex;
    public int iTmpID;
    public int iProgress;
    public ENUM_QuestState emState;
}

/// <summary>
/// One item entry; iItemDBFID is the only uint field in this file, so a receiver must not assume
/// every id is an int.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleItemData
{
    public int PKID = 163;
    public int iRoleDBID;
    public int iIndex;
    public uint iItemDBFID;
    public string CreateTime;
    public int iCount;
    public int iCoolDown;
}

/// <summary>
/// Per-level PvE result: score plus the gold and SP gained.
/// </summary>
public class JSONPG_StoC_RoleSync_RolePveLevelData
{
    public int PKID = 164;
    public int iRoleDBID;
    public int iIndex;
    public int iScore;
    public int iGotGold;
    public int iGotSP;
}
/// <summary>
/// One god power entry with level, current and waiting counts, a creation order, and two time
/// strings.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleGodPower
{
    public int PKID = 165;
    public int iRoleDBID;
    public int iIndex;
    public int iLv;
    public int iNowCount;
    public int iWaitCount;
    public int iCreateOrder;
    public string CreateTime;
    public string UpgradeTime;
}

/// <summary>
/// One PvP rival: identity and guild fields, the rival's gold and SP resources, and an attack
/// count.
/// </summary>
public class JSONPG_StoC_RoleSync_RolePvpRivalData
{
    public int PKID = 166;
    public int iRoleDBID;
    public int iIndex;
    public int iRivalRoleDBID;
    public string strRoleName;
    public string strOpenID;
    public string strGuildName;
    public int iGuildIcon1;
    public int iGuildIcon2;
    public int iGuildIcon3;
    public int iResGold;
    public int iResSP;
    public int iGameLv;
    public int iPvpExp;
    public string strCountry;
    public int iAttackTimes;
}

/// <summary>
/// One defending citizen for PK, with its defence position and combat stats.
/// </summary>
public class JSONPG_StoC_RoleSync_RolePKDefCitizen
{
    public int PKID = 167;
    public int iRoleDBID;
    public int iIndex;
    public int iCitizenGUID;
    public int iTmpID;
    public int iDefPos;
    public int iNormalLV;
    public int iMaxHP;
    public int iAttack;
    public int iDefense;
}

/// <summary>
/// One incoming mercenary, naming the role it came from, with plain and iQuility_ stats.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleMercenaryIn
{
    public int PKID = 168;
    public int iRoleDBID;
    public int iIndex;
    public int iGUID;
    public int iFromRoleDBID;
    public int iTmpID;
    public int iNormalLV;
    public int iMaxHP;
    public int iAttack;
    public int iDefense;
    public int iQuility_MaxHP;
    public int iQuility_Attack;
    public int iQuility_Defense;
}

/// <summary>
/// One mail entry. SendTime and ValidTime are strings, and attached money is an emMoneyType plus
/// iMoneyCount alongside iGiftBoxID and an int attach state.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleMailData
{
    public int PKID = 169;
    public int iRoleDBID;
    public int iIndex;
    public int iMailDBID;
    public ENUM_MailType emMailType;
    public string SendTime;
    public string ValidTime;
    public string strSenderName;
    public string strTitle;
    public string strContent;
    public string strLink;
    public int iGiftBoxID;
    public ENUM_MoneyType emMoneyType;
    public int iMoneyCount;
    public int iAttachState;
}

/// <summary>
/// One friend, identified across worlds by world id, account id and role id, plus display fields.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleFriendData
{
    public int PKID = 170;
    public int iRoleDBID;
    public int iIndex;
    public int iWorldID;
    public int iAccountDBID;
    public int iFRoleDBID;
    public string strOpenID;
    public string strRoleName;
    public int iGameLv;
    public int iPvpExp;
    public string strGuildName;
    public int iGuildIcon1;
    public int iGuildIcon2;
    public int iGuildIcon3;
    public string strCountry;
}

/// <summary>
/// One trap entry, tied to a road through iRoadGUID.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleTrapData
{
    public int PKID = 171;
    public int iRoleDBID;
    public int iIndex;
    public int iTmpID;
    public int iRoadGUID;
}

/// <summary>
/// Carries the role's emGameState. Its PKID of 199 is above every other RoleSync class except the
/// value sync at 270.
/// </summary>
public class JSONPG_StoC_RoleSync_Done
{
    public int PKID = 199;
    public int iRoleDBID;
    public ENUM_RoleGameState emGameState;
}

/// <summary>
/// Item mall points received, given as a service type and a count.
/// </summary>
public class JSONPG_StoC_ReceiveItemMallPoint
{
    public int PKID = 200;
    public ENUM_ItemMallServiceType emType;
    public int iCount;
}

/// <summary>
/// Carries only a week update value.
/// </summary>
public class JSONPG_StoC_DailyReset
{
    public int PKID = 201;
    public int iWeekUpdate;
}

/// <summary>
/// Up to five building GUIDs in fixed fields _0 to _4. There is no count field, so unused slots can
/// only be told apart by their values.
/// </summary>
public class JSONPG_StoC_OfflineBuildingFinish
{
    public int PKID = 202;
    public int iBuildingGUID_0;
    public int iBuildingGUID_1;
    public int iBuildingGUID_2;
    public int iBuildingGUID_3;
    public int iBuildingGUID_4;
}

/// <summary>
/// A visitor's role id, name and open id.
/// </summary>
public class JSONPG_StoC_VisitorData
{
    public int PKID = 203;
    public int iRoleDBID;
    public string strRoleName;
    public string strOpenID;
}
/// <summary>
/// Client request to set one role value. The reply class below, PKID 221, echoes emType and iValue
/// and adds iResult.
/// </summary>
public class JSONPG_CtoS_RoleSetValue
{
    public int PKID = 220;
    public ENUM_RoleSyncType emType;
    public int iValue;
}

public class JSONPG_StoC_RoleSetValueResult
{
    public int PKID = 221;
    public int iResult;
    public ENUM_RoleSyncType emType;
    public int iValue;
}

/// <summary>
/// String counterpart of the value pair: PKID 222 sends strContent, and 223 echoes it with an
/// iResult.
/// </summary>
public class JSONPG_CtoS_RoleSetString
{
    public int PKID = 222;
    public ENUM_RoleSyncType emType;
    public string strContent;
}

public class JSONPG_StoC_RoleSetStringResult
{
    public int PKID = 223;
    public int iResult;
    public ENUM_RoleSyncType emType;
    public string strContent;
}

/// <summary>
/// Sends a FileName with a Code string. The reply at 231 returns the FileName together with
/// iResult.
/// </summary>
public class JSONPG_CtoS_CheckDBFMD5
{
    public int PKID = 230;
    public string FileName;
    public string Code;
}

public class JSONPG_StoC_CheckDBFMD5Result
{
    public int PKID = 231;
    public int iResult;
    public string FileName;
}

/// <summary>
/// Sets one user guide flag, chosen by iFlagID, to iValue.
/// </summary>
public class JSONPG_CtoS_SetUserGuideFlag
{
    public int PKID = 232;
    public int iFlagID;
    public int iValue;
}

/// <summary>
/// Sends a type and a count. The reply at 235 echoes both and adds iResult.
/// </summary>
public class JSONPG_CtoS_SetSocialFriendInGame
{
    public int PKID = 234;
    public int iType;
    public int iCount;
}

public class JSONPG_StoC_SetSocialFriendInGameResult
{
    public int PKID = 235;
    public int iResult;
    public int iType;
    public int iCount;
}

/// <summary>
/// Carries the single chosen summon level value.
/// </summary>
public class JSONPG_CtoS_SetChooseSummonLV
{
    public int PKID = 236;
    public int iChooseSummonLV;
}
