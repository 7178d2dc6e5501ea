/*
 * Defines the numbers the client shares with other code: the PacketID message codes, a few layer
 * constants and the MsgLv levels attached to log messages. Every PacketID member has an explicit
 * value, so a member's number does not depend on its position in the list. Names are tagged CtoS
 * or StoC. Most CtoS entries sit on an even value, with a StoC result on the next odd value.
 * Features keep to their own numeric ranges. Nothing here holds state or behavior, so the meaning
 * of each value lives in whatever code matches on it.
 */
using System;
using MsgPack;
using MsgPack.Serialization;
using UnityEngine;

/// <summary>
/// Code elsewhere can match on these numbers, so renumbering a member changes every packet built or
/// recognized with it. Add new members on unused values inside the right feature range. If two
/// members shared a value, they could not be told apart.
/// </summary>
public enum PacketID
{
    //// Login ////
    ENUM_JSONPG_CtoS_CreateAccount			= 1,
    ENUM_JSONPG_StoC_CreateAccountResult	= 2,
    ENUM_JSONPG_CtoS_RetrieveAccount		= 3,
    ENUM_JSONPG_StoC_RetrieveAccountResult	= 4,
    
    //// 登入大廳ENUM_JSONPG_ChangeServer ////
    
    ENUM_JSONPG_CtoS_RequestLogin			= 5,
    ENUM_JSONPG_StoC_LoginResult			= 6,
    ENUM_JSONPG_CtoS_CheckOpenID			= 7,
    ENUM_JSONPG_StoC_CheckOpenIDResult		= 8,
    
    /// <summary>
    /// Value 9 is unassigned, so ChangeServer at 10 starts a new group. Values 13 to 19 and 21 are
    /// also free.
    /// </summary>
    ENUM_JSONPG_StoC_ChangeServer			= 10,
    ENUM_JSONPG_CtoS_ChangeServerLogin		= 11,
    ENUM_JSONPG_StoC_ChangeServerLoginResult = 12,
    ENUM_JSONPG_CtoS_GMCommand				= 20,
    ENUM_JSONPG_CtoS_GetServerNowTime		= 22,
    ENUM_JSONPG_StoC_ServerNowTime			= 23,
    ENUM_JSONPG_StoC_SystemMsg				= 24,
    ENUM_JSONPG_StoC_FixSystemMsg			= 25,
    ENUM_JSONPG_StoC_ZoneMsg                = 26,
    /// <summary>
    /// The order flips here: the StoC Ping holds the even value and the client's PingBack the odd
    /// one after it. PingCheck at 32 goes back to request first, with its result at 33.
    /// </summary>
    ENUM_JSONPG_StoC_Ping					= 30,
    ENUM_JSONPG_CtoS_PingBack				= 31,
    ENUM_JSONPG_CtoS_PingCheck				= 32,
    ENUM_JSONPG_StoC_PingCheckBack			= 33,
    
    ENUM_JSONPG_StoC_GameServerInfo			= 51,
    ENUM_JSONPG_StoC_UpdateAccountData		= 97,
    ENUM_JSONPG_StoC_PlayerRoleGameObjID	= 98,
    ENUM_JSONPG_CtoS_QueryRoleInfo			=99,
    ENUM_JSONPG_StoC_AccountData			= 100,
    ENUM_JSONPG_StoC_LoadRoleDataResult		= 101,
    ENUM_JSONPG_StoC_RoleLoginData			= 102,
    
    ENUM_JSONPG_CtoS_BindOpenID				= 110,
    ENUM_JSONPG_StoC_BindOpenIDResult		= 111,
    ENUM_JSONPG_CtoS_RemoveBindOpenID		= 112,
    ENUM_JSONPG_StoC_RemoveBindOpenIDResult	= 113,
    
