/*
 * Declares the guild message classes as plain public fields, each carrying its own PKID. Client
 * requests use PKIDs from 3000 upward, and each matching server result takes the next number, so
 * create at 3020 pairs with its result at 3021. Unrequested server pushes sit between 3100 and
 * 3114. Many results copy the request's keys (guild, target role, position, title), so a receiver
 * can match a reply without keeping extra state.
 */
using System;
using GameFramework;
using Robot;

/*
 * 军团系统相关协议
 */
//军团基本信息
public class JSONPG_StoC_GuildBaseData
{
    public int iWorldID;
    public int iGuildDBID;
    public UInt32 uiGuildPublicID;
    public string strGuildName;
    public int iChiefRoleDBID;
    public string strChiefRoleName;
    public string CreateTime;
    public int iMemberSize;
    public int iGuildFlagValue;
    public string strSlogan;//军团公告，以前为strNotice
    public int iIcon1;
    public int iIcon2;
    public int iIcon3;
    public int iJoinLimit_PvpExp;
    public int iLv;
    public int iScore;
    public int iPower;
    public int iExp;
    public int iChipA;//军团招募筹码，以前字段为Notice

    /// <summary>
    /// Lies in the push range from 3100 on, unlike the request and result pairs in the low 3000s.
    /// </summary>
    public int PKID = 3100;
}
//军团成员数据
public class JSONPG_StoC_GuildMemberData
{
    public int iType;//1－军团长 2－备选军团长 3－军团教导员 4－前线军团长 5无 6无 7－ 前线运输官 8－军团运输官 9－后勤官 10－前线军师11－军师 12－前线 13地区长 14预备地区长 15高级军官 16军官 16预备役军官(升级需要处理) 17普通 
    public int iGuildDBID;
    public int iRoleDBID;
    public string strRoleName;
    public string strOpenID;
    public string JoinTime;
    public string LastLoginTime;
    public int iGameLv;
    public int iPvpExp;//以前是Level
    public Enum_MemberTitle emTitle;
    public string strCountry;
    public int iScore;
    public int iMcBonus_Got;
    public int iMcBonus_Can;
    public int iCitizenGUID;//将校公民GUID
    public int iTmpID;//选中打造的模版ID
    public int iNormalLV;//选中打造的领取等级
    //将校打造的属性
    public int iMaxHP;
    public int iAttack;
    public int iDefense;
    //公民品质加成属性
    public int iQuility_MaxHP;
    public int iQuility_Attack;
    public int iQuility_Defense;

    public int PKID = 3101;
}
//军团留言
public class JSONPG_StoC_GuildMessageData
{
    public int iIndex;//1表示最近一次聊天记录，2表示次近一次，3表示再次近，以此类推；
    public int iRoleDBID;
    public string CreateTime;
    public string strContent;

    public int PKID = 3102;
}
//军团雇用历史记录
public class JSONPG_StoC_GuildHireHistory
{
    /// <summary>
    /// Fifty separate fields, dbid_0 to dbid_49, rather than an array, so code that walks every
    /// entry must name each field in turn.
    /// </summary>
    public int dbid_0, dbid_1, dbid_2, dbid_3, dbid_4, dbid_5, dbid_6, dbid_7, dbid_8, dbid_9, dbid_10
        , dbid_11, dbid_12, dbid_13, dbid_14, dbid_15, dbid_16, dbid_17, dbid_18, dbid_19, dbid_20
        , dbid_21, dbid_22, dbid_23, dbid_24, dbid_25, dbid_26, dbid_27, dbid_28, dbid_29, dbid_30
        , dbid_31, dbid_32, dbid_33, dbid_34, dbid_35, dbid_36, dbid_37, dbid_38, dbid_39, dbid_40
        , dbid_41, dbid_42, dbid_43, dbid_44, dbid_45, dbid_46, dbid_47, dbid_48, dbid_49;

    public int PKID = 3103;
}

//军团成员的基本信息全部下发结束
public class JSONPG_StoC_SendGuildDataDone
{
    /// <summary>
    /// Has no payload besides its PKID, so the packet's arrival is the whole message.
    /// </summary>
    public int PKID = 3109;
}
//军团同步数据推送
public class JSONPG_StoC_GuildSync_Value
{
    /// <summary>
    /// emType together with iTargetDBID says what to update. The int, float and string value slots
    /// sit side by side, and the receiver picks one by type.
    /// </summary>
    public ENUM_GuildSyncType emType;
    public int iTargetDBID;
    public int iValue;
    public float fValue;//float应用于Bonus
    public string tValue;//时间用于更改毕业时间