    //// Sync Role DB ////
    ENUM_JSONPG_StoC_RoleSync_OpenID				= 120,
    ENUM_JSONPG_StoC_RoleSync_BaseRoleData			= 130,
    ENUM_JSONPG_StoC_RoleSync_RoleBarrackData_All		= 135, // (含英雄經驗值,英雄等級) 
    ENUM_JSONPG_StoC_RoleSync_RoleBarrackData		= 136,
    ENUM_JSONPG_StoC_RoleSync_RoleAchievement_All	= 137,
    ENUM_JSONPG_StoC_RoleSync_RoleAchievement		= 138,
    ENUM_JSONPG_StoC_RoleSync_RolePveData_All		= 139,
    ENUM_JSONPG_StoC_RoleSync_RolePveData			= 140,
    ENUM_JSONPG_StoC_RoleSync_RoleEventData_All		= 141,
    ENUM_JSONPG_StoC_RoleSync_RoleEventData			= 142,
    ENUM_JSONPG_StoC_RoleSync_RoleLoginBonusData_All = 143,
    ENUM_JSONPG_StoC_RoleSync_RoleGlobalMailFlag_All = 144,
    ENUM_JSONPG_StoC_RoleSync_RoleSlotBonusData_All = 145,
    
    ENUM_JSONPG_StoC_RoleSync_RoleRoadData			= 150,
    ENUM_JSONPG_StoC_RoleSync_RoleBuildingData		= 151,
    ENUM_JSONPG_StoC_RoleSync_RoleDecoData			= 152,
    
    ENUM_JSONPG_StoC_RoleSync_RoleCitizenData		= 160,
    ENUM_JSONPG_StoC_RoleSync_RoleCombatHistory		= 161, // 戰鬥 戰報記錄(被過濾掉WenBattleData)
    ENUM_JSONPG_StoC_RoleSync_RoleQuestData			= 162,
    ENUM_JSONPG_StoC_RoleSync_RoleItemData          = 163,
    ENUM_JSONPG_StoC_RoleSync_RolePveLevelData      = 164,
    ENUM_JSONPG_StoC_RoleSync_RoleGodPower			= 165,
    ENUM_JSONPG_StoC_RoleSync_RolePvpRivalData		= 166,
    ENUM_JSONPG_StoC_RoleSync_RolePKDefCitizen		= 167,
    ENUM_JSONPG_StoC_RoleSync_RoleMercenaryIn		= 168,
    ENUM_JSONPG_StoC_RoleSync_RoleMailData		    = 169,
    ENUM_JSONPG_StoC_RoleSync_RoleFriendData		= 170,
    ENUM_JSONPG_StoC_RoleSync_RoleTrapData      	= 171,
    
    /// <summary>
    /// Done sits at the top of the sync range, which leaves 172 to 198 free for further sync
    /// topics.
    /// </summary>
    ENUM_JSONPG_StoC_RoleSync_Done					= 199,
    
    //// Sync Role Bonus ////
    ENUM_JSONPG_StoC_ReceiveItemMallPoint			= 200,
    ENUM_JSONPG_StoC_DailyReset						= 201,
    ENUM_JSONPG_StoC_OfflineBuildingFinish			= 202,
    ENUM_JSONPG_StoC_VisitorData					= 203,
    
    //// Single Value  ////
    ENUM_JSONPG_CtoS_RoleSetValue					= 220,
    ENUM_JSONPG_StoC_RoleSetValueResult				= 221,
    ENUM_JSONPG_CtoS_RoleSetString					= 222,
    ENUM_JSONPG_StoC_RoleSetStringResult			= 223,
    ENUM_JSONPG_CtoS_CheckDBFMD5					= 230,
    ENUM_JSONPG_StoC_CheckDBFMD5Result				= 231,
    ENUM_JSONPG_CtoS_SetUserGuideFlag				= 232,
    ENUM_JSONPG_StoC_SetUserGuideFlagResult			= 233,
    ENUM_JSONPG_CtoS_SetSocialFriendInGame			= 234,
    ENUM_JSONPG_StoC_SetSocialFriendInGameResult	= 235,
    ENUM_JSONPG_CtoS_SetChooseSummonLV				= 236,
    ENUM_JSONPG_StoC_SetChooseSummonLVResult		= 237,

    //// 質量手冊解析封包  ////
    ENUM_JSONPG_StoC_RoleSync_Value					= 270,  
    ENUM_JSONPG_StoC_RoleSync_BuildingAttr_Table	= 271, 
    ENUM_JSONPG_StoC_RoleSync_BuildingAttr_Final	= 272, 
    ENUM_JSONPG_StoC_RoleSync_CitizenAttr_Table		= 273, 
    ENUM_JSONPG_StoC_RoleSync_CitizenAttr_Final		= 274, 
    
    //#####################
    //#####     	#####
    //#####  駐地  #####
    //#####     	#####
    //#####################
// 多功能租將
    ENUM_JSONPG_CtoS_MultiEdit						= 300,
    ENUM_JSONPG_StoC_MultiEditResult				= 301,

// 兵營
    ENUM_JSONPG_CtoS_UnitCreate						= 302,
    ENUM_JSONPG_StoC_UnitCreateResult				= 303,
    
    ENUM_JSONPG_CtoS_UnitCreateCancel				= 304,
    ENUM_JSONPG_StoC_UnitCreateCancelResult			= 305,
    
    /// <summary>
    /// UnitDestroy at 306 and UnitMove at 308 have no result member, and 307 and 309 are
    /// unassigned.
    /// </summary>
    ENUM_JSONPG_CtoS_UnitDestroy					= 306,
    
    ENUM_JSONPG_CtoS_UnitMove						= 308,
  
// 建築
    ENUM_JSONPG_CtoS_BuildingUpgrade				= 310,
    ENUM_JSONPG_StoC_BuildingUpgradeResult			= 311,
    
    ENUM_JSONPG_CtoS_BuildingUpgradeCancel			= 312,
    /// <summary>
    /// This result is spelled Rs rather than Result, as is GodPowerUpgradeCancelRs at 327. Search
    /// by number as well as by name when matching a request to its reply.
    /// </summary>
    ENUM_JSONPG_StoC_BuildingUpgradeCancelRs		= 313,
    
    ENUM_JSONPG_CtoS_BuildingRepair				    = 314, //取消修理功能
    
    /// <summary>
    /// BusinessHarvest at 316, like BuildingRepair at 314, has no result member in this enum.
    /// </summary>
    ENUM_JSONPG_CtoS_BusinessHarvest				= 316,
    
// 進貢台
    ENUM_JSONPG_CtoS_GodPowerCreate					= 320,
    ENUM_JSONPG_StoC_GodPowerCreateResult			= 321,
    
    ENUM_JSONPG_CtoS_GodPowerCreateCancel			= 322,
    ENUM_JSONPG_StoC_GodPowerCreateCancelResult		= 323,
    
    ENUM_JSONPG_CtoS_GodPowerUpgrade				= 324,
    ENUM_JSONPG_StoC_GodPowerUpgradeResult			= 325,
    
    ENUM_JSONPG_CtoS_GodPowerUpgradeCancel			= 326,
    ENUM_JSONPG_StoC_GodPowerUpgradeCancelRs		= 327,
    
    ENUM_JSONPG_CtoS_GetVisitorGift				    = 328,
    ENUM_JSONPG_StoC_GetVisitorGiftResult		    = 329,

// Trap
    ENUM_JSONPG_CtoS_TrapCreate						= 330,
    ENUM_JSONPG_StoC_TrapCreateResult				= 331,
    
    ENUM_JSONPG_CtoS_TrapSetup						= 332,
    ENUM_JSONPG_StoC_TrapSetupResult				= 333,
    
    /// <summary>
    /// These two StoC entries have no CtoS counterpart. BuildingAssign at 350 resumes the request
    /// and result pairing.
    /// </summary>
    ENUM_JSONPG_StoC_GodPowerCompleted				= 348,
    ENUM_JSONPG_StoC_BuildingCompleted				= 349,
    ENUM_JSONPG_CtoS_BuildingAssign					= 350,
    ENUM_JSONPG_StoC_BuildingAssignResult			= 351,