    public int PKID = 3110;
}
//军团同步数据推送：成员数据时，传递String
public class JSONPG_StoC_GuildSync_String
{
    /// <summary>
    /// Unlike the value push, this one has no target id, only the type and one string.
    /// </summary>
    public ENUM_GuildSyncType emType;
    public string strValue;

    public int PKID = 3111;
}
//军团招募举行结束，通知Mecenary在野,由于发送是否的是Mecenary的RoleDBID，所以直接的本地删除Mecenary
public class JSONPG_StoC_NoticeMercenaryOut
{
    public int iRoleDBID;

    public int PKID = 3112;
}

//不同军团的改变军团信息的后推送的军团简单数据：做以同步ListView显示
public class JSONPG_StoC_GuildSimpleData
{
    public string strGuildName;
    public int iIcon1;
    public int iIcon2;
    public int iIcon3;

    public int PKID = 3113;
}




//查找军团
public class JSONPG_CtoS_FindGuild
{
    /// <summary>
    /// Lookup uses the unsigned public id, while the result returns the int database id. That id is
    /// the key taken by the member-data and join requests.
    /// </summary>
    public UInt32 uiGuildPublicID;

    public int PKID = 3000;
}
//查找军团回复
public class JSONPG_StoC_FindGuildResult
{
    public ENUM_FindGuildResult emResult;
    public int iGuildDBID;

    public int PKID = 3001;
}



//获取军团列表
public class JSONPG_CtoS_GetGuildList
{
    /// <summary>
    /// An empty request; the server works out everything from the session.
    /// </summary>
    public int PKID = 3002;
}
//获取军团列表回复：相关的军团数据通过JSONPG_StoC_GuildBaseData推送
public class JSONPG_StoC_GetGuildListResult
{
    public ENUM_GetGuildListResult emResult;

    public int PKID = 3003;
}



//获取军团成员数据
public class JSONPG_CtoS_GetGuildMemberData
{
    /// <summary>
    /// Keyed by database id, which the result echoes so replies can be matched to the guild asked
    /// for.
    /// </summary>
    public int iGuildDBID;

    public int PKID = 3004;
}
//获取军团成员数据回复
public class JSONPG_StoC_GetGuildMemberDataResult
{
    public ENUM_GetGuildMemberDataResult emResult;
    public int iGuildDBID;

    public int PKID = 3005;
}



//创建军团
public class JSONPG_CtoS_CreateGuild
{
    /// <summary>
    /// These fields share names with the base-data push. Server-set fields such as ids, leader,
    /// level and score are left out.
    /// </summary>
    public string strGuildName;//军团名
    public int iGuildFlagValue;
    public string strSlogan;//军团宣言
    public int iIcon1;
    public int iIcon2;
    public int iIcon3;
    public int iJoinLimit_PvpExp;

    public int PKID = 3020;
}
//创建军团回复
public class JSONPG_StoC_CreateGuildResult
{
    public ENUM_CreateGuildResult emResult;
    /// <summary>
    /// Carries the id of the newly created guild, not an echoed value.
    /// </summary>
    public int iGuildDBID;

    public int PKID = 3021;
}



//加入军团
public class JSONPG_CtoS_JoinGuild
{
    public int iGuildDBID;

    public int PKID = 3022;
}
//加入军团回复
public class JSONPG_StoC_JoinGuildResult
{
    public ENUM_JoinGuildResult emResult;
    public int iGuildDBID;

    public int PKID = 3023;
}



//主动脱离军团
public class JSONPG_CtoS_LeaveGuild
{
    /// <summary>
    /// The target role id is echoed in the result.
    /// </summary>
    public int iTargetRoleDBID;

    public int PKID = 3024;
}
//主动脱离军团回复
public class JSONPG_StoC_LeaveGuildResult
{
    public ENUM_LeaveGuildResult emResult;
    public int iTargetRoleDBID;

    public int PKID = 3025;
}



//解散军团
public class JSONPG_CtoS_DismissGuild
{
    /// <summary>
    /// No parameters, so the server must pick the guild from the sender.
    /// </summary>
    public int PKID = 3026;
}
//解散军团回复
public class JSONPG_StoC_DismissGuildResult
{
    public ENUM_DismissGuildResult emResult;

    public int PKID = 3027;
}



//设置成员头衔
public class JSONPG_CtoS_SetMemberTitle
{
    public int iTargetRoleDBID;
    /// <summary>
    /// The result repeats both target and title, so the member list can be updated from the reply
    /// alone.
    /// </summary>
    public Enum_MemberTitle emTitle;