    ENUM_JSONPG_CtoS_SetBunkerDefPos                = 352,   //碉堡指派防守
    ENUM_JSONPG_StoC_SetBunkerDefPosResult          = 353,
    
    ENUM_JSONPG_CtoS_CitizenIntensify				= 354,
    ENUM_JSONPG_StoC_CitizenIntensifyResult			= 355,

    ENUM_JSONPG_CtoS_CitizenEvolution				= 356,
    ENUM_JSONPG_StoC_CitizenEvolutionResult			= 357,
    
    ENUM_JSONPG_CtoS_SetCitizenStaffLock            = 358, // 設定民宿派駐英雄
    ENUM_JSONPG_StoC_SetCitizenStaffLockResult      = 359,

// 英雄房

    ENUM_JSONPG_CtoS_BarrackDeploy					= 360,
    ENUM_JSONPG_StoC_BarrackDeployResult			= 361,

// 酒吧
    ENUM_JSONPG_CtoS_VisitorEmploy					= 362,
    ENUM_JSONPG_StoC_VisitorEmployResult			= 363,
    
    ENUM_JSONPG_CtoS_VisitSomeone					= 364,
    ENUM_JSONPG_StoC_VisitSomeoneResult				= 365,
    
    // 世界廣播
    ENUM_JSONPG_CtoS_SendZoneMsg                    = 366,
    ENUM_JSONPG_StoC_SendZoneMsgResult              = 367,
    
    //##########################
    //#####            ##
    //#####   商城系統   ##
    //#####            ##
    //##########################
    ENUM_JSONPG_StoC_ItemMallBuyHistory				= 400,
    ENUM_JSONPG_StoC_DelItemMallBuyHistory			= 401,
    ENUM_JSONPG_StoC_GachaResult					= 402,
    ENUM_JSONPG_StoC_IAPBuyResult					= 403,
    
    ENUM_JSONPG_CtoS_QueryItemMallPoint				= 410,
    
    ENUM_JSONPG_CtoS_ItemMallBuy					= 420,
    ENUM_JSONPG_StoC_ItemMallBuyResult				= 421,
    
    ENUM_JSONPG_CtoS_GetTimeCardBonus				= 422,
    ENUM_JSONPG_StoC_GetTimeCardBonusResult			= 423,
    
    ENUM_JSONPG_CtoS_UseItem						= 424,
    ENUM_JSONPG_StoC_UseItemResult					= 425,
    
    //##########################
    //#####            		##
    //#####   成就/任務系統   	##
    //#####            		##
    //##########################
    ENUM_JSONPG_CtoS_GetAchievementReward			= 500,
    ENUM_JSONPG_StoC_GetAchievementRewardResult		= 501,
    
    ENUM_JSONPG_CtoS_CompleteAchievement			= 502,
    ENUM_JSONPG_StoC_CompleteAchievementResult		= 503,
    
    ENUM_JSONPG_CtoS_GetQuestReward					= 550,
    ENUM_JSONPG_StoC_GetQuestRewardResult			= 551,
    
    ENUM_JSONPG_CtoS_RefreshDailyRandomQuest		= 552,  // 刷新任務
    ENUM_JSONPG_StoC_RefreshDailyRandomQuestResult	= 553,  
    
    ENUM_JSONPG_CtoS_UpdateQuestData				= 554,  // 操作該任務引數
    ENUM_JSONPG_StoC_UpdateQuestDataResult			= 555,  
    
    ENUM_JSONPG_CtoS_GetLoginBonus					= 600,  // 回鄉精彩活動
    ENUM_JSONPG_StoC_GetLoginBonusResult			= 601,
    
    ENUM_JSONPG_CtoS_GetSlotBonus					= 650,
    ENUM_JSONPG_StoC_GetSlotBonusResult				= 651,
    
    ENUM_JSONPG_CtoS_RefreshSlotBonus				= 652,

    //##########################
    //#####            		##
    //#####   排行榜功能   	##
    //#####            		##
    //##########################
    ENUM_JSONPG_CtoS_GetPvpChart					= 700,
    ENUM_JSONPG_StoC_GetPvpChartResult				= 701,
    /// <summary>
    /// PvpChart at 709 is a separate StoC packet from the GetPvpChart reply at 701.
    /// </summary>
    ENUM_JSONPG_StoC_PvpChart						= 709,
    
    //##########################
    //#####            		##
    //#####   郵件系統  	##
    //#####            		##
    //##########################
    ENUM_JSONPG_CtoS_GetMailAttachment				= 800,
    ENUM_JSONPG_StoC_GetMailAttachmentResult		= 801,
    
    ENUM_JSONPG_CtoS_GetSerialReward				= 802,
    ENUM_JSONPG_StoC_GetSerialRewardResult			= 803,
    
    //#####################
    //#####        #####
    //#####  好友  #####
    //#####        #####
    //#####################
    ENUM_JSONPG_CtoS_AddFriend						= 900,
    ENUM_JSONPG_StoC_AddFriendResult				= 901,
    ENUM_JSONPG_CtoS_DelFriend						= 902,
    ENUM_JSONPG_StoC_DelFriendResult				= 903,
    
    //#####################
    //#####          #####
    //#####  Msg Box #####
    //#####          #####
    //#####################
    ENUM_JSONPG_StoC_SimpleMsgBox					= 1000,
    ENUM_JSONPG_StoC_SimpleErrorMsgBox				= 1001,
    ENUM_JSONPG_StoC_CloseWaitPanel					= 1002,  // 處理斷線跟等待TimeOut
    
    //#####################
    //#####           #####
    //#####  邪惡指數 ####
    //#####           #####
    //#####################
    ENUM_JSONPG_StoC_SendEvilState					= 1050,
    
    //#####################
    //#####        #####
    //#####  戰鬥  #####
    //#####        #####
    //#####################        
    ENUM_JSONPG_CtoS_StartCombat					= 2000,
    ENUM_JSONPG_CtoS_DispatchArmy					= 2002,
    ENUM_JSONPG_CtoS_CastSkill						= 2004,
    ENUM_JSONPG_CtoS_UseGodPower					= 2006,
    ENUM_JSONPG_CtoS_UseGuildMercenary				= 2007,	// 雇工
    ENUM_JSONPG_CtoS_DestroyUnit					= 2008,	// 清除誤攻擊到的建築
    
    ENUM_JSONPG_CtoS_QuitCombat						= 2010,
    ENUM_JSONPG_StoC_QuitCombatResult				= 2011,
    
    /// <summary>
    /// This check starts from the StoC side at 2020. The CtoS answers use 2022 and 2023, not 2021.
    /// </summary>
    ENUM_JSONPG_StoC_RequestVerifyCombatData		= 2020, // 安全檢驗用
    
    ENUM_JSONPG_CtoS_VerifyData_Citizen				= 2022,
    ENUM_JSONPG_CtoS_VerifyData_Building			= 2023,
    
    /// <summary>
    /// ReplayKeyData exists in both directions, CtoS at 2030 and StoC at 2043, so the bare name
    /// does not pick one number.
    /// </summary>
    ENUM_JSONPG_CtoS_ReplayKeyData					= 2030, // Replay
    ENUM_JSONPG_CtoS_GetReplay						= 2040,
    ENUM_JSONPG_StoC_GetReplayResult				= 2041,
    ENUM_JSONPG_StoC_ReplayData						= 2042,
    ENUM_JSONPG_StoC_ReplayKeyData					= 2043,
    /// <summary>
    /// Several groups end with a Done member: RoleSync_Done 199, SendReplayDataDone 2049,
    /// SendCombatDataDone 2051, SendPveGameDataDone 2502 and SendGuildDataDone 3109.
    /// </summary>
    ENUM_JSONPG_StoC_SendReplayDataDone				= 2049,
    
    ENUM_JSONPG_StoC_DefBuildingCombatData			= 2050,
    