    public int PKID = 3028;
}
//设置成员头衔回复
public class JSONPG_StoC_SetMemberTitleResult
{
    public ENUM_SetMemberTitleResult emResult;
    public int iTargetRoleDBID;
    public Enum_MemberTitle emTitle;

    public int PKID = 3029;
}



//军团内部设置
public class JSONPG_CtoS_ModifySetting
{
    /// <summary>
    /// The flag is named iFlagValue here, but iGuildFlagValue in create and base data, so code
    /// mapping between them must rename it.
    /// </summary>
    public int iFlagValue;
    public string strSlogan;//军团宣言
    public int iIcon1;
    public int iIcon2;
    public int iIcon3;
    public int iJoinLimit_PvpExp;

    public int PKID = 3030;
}
//军团内部设置回复
public class JSONPG_StoC_ModifySettingResult
{
    public ENUM_ModifySettingResult emResult;

    public int PKID = 3031;
}



//军团内部留言
public class JSONPG_CtoS_SendGuildMsg
{
    public string strContent;

    public int PKID = 3032;
}
//军团内部留言回复
public class JSONPG_StoC_SendGuildMsgResult
{
    public ENUM_SendGuildMsgResult emResult;

    public int PKID = 3033;
}



//指派野外民工出战
public class JSONPG_CtoS_SetupMercenaryOut
{
    /// <summary>
    /// The same iGUID comes back in the result.
    /// </summary>
    public int iGUID;

    public int PKID = 3050;
}
//指派野外民工出战回复
public class JSONPG_StoC_SetupMercenaryOutResult
{
    public ENUM_SetupMercenaryOutResult emResult;
    public int iGUID;


    public int PKID = 3051;
}



//雇用野外民工
public class JSONPG_CtoS_HireMercenary
{
    public int iFromRoleDBID;
    public int iPos;
    /// <summary>
    /// The result echoes iFromRoleDBID and iPos but not the fee.
    /// </summary>
    public int iFee;

    public int PKID = 3052;
}
//雇用野外民工回复
public class JSONPG_StoC_HireMercenaryResult
{
    public ENUM_HireMercenaryResult emResult;
    public int iFromRoleDBID;
    public int iPos;

    public int PKID = 3053;
}



//军团内部调整民工位置
public class JSONPG_CtoS_SetMercenaryPos
{
    public int iOrgPos;
    /// <summary>
    /// Both positions come back in the result, so the swap can be applied on reply.
    /// </summary>
    public int iNewPos;

    public int PKID = 3054;
}
//军团内部调整民工位置回复
public class JSONPG_StoC_SetMercenaryPosResult
{
    public ENUM_SetMercenaryPosResult emResult;
    public int iOrgPos;
    public int iNewPos;

    public int PKID = 3055;
}



//民工收回奖励
public class JSONPG_CtoS_GetMercenaryBonus
{
    /// <summary>
    /// No parameters; what is collected depends on the sender.
    /// </summary>
    public int PKID = 3056;
}
//民工收回奖励回复
public class JSONPG_StoC_GetMercenaryBonusResult
{
    public ENUM_GetMercenaryBonusResult emResult;

    public int PKID = 3057;
}

/// <summary>
/// A pushed combat record in the 3100 range, with a PKID but no request of its own.
/// </summary>
public class JSONPG_StoC_ShareCombatHistory
{
    /// <summary>
    /// This and uiCombatDBID are strings despite their prefix, so they are not number types.
    /// </summary>
    public string uiDataID;
    public int iRoleDBID;
    public string strRoleName;
    public string strOpenID;
    public int iType;//0‐进攻失败；1‐进攻胜利；2‐防御失败；3‐防御胜利
    public string ShareTime;
    public string uiCombatDBID;
    public string CreateTime;
    public int iScore;
    public int iDamagePercent;//税收百分比
    public int iGotGold;
    public int iGotSP;
    public int iGotPvpExp;
    public int iBonusTmpID;
    public int iGameLv;
    public int iPvpExp;//以前是Level
    public string strCountry;
    /// <summary>
    /// Ten attacking troop template slots, numbered 0 to 9, each a separate field.
    /// </summary>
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
    public int iValue;//城市占领块数
    /// <summary>
    /// The rival block repeats the player's own identity fields and adds guild name, icons and
    /// iRivalMood.
    /// </summary>
    public int iRivalRoleDBID;
    public string strRivalRoleName;
    public string strRivalOpenID;
    public string strRivalGuildName;
    public int iRivalGuildIcon1;
    public int iRivalGuildIcon2;
    public int iRivalGuildIcon3;
    public int iRivalGameLv;
    public int iRivalPvpExp;//以前是Level
    public string strRivalCountry;
    public int iRivalMood;

    public int PKID = 3114;
}