    ENUM_JSONPG_StoC_SendCombatDataDone				= 2051,
    
    ENUM_JSONPG_CtoS_SendMood						= 2052,
    
    ENUM_JSONPG_CtoS_RefreshPvpRivalList			= 2100,
    ENUM_JSONPG_StoC_RefreshPvpRivalListResult		= 2101,
    
    ENUM_JSONPG_CtoS_GetCombatDefBonus				= 2102, // 防守方獎勵
    ENUM_JSONPG_StoC_GetCombatDefBonusResult		= 2103,
    
    ENUM_JSONPG_CtoS_PrepareCombat					= 2104,
    ENUM_JSONPG_StoC_PrepareCombatResult			= 2105,
    
    ENUM_JSONPG_CtoS_FinishCombat					= 2106,
    ENUM_JSONPG_StoC_FinishCombatResult				= 2107,

    // Event
    ENUM_JSONPG_CtoS_PrepareEventGame				= 2200,
    ENUM_JSONPG_StoC_PrepareEventGameResult			= 2201,
    
    ENUM_JSONPG_CtoS_FinishEventGame				= 2202,
    ENUM_JSONPG_StoC_FinishEventGameResult			= 2203,

    ENUM_JSONPG_CtoS_GetChallengeRank				= 2204,
    ENUM_JSONPG_StoC_ChallengeData					= 2205,

    // PVE
    ENUM_JSONPG_CtoS_StartPveGame					= 2500,
    ENUM_JSONPG_StoC_StartPveGameResult				= 2501,
    
    ENUM_JSONPG_StoC_SendPveGameDataDone			= 2502,
    
    ENUM_JSONPG_CtoS_GetPveGameBonus				= 2503,
    ENUM_JSONPG_StoC_GetPveGameBonusResult			= 2504,

    ENUM_JSONPG_CtoS_UpgradeHardLv					= 2505,
    ENUM_JSONPG_StoC_UpgradeHardLvResult			= 2506,
    
    //PK
    ENUM_JSONPG_CtoS_PKDefCitizenDeploy				= 2600,
    ENUM_JSONPG_StoC_PKDefCitizenDeployResult		= 2601,
    
    ENUM_JSONPG_CtoS_GetPKRival						= 2602,
    ENUM_JSONPG_StoC_GetPKRivalResult				= 2603,
    
    
    // Share Replay
    ENUM_JSONPG_CtoS_ShareReplay					= 2700,
    
    //#######################
    //#####          	#####
    //#####  公會功能	#####
    //#####          	#####
    //#######################
    
    ENUM_JSONPG_CtoS_FindGuild						= 3000,
    ENUM_JSONPG_StoC_FindGuildResult				= 3001,
    
    ENUM_JSONPG_CtoS_GetGuildList					= 3002,
    ENUM_JSONPG_StoC_GetGuildListResult				= 3003,
    
    ENUM_JSONPG_CtoS_GetGuildMemberData				= 3004,	// 要求 Member DivedPacket
    ENUM_JSONPG_StoC_GetGuildMemberDataResult		= 3005,
    
    // 請求加入公會
    ENUM_JSONPG_CtoS_CreateGuild					= 3020,
    ENUM_JSONPG_StoC_CreateGuildResult				= 3021,
    
    ENUM_JSONPG_CtoS_JoinGuild						= 3022,
    ENUM_JSONPG_StoC_JoinGuildResult				= 3023,
    
    // 離開公會
    ENUM_JSONPG_CtoS_LeaveGuild						= 3024,
    ENUM_JSONPG_StoC_LeaveGuildResult				= 3025,
    
    // 解散公會
    ENUM_JSONPG_CtoS_DismissGuild					= 3026,
    ENUM_JSONPG_StoC_DismissGuildResult				= 3027,
    
    // 公會指派
    ENUM_JSONPG_CtoS_SetMemberTitle					= 3028,
    ENUM_JSONPG_StoC_SetMemberTitleResult			= 3029,
    
    // 公會修改
    ENUM_JSONPG_CtoS_ModifySetting					= 3030,
    ENUM_JSONPG_StoC_ModifySettingResult			= 3031,
    
    // 發送留言
    ENUM_JSONPG_CtoS_SendGuildMsg					= 3032,
    ENUM_JSONPG_StoC_SendGuildMsgResult				= 3033,
    
    // 僱工系統
    ENUM_JSONPG_CtoS_SetupMercenaryOut				= 3050,
    ENUM_JSONPG_StoC_SetupMercenaryOutResult		= 3051,
    
    ENUM_JSONPG_CtoS_HireMercenary					= 3052,
    ENUM_JSONPG_StoC_HireMercenaryResult			= 3053,
    
    ENUM_JSONPG_CtoS_SetMercenaryPos				= 3054,
    ENUM_JSONPG_StoC_SetMercenaryPosResult			= 3055,
    
    ENUM_JSONPG_CtoS_GetMercenaryBonus				= 3056,
    ENUM_JSONPG_StoC_GetMercenaryBonusResult		= 3057,
    
    /// <summary>
    /// Guild data pushes at 3100 to 3103 come before SendGuildDataDone at 3109, leaving 3104 to
    /// 3108 free.
    /// </summary>
    ENUM_JSONPG_StoC_GuildBaseData					= 3100,
    ENUM_JSONPG_StoC_GuildMemberData				= 3101,
    ENUM_JSONPG_StoC_GuildMessageData				= 3102,
    ENUM_JSONPG_StoC_GuildHireHistory				= 3103,
    
    ENUM_JSONPG_StoC_SendGuildDataDone				= 3109,
    
    // SingleValue
    ENUM_JSONPG_StoC_GuildSync_Value				= 3110,
    ENUM_JSONPG_StoC_GuildSync_String				= 3111,
    
    ENUM_JSONPG_StoC_NoticeMercenaryOut				= 3112,
    
    ENUM_JSONPG_StoC_GuildSimpleData				= 3113,	// 公會資料
    
    // 戰報分享
    ENUM_JSONPG_StoC_ShareCombatHistory				= 3114,
    ENUM_JSONPG_StoC_ShareCombatHistoryResult		= 3115,
};

/// <summary>
/// These are const ints 1 to 4. A const value is copied into calling code at compile time, so a
/// change reaches other assemblies only after they are rebuilt.
/// </summary>
public static class LayerDefine
{
    public const int GameObj 		= 1;
    public const int MagicObj	 	= 2;
    public const int DropItemObj 	= 3;
    public const int HealingBallObj = 4;
};

/// <summary>
/// Levels run from ENUM_Normal at 10 up to ENUM_Null at 100. Members are declared in descending
/// order, but only the numbers matter when levels are compared.
/// </summary>
public enum  MsgLv
{
    ENUM_Null = 100,		    //絕對不能輸出
    ENUM_TestCreatMapTime = 91,         //測試生成地圖時間
    ENUM_Important = 90,	//重要訊息
    ENUM_AreaSys	= 53,
    ENUM_Login		= 52,   //登入相關
    ENUM_LoadTime	= 51,	//程式讀取時間
    ENUM_DBF		= 50,	//SLG
    ENUM_NetWork	= 49,	//網路訊息
    ENUM_Notifi		= 48,	//資源推播訊息提示
    ENUM_UserGuide	= 47,	//新手教學內容提示
    ENUM_Combat     = 46,	//戰鬥提示
    ENUM_MainScene	= 45 ,	//MainScene相關
    ENUM_FB			= 44,
    ENUM_Plugin     = 43,   //Plugin相關
    ENUM_Mood       = 42,
    ENUM_UIRoot		= 41,
    ENUM_EvilSys	= 40,
    ENUM_Event      = 39,
    ENUM_Normal = 10,
    /// <summary>
    /// MsgBox shares the value 39 with ENUM_Event. The two compare equal, and turning 39 back into
    /// a name can give either one.
    /// </summary>
    ENUM_MsgBox = 39,
};
