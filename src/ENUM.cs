/// <summary>
/// Zero means no form, so a zero-initialised field reads as unset rather than as ground.
/// </summary>
public enum ENUM_FormType
{
    ENUM_FormType_Null      = 0,
    ENUM_FormType_Ground    = 1,
    ENUM_FormType_Air       = 2,
    ENUM_FormType_All       = 3,        //不限 (skills that hit any form)
}


/// <summary>
/// There is no zero member, so default(ENUM_AttackType) is 0 and matches no named value.
/// </summary>
public enum ENUM_AttackType
{
    ENUM_AttackType_Physical = 1,       //物理攻擊
    ENUM_AttackType_Magic = 2,          //魔法攻擊
}


public enum ENUM_AttackerType
{
    ENUM_AttackerType_Citizen   = 0,
    ENUM_AttackerType_Building  = 1,
    ENUM_AttackerType_Player    = 2,
    ENUM_AttackerType_Trap      = 3,
}

/// <summary>
/// 市民類型
/// </summary>
public enum ENUM_CitizenType
{
    ENUM_CitizenType_STR    = 0,        //力量
    ENUM_CitizenType_AGI    = 1,        //靈巧
    ENUM_CitizenType_INT    = 2,        //智力
    ENUM_CitizenType_ETC    = 3,        //調整
    ENUM_CitizenType_STUFF  = 4,        //材料
}

/// <summary>
/// 造型類型
/// </summary>
public enum ENUM_EvolutionPointType
{
    ENUM_EvolutionPointType_STR = 0,
    ENUM_EvolutionPointType_AGI,
    ENUM_EvolutionPointType_INT,
    ENUM_EvolutionPointType_ETC,

    /// <summary>
    /// Equals 4, the number of point types, so it can size an array indexed by the members above.
    /// </summary>
    ENUM_EPType_Max,
}


/// <summary>
/// 遊戲模式
/// </summary>
public enum ENUM_GameMode
{
    ENUM_GameMode_Manage        = 0,    //主畫面
    ENUM_GameMode_Combat        = 1,    //對戰畫面
    ENUM_GameMode_Visit         = 2,
    ENUM_GameMode_PKGame        = 3,    //PK對戰
    /// <summary>
    /// Equals 4 and counts the modes. Add new modes above it.
    /// </summary>
    ENUM_GameMode_Max,

    // Other spellings that callers use for the main city and the visit.
    ENUM_GameMode_Normal        = ENUM_GameMode_Manage,
    ENUM_GameMode_MainCity      = ENUM_GameMode_Manage,
    Mode_Main                   = ENUM_GameMode_Manage,
    SINGLE                      = ENUM_GameMode_Manage,
    ENUM_GameMode_Goto          = ENUM_GameMode_Visit,
}

/// <summary>
/// 好友系統操作相關
/// </summary>
public enum ENUM_AddFriendResult
{
    /// <summary>
    /// Like most result enums here, 0 is unset, 1 is success and failures start at 10. Here
    /// GetRoleFail = 10 through GetDataFromDBFail = 14, and Max = 15.
    /// </summary>
    ENUM_AddFriendRs_NULL = 0,
    ENUM_AddFriendRs_Success,
    ENUM_AddFriendRs_GetRoleFail = 10,
    ENUM_AddFriendRs_CantAddSelf,
    ENUM_AddFriendRs_CantAddRepeat,
    ENUM_AddFriendRs_NoEmptyPos,
    ENUM_AddFriendRs_GetDataFromDBFail,
    ENUM_AddFriendRs_Max,
}

public enum ENUM_DelFriendResult
{
    /// <summary>
    /// GetRoleFail = 10, GetFriendFail = 11, Max = 12.
    /// </summary>
    ENUM_DelFriendRs_NULL = 0,
    ENUM_DelFriendRs_Success,
    ENUM_DelFriendRs_GetRoleFail = 10,
    ENUM_DelFriendRs_GetFriendFail,
    ENUM_DelFriendRs_Max,
}

/// <summary>
/// 帳號創立回覆
/// </summary>
public enum ENUM_CreateAccount_Result
{
    /// <summary>
    /// Failures are grouped by explicit bases: 10..14, then 20..23, then 30..38, then ServerShutdown = 100, so
    /// Max = 101. An implicit member added inside a group shifts nothing after the next explicit
    /// base.
    /// </summary>
    ENUM_CreateAccount_NULL = 0,
    ENUM_CreateAccount_Success,                 //帳號創立完成
    ENUM_CreateAccount_GetClientFail = 10,      //取不到client
    ENUM_CreateAccount_CheckFrequentlyFail,     //申請頻繁
    ENUM_CreateAccount_CheckStateFail,          //檢查登入狀態失敗
    ENUM_CreateAccount_AccountNameError,        //非指定工具使用
    ENUM_CreateAccount_AutoCreateError,         //自動建立失敗(account與password有誤)
    ENUM_CreateAccount_PasswordError = 20,      //密碼錯誤
    ENUM_CreateAccount_QueryError,              //資料庫資料讀取失敗
    ENUM_CreateAccount_AccountExist,            //指定account已存在
    ENUM_CreateAccount_DBCreateError,           //DB帳號創立失敗
    ENUM_CreateAccount_Failed = 30,             //創立失敗
    ENUM_CreateAccount_NoDefaultSetting,        //沒有預設設定
    ENUM_CreateAccount_DBError,                 //DB錯誤
    ENUM_CreatAccount_MissionFail,              //任務建立失敗
    ENUM_CreateAccount_AddItemFail,             //道具建立失敗
    ENUM_CreateAccount_CaptainFail,
    ENUM_CreateAccount_HeroFail,
    ENUM_CreateAccount_ShipFail,
    ENUM_CreateAccount_MainShipFail,
    ENUM_CreateAccount_ServerShutdown = 100,    //準備關機，直接斷
    ENUM_CreateAccount_Max
};

/// <summary>
/// OpenId驗證
/// </summary>
public enum ENUM_CheckOpenID_Result
{
    /// <summary>
    /// Failures are 10..12, then ServerShutdown = 100 and Max = 101.
    /// </summary>
    ENUM_CheckOpenID_NULL = 0,
    ENUM_CheckOpenID_Success,                   //帳號驗證成功
    ENUM_CheckOpenID_GetClientFail = 10,        //取不到client
    ENUM_CheckOpenID_CheckFrequentlyFail,       //頻道無效或目前選單不允許
    ENUM_CheckOpenID_OpenIDError,               //找不到OpenID對應資料
    ENUM_CheckOpenID_ServerShutdown = 100,      //準備關機，直接斷
    ENUM_CheckOpenID_Max,
};

/// <summary>
/// 掛與OpenID的回覆
/// </summary>
public enum ENUM_BindOpenIDResult
{
    /// <summary>
    /// AccountBinded through BindFail are 10..13. OpenIDUsed is 100.
    /// </summary>
    ENUM_BindOpenIDRs_Null = 0,
    ENUM_BindOpenIDRs_Success,
    ENUM_BindOpenIDRs_AccountBinded = 10,
    ENUM_BindOpenIDRs_OpenIDError,
    ENUM_BindOpenIDRs_TypeError,
    ENUM_BindOpenIDRs_BindFail,
    ENUM_BindOpenIDRs_OpenIDUsed = 100,
    ENUM_BindOpenIDRs_Max,
};

/// <summary>
/// 取得計畫8位玩家資訊回覆
/// </summary>
public enum ENUM_GetQuest8InfoResult
{
    /// <summary>
    /// Unlike most result enums here, Fail follows Success directly and equals 2.
    /// </summary>
    ENUM_GetQuest8InfoRs_Null = 0,
    ENUM_GetQuest8InfoRs_Success,
    ENUM_GetQuest8InfoRs_Fail,
    ENUM_GetQuest8InfoRs_Max,
};

/// <summary>
/// 信件相關
/// </summary>
public enum ENUM_GetMailAttachmentResult
{
    ENUM_GetMailAttachmentRs_NULL = 0,
    ENUM_GetMailAttachmentRs_Success,
    ENUM_GetMailAttachmentRs_GetRoleFail = 10,
    ENUM_GetMailAttachmentRs_ParamError,
    ENUM_GetMailAttachmentRs_NoAttachment,
    ENUM_GetMailAttachmentRs_GetAttachmentFail,
    ENUM_GetMailAttachmentRs_NotExist,
    ENUM_GetMailAttachmentRs_HasReceived,
    ENUM_GetMailAttachmentRs_ItemNotExist,
    ENUM_GetMailAttachmentRs_NoProcess,
    ENUM_GetMailAttachmentRs_Max
};

/// <summary>
/// 成就系統
/// </summary>
public enum ENUM_CompleteAchievementResult
{
    ENUM_CompleteAchievementRs_NULL = 0,
    ENUM_CompleteAchievementRs_Success,
    ENUM_CompleteAchievementRs_GetRoleFail = 10,
    ENUM_CompleteAchievementRs_GetTemplateFail,
    ENUM_CompleteAchievementRs_TypeError,
    ENUM_CompleteAchievementRs_AlreadyComplete,
    ENUM_CompleteAchievementRs_Max
};

/// <summary>
/// 領取成就獎勵
/// </summary>
public enum ENUM_GetAchievementRewardResult
{
    ENUM_GetAchievementRewardRs_NULL = 0,
    ENUM_GetAchievementRewardRs_Success,
    ENUM_GetAchievementRewardRs_GetRoleFail = 10,
    ENUM_GetAchievementRewardRs_GetTemplateFail,
    ENUM_GetAchievementRewardRs_ConditionFail,
    ENUM_GetAchievementRewardRs_GiveRewardFail,
    ENUM_GetAchievementRewardRs_Max
};

/// <summary>
/// 建築屬性
/// </summary>
public enum ENUM_BuildAttr
{
    ENUM_BuildAttr_NULL = 0,

    ENUM_BuildAttr_MaxHP,
    ENUM_BuildAttr_Attack,
    ENUM_BuildAttr_Defense,

    ENUM_BuildAttr_PhysicalAtk_Per,
    ENUM_BuildAttr_MagicAtk_Per,

    ENUM_BuildAttr_AirAtk_Per,
    ENUM_BuildAttr_GroundAtk_Per,

    ENUM_BuildAttr_PhysicalDef_Per,
    ENUM_BuildAttr_MagicDef_Per,
    ENUM_BuildAttr_AirDef_Per,
    ENUM_BuildAttr_GroundDef_Per,

    ENUM_BuildAttr_AttackSpeed,
    ENUM_BuildAttr_MoveSpeed,
    ENUM_BuildAttr_SightRange,
    ENUM_BuildAttr_AttackRangeMax,
    ENUM_BuildAttr_AttackRangeMin,
};

/// <summary>
/// 狀態
/// </summary>
public enum ENUM_BuildingState
{
    /// <summary>
    /// Build starts at 0 implicitly. Normal is 3 and Destroyed is pinned to 5, so 4 has no member
    /// and Max = 6. Max is therefore not a member count.
    /// </summary>
    ENUM_BuildingState_Build,                       // 建造中
    ENUM_BuildingState_Upgrade,                     // 升級中
    ENUM_BuildingState_Disable,                     // 停用中
    ENUM_BuildingState_Normal,                      // 正常
    ENUM_BuildingState_Destroyed = 5,               // 被摧毀
    ENUM_BuildingState_Max,

    // Other spellings that callers use for a building under construction.
    ENUM_BuildingState_CONSTRUCT = ENUM_BuildingState_Build,
    ENUM_BuildingState_Create = ENUM_BuildingState_Build,
    ENUM_BuildingState_Creating = ENUM_BuildingState_Build,
    ENUM_BuildingState_Building = ENUM_BuildingState_Build,
    ENUM_BuildingState_PreBuild = ENUM_BuildingState_Build,
    ENUM_BuildingState_None = ENUM_BuildingState_Build,
    ENUM_BuildingState_Completed = ENUM_BuildingState_Build,
};

/// <summary>
/// 市民屬性
/// </summary>
public enum ENUM_CharAttr
{
    ENUM_CharAttr_NULL = 0,

    ENUM_CharAttr_MaxHP,
    ENUM_CharAttr_Attack,
    ENUM_CharAttr_Defense,

    ENUM_CharAttr_PhysicalAtk_Per,
    ENUM_CharAttr_MagicAtk_Per,

    ENUM_CharAttr_AirAtk_Per,
    ENUM_CharAttr_GroundAtk_Per,

    ENUM_CharAttr_PhysicalDef_Per,
    ENUM_CharAttr_MagicDef_Per,
    ENUM_CharAttr_AirDef_Per,
    ENUM_CharAttr_GroundDef_Per,

    ENUM_CharAttr_AttackSpeed,
    ENUM_CharAttr_MoveSpeed,
    ENUM_CharAttr_SightRange,

    ENUM_CharAttr_AttackRange,

    ENUM_CharAttr_Gold,                             // 己方用
    ENUM_CharAttr_SP,                               // 對方用
};

/// <summary>
/// 防禦塔狀態
/// </summary>
public enum ENUM_DefenseTowerState
{
    ENUM_DefenseTowerState_Seeking = 0,
    ENUM_DefenseTowerState_AttackTargetTroops,
    ENUM_DefenseTowerState_Destroyed,
    /// <summary>
    /// Equals 3. Destroyed (2) is the last real state.
    /// </summary>
    ENUM_DefenseTowerState_Max,
};

public enum ENUM_DefenseTroopsState
{
    ENUM_DefenseTroopsState_MoveToDeployPoint = 0,     //Moving To Deploy Point 走到目標點
    ENUM_DefenseTroopsState_Seeking,
    ENUM_DefenseTroopsState_MoveToTargetTroops,           //移動到目標
    ENUM_DefenseTroopsState_AttackTargetTroops,                //攻擊中
    ENUM_DefenseTroopsState_SeekingPartner,                 //尋找其他友軍
    ENUM_DefenseTroopsState_Pause,
    ENUM_DefenseTroopsState_Dead,        //陣亡/撤退
    /// <summary>
    /// Equals 7. Dead (6) is the last real state.
    /// </summary>
    ENUM_DefenseTroopsState_Max
};

public enum ENUM_FixSystemMsgType
{
    /// <summary>
    /// Messages are grouped by tens: shutdown and disconnect at 0..3, gacha at 10..11, citizen at
    /// 20..21, then 30, 40 and 50.
    /// </summary>
    ENUM_FixSysMsg_ServerShutdown = 0,          //伺服器更新 1
    ENUM_FixSysMsg_ServerShutdown10,            //伺服器更新 10
    ENUM_FixSysMsg_ServerShutdown1,             //伺服器更新 1
    ENUM_FixSysMsg_DisconnectBySelf,            //登出返回登入畫面 1
    ENUM_FixSysMsg_Gacha = 10,                  //傑克扭蛋
    ENUM_FixSysMsg_Gacha_CitizenChip,           //傑克扭蛋 自己碎片
    ENUM_FixSysMsg_CitizenEvolution = 20,       //市民整備 2
    ENUM_FixSysMsg_VisitorEmploy,               //市民雇用 2
    ENUM_FixSysMsg_PVEPass = 30,
    ENUM_FixSysMsg_EventPass = 40,
    ENUM_FixSysMsg_EvilKC = 50,                 //小紅包快取錯誤清除
}

public enum ENUM_BarrackNewSlotType
{
    Empty = 0,                  //沒戰士可用拖拉
    Normal,                     //有戰士可拖拉也可自動添加
    Add,                        //上陣+
    Lock,
}

public enum ENUM_GameDB_Lv
{
    AvatarUT    = 0,            //角色所
    MagicUT,                    //魔術所
    All,
}

public enum ENUM_BarrackDeployType
{
    ENUM_BarrackDeployType_Add = 1,
    ENUM_BarrackDeployType_Switch,
    ENUM_BarrackDeployType_Del,
}

/// <summary>
/// Server codes are 10..15. Client-side codes start at 200, so Max = 203.
/// </summary>
public enum ENUM_BarrackDeployResult
{
    ENUM_BarrackDeployRs_NULL = 0,
    ENUM_BarrackDeployRs_Success,
    ENUM_BarrackDeployRs_ParamError = 10,
    ENUM_BarrackDeployRs_GetBuildingFail,
    ENUM_BarrackDeployRs_GetTemplateFail,
    ENUM_BarrackDeployRs_StateError,
    ENUM_BarrackDeployRs_CitizenTypeError,  //參數類型錯誤
    ENUM_BarrackDeployRs_StarLvError,       //錯誤星
    //Client Side
    ENUM_BarrackDeployRs_NoEmptyPos = 200,
    ENUM_BarrackDeployRs_NoCitizen,         //市民數不足
    ENUM_BarrackDeployRs_AutoFail,
    ENUM_BarrackDeployRs_Max,
};



/// <summary>
/// 開戰檢查類型
/// </summary>
public enum ENUM_CombatVerifyType
{
    /// <summary>
    /// Starts at 1, so 0 is not a valid check type.
    /// </summary>
    ENUM_CVType_AtkCitizen = 1,
    ENUM_CVType_DefCitizen,
    ENUM_CVType_DefBuilding,

};

/// <summary>
/// 被摧毀的建築
/// </summary>
public enum ENUM_CombatDestroyUnitType
{
    /// <summary>
    /// Starts at 0, unlike ENUM_CombatVerifyType.
    /// </summary>
    ENUM_CDUnitType_DefBuilding = 0,
    ENUM_CDUnitType_AtkTroop,
    ENUM_CDUnitType_DefTroop,
};

public enum ENUM_GuildIcon_Channel_State
{
    UnRead,
    IsRead,
};

/// <summary>
/// 市民類型
/// </summary>
public enum ENUM_CitizenListShowType
{
	/// <summary>
	/// Values match ENUM_CitizenListNewShowType (Manage = 0, Battle = 1, Mercenary = 2, Max = 3).
	/// </summary>
	Manage,			//管理
	Battle,			//對戰
    Mercenary,      //傭兵
    Max
};

public enum ENUM_CitizenListNewShowType
{
    Manage,			//管理
    Battle,			//對戰
	Mercenary,
    Max,
    // Other spellings that callers use.
    Building = Manage,
    ENUM_Manage = Manage,
    ENUM_BattleSelect = Battle,
    ENUM_BattleList = Mercenary,
};

public enum ENUM_BARRACK_MERCENARY_SLOT_TYPE
{
    ADD,                        //上陣+
    LOCK,                       //上陣Lock
    HIRED,                      //上陣傭兵
    END,                        //尾段
}

public enum ENUM_CitizenStatusIconType
{
    Barrack     = 0,
    Defense,
    Produce,
    Max
};

public enum ENUM_CitizenListNewAttributeSortType
{
    Type = 0,
    StarLv,
    Level,
    HP,
    Attack,
    Defense,
    Gold,
    Soul,
    /// <summary>
    /// Max = 8 counts the sort keys. End = 9 sits after it.
    /// </summary>
    Max,
    End,
};



public enum ENUM_CitizenIntensifyResult
{
    /// <summary>
    /// Failures run from GetRoleFail = 10 to AddStarChipFail = 19, and Max = 20.
    /// </summary>
    ENUM_CitizenIntensifyRs_NULL = 0,
    ENUM_CitizenIntensifyRs_Success,
    ENUM_CitizenIntensifyRs_GetRoleFail = 10,
    ENUM_CitizenIntensifyRs_ParamError,
    ENUM_CitizenIntensifyRs_GetTemplateFail,
    ENUM_CitizenIntensifyRs_CitizenTypeError,       //類型不對
    ENUM_CitizenIntensifyRs_AlreadyMaxLevel,        //已經滿等
    ENUM_CitizenIntensifyRs_SourceCountError,       //不足升階的硬幣數
    ENUM_CitizenIntensifyRs_SourceDataError,        //升階硬幣的數據有誤
    ENUM_CitizenIntensifyRs_ChargeFail,
    ENUM_CitizenIntensifyRs_AddExpFail,
    ENUM_CitizenIntensifyRs_AddStarChipFail,
    ENUM_CitizenIntensifyRs_Max
};

public enum ENUM_CitizenEvolutionResult
{
    /// <summary>
    /// Failures run from GetRoleFail = 10 to CheckLvFail2 = 22, and Max = 23. They pass the 20
    /// boundary that other enums use as a group base.
    /// </summary>
    ENUM_CitizenEvolutionRs_NULL = 0,
    ENUM_CitizenEvolutionRs_Success,
    ENUM_CitizenEvolutionRs_GetRoleFail = 10,
    ENUM_CitizenEvolutionRs_ParamError_Type,        //參數內的type大於可選擇值
    ENUM_CitizenEvolutionRs_ParamError_GUID,        //參數內的GUID大於可選擇GUID(10,11升9,10階)
    ENUM_CitizenEvolutionRs_GetTempDataFail,        //取得暫存資料失敗
    ENUM_CitizenEvolutionRs_GetTemplateFail,        //沒取得
    ENUM_CitizenEvolutionRs_CheckStarLvFail,        //檢查起是否達到條件
    ENUM_CitizenEvolutionRs_CitizenTypeError,       //市民種類錯誤
    ENUM_CitizenEvolutionRs_CheckLvFail,            //職員等級不足
    ENUM_CitizenEvolutionRs_CheckBarrackFail,       //需要的武器所等極不足
    ENUM_CitizenEvolutionRs_ChargeFail_EP,          //EP取不足
    ENUM_CitizenEvolutionRs_ChargeFail_Money,       //錢不足
    ENUM_CitizenEvolutionRs_CheckLvFail2,           //倍階算後等級不足
    ENUM_CitizenEvolutionRs_Max
};

public enum ENUM_GameVersion
{
    ENUM_GameVersion_Develop = 0,
    ENUM_GameVersion_Australia,
    ENUM_GameVersion_Trial,
    ENUM_GameVersion_Online = ENUM_GameVersion_Australia,
};

public enum ENUM_GamePlatform
{
    ENUM_GamePlatform_Android = 0,
    ENUM_GamePlatform_iOS     = 1,
    ENUM_GamePlatform_PC      = 2,
};

public enum ENUM_FunctionSwitchType
{
    //活動類
    ENUM_FSType_Null = -1,                                  //NULL Type
    ENUM_FSType_RandLootRateMax_Gold,                       //掠奪上限獎勵金幣
    ENUM_FSType_RandLootRateMax_SP,                         //掠奪上限獎勵SP
    ENUM_FSType_PR_FullActivePlayer,                        //Score榜活躍商人匹配率
    ENUM_FSType_PR_HalfActivePlayer,                        //Score榜中等商人匹配率
    ENUM_FSType_PR_NonActivePlayer,                         //Score榜電腦兵匹配率
    ENUM_FSType_ZoneMessageFreeCount,                       //頻道發送免費次數
    ENUM_FSType_ZoneMessageCost,                            //頻道發送花費寶石要多少
    ENUM_FSType_BuildingInstantDoneFreeSec,                 //建築物直接完成寶石抵免時間
    ENUM_FSType_NewbieSpecialItemMallDBFID,                 //新手特殊商城禮包DBF
    //扭蛋類
    ENUM_FSType_IMGacha_NeedExpLv2 = 10,                    // - LV2需要EXP
    ENUM_FSType_IMGacha_NeedExpLv3,                         // - Lv3需要EXP
    ENUM_FSType_IMGacha_NeedExpLv4,                         // - Lv4需要EXP
    ENUM_FSType_IMGacha_NeedExpLv5,                         // - Lv5需要EXP
    //Slot活動類
    ENUM_FSType_SlotBonusSpinCost1 = 30,                    // - SP 扣除數 (1次)
    ENUM_FSType_SlotBonusSpinCost2,                         // - SP 扣除數 (2次)
    ENUM_FSType_SlotBonusSpinCost3,                         // - SP 扣除數 (3次)
    ENUM_FSType_SlotBonusSpinCost4,                         // - SP 扣除數 (4次)
    ENUM_FSType_SlotBonusSpinCost5,                         // - SP 扣除數 (5次)
    ENUM_FSType_SlotBonusGroupNum1,                         // - 組合 獎項 數量門檻 (1) 7
    ENUM_FSType_SlotBonusGroupNum2,                         // - 組合 獎項 數量門檻 (2) 8
    ENUM_FSType_SlotBonusGroupNum3,                         // - 組合 獎項 數量門檻 (3) 9
    ENUM_FSType_SlotBonusGroupNum4,                         // - 組合 獎項 數量門檻 (4) 10
    ENUM_FSType_SlotBonusGroupNum5,                         // - 組合 獎項 數量門檻 (5) 11
    ENUM_FSType_SlotBonusRefreshCost,                       // - 清除 總獎項 花的錢
}

public enum ENUM_GMCommandType
{
    Common = 0,
    System,
    Citizen,
    Building,
    Battle,
}

public enum ENUM_GameResourceType
{
    Null = 0,
    DBF,
    Language,
    Sound,
    Scene,
    Texture,
    Character,
}

public enum ENUM_AssetLocation
{
    Resource    = 0,
    AssetBundle = 1,
}

/// <summary>
/// Zero here is CD, not a null value, so a zero-initialised code reads as CD. Failures are grouped
/// at 10..13, 40, 50..51 and 100..103, with Max = 104.
/// </summary>
public enum ENUM_CommonErrorID
{
    ENUM_CommonErrorID_CD = 0,
    ENUM_CommonErrorID_Success,
    ENUM_CommonErrorID_GetRoleFail = 10,
    ENUM_CommonErrorID_GetGuildFail,
    ENUM_CommonErrorID_GetMemberFail,
    ENUM_CommonErrorID_GetCitizenFail,
    ENUM_CommonErrorID_SaveMapFail = 40,
    ENUM_CommonErrorID_SaveDBFail = 50,
    ENUM_CommonErrorID_DeleteDBFail,
    ENUM_CommonErrorID_Guild_NoApplyForJoinList = 100,
    ENUM_CommonErrorID_Guild_PlayerNoApply,
    ENUM_CommonErrorID_Guild_GetCombatHistoryFail,
    ENUM_CommonErrorID_Guild_HasBeenShareCombat,
    ENUM_CommonErrorID_Max
};

/// <summary>
/// Auth codes are 10..17 and CS codes 100..103, with Max = 104. Auth codes must stay below 100 to
/// avoid colliding with the CS group.
/// </summary>
public enum ENUM_CreateGuildResult
{
    ENUM_CreateGuildRs_Null     = 0,
    ENUM_CreateGuildRs_Success,
    //Auth Error Code 10 ~ 100
    ENUM_CreateGuildRs_GetRoleFail      = 10,   //無法取得角色資訊
    ENUM_CreateGuildRs_CheckCDFail,             //創立CD檢查失敗
    ENUM_CreateGuildRs_GetBuildingFail,         //取得建築失敗
    ENUM_CreateGuildRs_CheckLvFail,             //等級檢查不足
    ENUM_CreateGuildRs_AlreadyHaveGuild,        //已經有公會了
    ENUM_CreateGuildRs_GuildNameError,          //名稱相關錯誤(不存在、含有敏感字串)
    ENUM_CreateGuildRs_Fail,                    //DB的建立Guild失敗
    ENUM_CreateGuildRs_ChargeFail,              //金錢不足
    //CS Error Code 100 ~ 200
    ENUM_CreateGuildRs_CS_ParamError = 100,     //參數錯誤
    ENUM_CreateGuildRs_CS_GuildFull,            //CS 無法分配guildID(很少會出現)
    ENUM_CreateGuildRs_CS_GuildNameError,       //CS 名稱錯誤
    ENUM_CreateGuildRs_CS_Fail,                 //CS 創立公會失敗
    ENUM_CreateGuildRs_Max
};

public enum ENUM_FindGuildResult
{
    /// <summary>
    /// GetRoleFail = 10 and GetGuildFail = 11. The CS code is pinned at 100 and the TG codes at
    /// 200..201, so Max = 202.
    /// </summary>
    ENUM_FindGuildRs_Null = 0,
    ENUM_FindGuildRs_Success,
    //Auth Error Code 10 ~ 100
    ENUM_FindGuildRs_GetRoleFail = 10,      //角色檢查失敗
    ENUM_FindGuildRs_GetGuildFail,          //公會檢查失敗

    ENUM_FindGuildRs_GuildNotExist_CS = 100,//CS 報沒有此公會(or不存在)
    //TG Error Code 200 ~
    ENUM_FindGuildRs_TG_NONE = 200,
    ENUM_FindGuildRs_TG_GuildNotExist,      //TG 報沒有此公會
    ENUM_FindGuildRs_Max
};

public enum ENUM_GetGuildListResult
{
    ENUM_GetGuildListRs_Null = 0,
    ENUM_GetGuildListRs_Success,
    //Auth Error Code 10 ~ 100
    ENUM_GetGuildListRs_GetRoleFail = 10,   //取得Role錯誤

    ENUM_GetGuildListRs_Max
};

public enum ENUM_DismissGuildResult
{
    /// <summary>
    /// Failures are 10..14 and Max = 15.
    /// </summary>
    ENUM_DismissGuildRs_Null = 0,
    ENUM_DismissGuildRs_Success,
    //Auth Error Code 10 ~ 100
    ENUM_DismissGuildRs_GetRoleFail = 10,   //角色檢查失敗
    ENUM_DismissGuildRs_GetGuildFail,       //找不到公會
    ENUM_DismissGuildRs_GetMemberFail,      //找不到公會成員
    ENUM_DismissGuildRs_MemberTitleError,   //公會成員被檢查不是會長
    ENUM_DismissGuildRs_Fail,               //DB刪除公會失敗
    ENUM_DismissGuildRs_Max
};

/// <summary>
/// Values are explicit, so reordering members does not change them.
/// </summary>
public enum ENUM_EvilState
{
    ENUM_EvilState_Normal                   = 0,
    ENUM_EvilState_ReadyToEvil              = 1,//AttackerCollapsed
    ENUM_EvilState_Evil                     = 2,//海賊被搜出來變成紅名
}

public enum ENUM_GetGuildMemberDataResult
{
    /// <summary>
    /// Failures are 10..11 and Max = 12.
    /// </summary>
    ENUM_GGMDRs_Null = 0,
    ENUM_GGMDRs_Success,

    //Auth Error Code 10 ~ 100
    ENUM_GGMDRs_GetRoleFail = 10,       //角色檢查失敗
    ENUM_GGMDRs_QueryDBFail,            //DB取得GM錯誤

    ENUM_GGMDRs_Max
};

public enum ENUM_GetLoginBonusResult
{
    /// <summary>
    /// Failures are 10..13. ProgressError is pinned at 100, so Max = 101.
    /// </summary>
    ENUM_GetLoginBonusRs_NULL = 0,
    ENUM_GetLoginBonusRs_Success,
    ENUM_GetLoginBonusRs_GetRoleFail = 10,      //無法取得角色資訊
    ENUM_GetLoginBonusRs_ArgumentError,         //呼叫參數錯誤
    ENUM_GetLoginBonusRs_StateError,            //狀態錯誤
    ENUM_GetLoginBonusRs_GiveRewardFail,        //給出獎勵失敗

    ENUM_GetLoginBonusRs_ProgressError = 100,   //GSLoginbonus的Progress資料錯誤
    ENUM_GetLoginBonusRs_Max
};

/// <summary>
/// Values 10 and 11 are explicit. 2..9 have no member.
/// </summary>
public enum ENUM_GachaType
{
    ENUM_GachaType_Citizen      = 0,        //扭蛋機
    ENUM_GachaType_GiftBox      = 1,        //禮物箱
    ENUM_GachaType_Advanced     = 2,        //高級扭蛋機

    ENUM_GachaType_Citizen_GM   = 10,        //GM扭蛋機
    ENUM_GachaType_Citizen_GiftBox   = 11,        //禮物箱
    ENUM_GachaType_Test         = 20,        //測試(直接顯示結果)
}

public enum ENUM_GachaResult
{
    /// <summary>
    /// Failures run from GetRoleFail = 10 through GachaNewbieFreeGUIDError = 26 without gaps, and
    /// Max = 27.
    /// </summary>
    ENUM_GachaRs_NULL = 0,
    ENUM_GachaRs_Success,
    ENUM_GachaRs_GetRoleFail = 10,          //無法取得角色資訊
    ENUM_GachaRs_FirstProcFail,             //初始處理錯誤
    ENUM_GachaRs_GetTmpFail,                //購買模板錯誤
    ENUM_GachaRs_CountError,
    ENUM_GachaRs_CitizenFull,               //市民數全滿
    ENUM_GachaRs_GachaLvError,              //扭蛋所等極不足
    ENUM_GachaRs_GetSummonTowerFail,        //取得召喚塔失敗
    ENUM_GachaRs_SummonTowerLvError,        //召喚塔等極不足
    ENUM_GachaRs_CastleLvLimit_G,           //擴充Guardian Lv不足
    ENUM_GachaRs_CastleLvLimit_C,
    ENUM_GachaRs_GetRateFail,               //取得指定率失敗
    ENUM_GachaRs_ChargeFail,                //收費失敗
    ENUM_GachaRs_CitizenCreateFail,
    ENUM_GachaRs_OpenGiftBoxFail,           //開啟禮物箱失敗
    ENUM_GachaRs_Fail,                      //其他失敗

    ENUM_GachaRs_GachaNewbieFreeFlagError,  //每日新手免費扭蛋已購買
    ENUM_GachaRs_GachaNewbieFreeGUIDError,  //每日新手免費扭蛋超出可扭蛋物
    ENUM_GachaRs_Max
};

public enum ENUM_DisconnectType
{
    /// <summary>
    /// Starts at 0, so a zero-initialised value reads as NoInternet, not as unset.
    /// </summary>
    ENUM_DisconnectType_NoInternet = 0,                     //網路不到
    ENUM_DisconnectType_NoConnectSetting,                   //在Setting.cs中網址設定有誤
    ENUM_DisconnectType_NoPolicyServer,                     //Policy Server找不到
    ENUM_DisconnectType_NoGameServer,                       //主Server找不到
    ENUM_DisconnectType_DuplicateLogin,                     //帳號在其它地方登入
    ENUM_DisconnectType_Normal,                             //正常斷線
    ENUM_DisconnectType_EvilKC,                             //你是不速之客被踢
    ENUM_Disconnect_UNKNOWN,                                //尚未斷線(初始值)
}

public enum ENUM_CombatSysType
{
    ENUM_CombatSys_Pvp = 0,
    ENUM_CombatSys_Event,
    ENUM_CombatSys_Pve,
    ENUM_CombatSys_PvP = ENUM_CombatSys_Pvp,
}

/// <summary>
/// Values run from None = 0 to End = 6, with Max = 7. The finish-result codes GameStateError refer
/// to End.
/// </summary>
public enum ENUM_CombatState
{
    ENUM_CombatState_None = 0,          //沒戰鬥中
    ENUM_CombatState_BattlePreview,     //戰鬥預覽中
    ENUM_CombatState_BattleConfirm,     //戰鬥配置確認中
    ENUM_CombatState_Battling,          //戰鬥中
    ENUM_CombatState_Replaying,         //戰鬥中[回放]
    ENUM_CombatState_OpenningBattle,    //播放開場動畫
    ENUM_CombatState_End,               //計算結果
    ENUM_CombatState_Max,

    // The fighting states as MapManager names them.
    ENUM_CombatState_Fight1 = ENUM_CombatState_Battling,
    ENUM_CombatState_Fight2 = ENUM_CombatState_Replaying,
    ENUM_CombatState_Fight3 = ENUM_CombatState_OpenningBattle,
};

public enum ENUM_FinishCombatResult
{
    /// <summary>
    /// Failures are 10..15 and Max = 16.
    /// </summary>
    ENUM_FinishCombatRs_NULL = 0,
    ENUM_FinishCombatRs_Success,
    ENUM_FinishCombatRs_GetRoleFail = 10,   //無法取得角色資訊
    ENUM_FinishCombatRs_GetCombatDataFail,  //無法取得對戰資料
    ENUM_FinishCombatRs_LoadRivalRoleError, //取得對手資料失敗
    ENUM_FinishCombatRs_GameStateError,     //對戰狀態不為ENUM_CombatState_End
    ENUM_FinishCombatRs_InvalidCombatData,  //不合法的戰鬥資料(對戰種類)
    ENUM_FinishCombatRs_CheckCostResFail,   //檢查Cost Resource時沒過

    ENUM_FinishCombatRs_Max
};

public enum ENUM_FinishEventGameResult
{
    /// <summary>
    /// Failures are 10..17 and Max = 18.
    /// </summary>
    ENUM_FinishEventGameRs_NULL = 0,
    ENUM_FinishEventGameRs_Success,
    ENUM_FinishEventGameRs_GetRoleFail = 10,   //無法取得角色資訊
    ENUM_FinishEventGameRs_ArgumentError,      //參數錯誤
    ENUM_FinishEventGameRs_GetTmpFail,         //無法取得暫存資料
    ENUM_FinishEventGameRs_GetEventRoleFail,   //無法取得活動角色資料
    ENUM_FinishEventGameRs_GetCombatDataFail,  //無法取得對戰資料
    ENUM_FinishEventGameRs_GameStateError,     //對戰狀態不為ENUM_CombatState_End
    ENUM_FinishEventGameRs_InvalidCombatData,  //不合法的戰鬥資料(對戰種類)

    ENUM_FinishEventGameRs_CheckCostResFail,   //檢查Cost Resource時沒過
    //Client
    ENUM_FinishEventGameRs_Max
};

public enum ENUM_DialogueEffect
{
    Null                = 0,
    ImageIcon_Shark     = 1,
    ImageIcon_Color     = 2,
    Screen_Shark        = 3,
    Screen_Color        = 4,
}

public enum ENUM_GetCombatDefBonusResult
{
    /// <summary>
    /// Failures are 10..13 and Max = 14.
    /// </summary>
    ENUM_GetCombatDefBonusRs_NULL = 0,
    ENUM_GetCombatDefBonusRs_Success,
    ENUM_GetCombatDefBonusRs_GetDataFail = 10,      //無法取得資料
    ENUM_GetCombatDefBonusRs_GetRoleFail,           //無法取得角色資料
    ENUM_GetCombatDefBonusRs_NoBonus,               //沒有Bonus可領取
    ENUM_GetCombatDefBonusRs_GetBonusFail,          //領取Bonus時失敗
    ENUM_GetCombatDefBonusRs_Max
};

public enum ENUM_BuildingAssignResult
{
    /// <summary>
    /// Failures are 10..14 and Max = 15.
    /// </summary>
    ENUM_BuildingAssignRs_NULL = 0,
    ENUM_BuildingAssignRs_Success,
    ENUM_BuildingAssignRs_GetRoleFail = 10, //無法取得角色資訊
    ENUM_BuildingAssignRs_ParamError,       //回傳參數有問題
    ENUM_BuildingAssignRs_StateError,       //目前建築狀態不對
    ENUM_BuildingAssignRs_BuildingTypeError,//不對的參使類型
    ENUM_BuildingAssignRs_CitizenNotIdle,   //市民不可使用
    ENUM_BuildingAssignRs_Max
};

public enum ENUM_BuildingUpgradeResult
{
    /// <summary>
    /// Failures run from GetRoleFail = 10 to ChargeFail = 23, and Max = 24.
    /// </summary>
    ENUM_BuildingUpgradeRs_NULL = 0,
    ENUM_BuildingUpgradeRs_Success,
    ENUM_BuildingUpgradeRs_GetRoleFail = 10,        //無法取得角色資訊
    ENUM_BuildingUpgradeRs_ParamError,               //參數設定錯誤
    ENUM_BuildingUpgradeRs_GetTemplateFail,         //無法取得template資訊
    ENUM_BuildingUpgradeRs_StateError,              //建築狀態錯誤
    ENUM_BuildingUpgradeRs_NotUpgradeUnit,          //非升級型單位
    ENUM_BuildingUpgradeRs_AlreadyMaxLevel,         //已為最大等級
    ENUM_BuildingUpgradeRs_NotBuildingUnit,         //非建築單位
    ENUM_BuildingUpgradeRs_TemplateError,           //template取出有誤
    ENUM_BuildingUpgradeRs_CastleLvLimit,           //城堡等級不足無法需要指定升級(請先升級城堡)
    ENUM_BuildingUpgradeRs_BuildLvLimit,            //需要指定known building等極不足
    ENUM_BuildingUpgradeRs_WorkerShortage,          //勤務員數不足
    ENUM_BuildingUpgradeRs_TemperCheckFail,
    ENUM_BuildingUpgradeRs_ChargeFail,              //扣除Gold失敗(建議有關資訊設為-1回傳)
    ENUM_BuildingUpgradeRs_Max
};

public enum ENUM_BuildingUpgradeCancelRs
{
    /// <summary>
    /// Failures are 10..13 and Max = 14.
    /// </summary>
    ENUM_BuildingUpgradeCancelRs_NULL = 0,
    ENUM_BuildingUpgradeCancelRs_Success,
    ENUM_BuildingUpgradeCancelRs_GetRoleFail = 10,      //無法取得角色資訊
    ENUM_BuildingUpgradeCancelRs_ParamError,            //參數設定錯誤
    ENUM_BuildingUpgradeCancelRs_GetTemplateFail,       //無法取得template資訊
    ENUM_BuildingUpgradeCancelRs_StateError,            //建築狀態錯誤
    ENUM_BuildingUpgradeCancelRs_Max
};

public enum ENUM_EXCHANGE_TYPE
{
    /// <summary>
    /// Zero is the initial state. END is 10.
    /// </summary>
    NULL = 0,               //初始化狀態
    BARRACK,        //跳市民兵營
    CITIZENLIST_MINI,       //跳市民清單
    BUILDING_ASSIGNJOBBUTTON,    //跳市民清單
    BUILDING_GUARDBUTTON,   //跳市民清單
    PK_DEFENSE,             //跳市民清單
    PK_ATTACK,              //跳市民清單
    MERCENARY_LIST,           //跳傭兵清單 在換傭兵
    MY_MERCENARY,           //跳傭兵清單 在換傭兵
    HIRED_MERCENARY,         //跳傭兵僱用清單 在換傭兵
    END,
    NONE = NULL,
};

public enum ENUM_FadeInType
{
    Null    = 0,
    Move    = 1,
    Fade    = 2,
};

public enum ENUM_GUIEffectType
{
    Move    = 0,
    Scale   = 1,
    Text    = 2,
    Alpha   = 3,
    Color   = 4,
    Shake   = 5,
};

public enum ENUM_FaceBookCmd
{
    Init                    = 0,
    Login                   = 1,
    GetPlayerInfo           = 2,
    GetPlayerPicture        = 3,
    GetFriendList           = 4,
    GetFriendPicture        = 5,
    GetAppInstalledFriend   = 6,
    AppRequest              = 7,
};

public enum ENUM_Challenge_Type
{
    /// <summary>
    /// Starts at 1, so 0 is not a challenge type.
    /// </summary>
    ENUM_Challenge_Type_Time            = 1,
    ENUM_Challenge_Type_Troop           = 2,
    ENUM_Challenge_Type_Damage_percent  = 3,
    ENUM_Challenge_Type_God_power       = 4,
};

public enum ENUM_BuildingCompletedType
{
    /// <summary>
    /// Starts at 1, so 0 is not a completion type.
    /// </summary>
    ENUM_BuildingCompletedType_Normal           = 1,    // 正常
    ENUM_BuildingCompletedType_Offline          = 2,    // Offline
    ENUM_BuildingCompletedType_Online           = 3,    // Online
    ENUM_BuildingCompletedType_InstantDone      = 4,    //Instant做完 
    ENUM_BuildingCompletedType_FlashDOne        = 5,    //指定數量Flash做完
    ENUM_BuildingCompletedType_OfflineRival     = 6,    //對手做完我這邊同步
}


public enum ENUM_GetMercenaryBonusResult
{
    /// <summary>
    /// Failures are 10..14 and Max = 15.
    /// </summary>
    ENUM_GetMCBonusRs_Null = 0,
    ENUM_GetMCBonusRs_Success,
    ENUM_GetMCBonusRs_GetRoleFail = 10,      //無法取得角色資料
    ENUM_GetMCBonusRs_GetGuildFail,          //無法取得公會資料
    ENUM_GetMCBonusRs_GetMemberFail,         //無法取得成員資料
    ENUM_GetMCBonusRs_NoBonus,               //沒有Bonus可領取
    ENUM_GetMCBonusRs_GetBonusFail,          //領取Bonus時失敗
    ENUM_GetMCBonusRs_Max
};

public enum ENUM_BuildNewType
{
    /// <summary>
    /// Max = 7 is explicit and counts the types, Road (6) included.
    /// </summary>
    Gold        = 0,
    Soul        = 1,
    Defense     = 2,            //防衛塔
    Function    = 3,            //究極技能塔
    Trap        = 4,            //陷阱塔
    Decoration  = 5,            //裝飾物
    Road        = 6,
    Max         = 7
}

public enum ENUM_BuildingListBuildingSortType
{
    /// <summary>
    /// This mirrors ENUM_BuildNewType from Gold to Decoration (0..5) but has no Road, so Max = 6
    /// here and 7 there.
    /// </summary>
    Gold = 0,
    Soul,
    Defense,
    Function,
    Trap,
    Decoration,
    Max
}

public enum ENUM_BuildingListAttributeSortType
{
    /// <summary>
    /// Max = 7 counts the sort keys.
    /// </summary>
    HP = 0,
    Attack,
    Defense,
    ProduceSpeed,
    Output,
    Level,
    GUID,
    Max
};


public enum ENUM_CHANNEL_TYPE
{
    ZONE,
    GUILD,
    END
};

public enum ENUM_GUILD_CHANNEL_SLOT_TYPE
{
    MESSAGE,
    NOTE,
    END,
    Normal = MESSAGE,
};

public enum ENUM_GET_GUILD_TYPE
{
    /// <summary>
    /// END = 3 is explicit and follows the three real types.
    /// </summary>
    DEFAULT = 0,                                                    //デフォルト
    SEARCH  = 1,                                                    //検索
    CREATE_GUILD  = 2,                                              //ギルド建設
    END = 3,
};

public enum ENUM_GUILD_TAG_TYPE
{
    GUILD_LIST,
    MY_GUILD,
    GUILD_MERCENARY,
    END,
    ENUM_GUILD_TAG_TYPE_LIST = GUILD_LIST,
    ENUM_GUILD_TAG_TYPE_MYGUILD = MY_GUILD,
    ENUM_GUILD_TAG_TYPE_MERCENARY = GUILD_MERCENARY,
};

/// <summary>
/// 進攻AI類型 (S_Citizen_Tmp.AIType): the target a troop seeks first.
/// </summary>
public enum ENUM_ADType
{
    ENUM_ADType_Unity = 0,      //Unity Ads
    ENUM_ADType_Max,            //ad index wraps here
}

public enum ENUM_AIType
{
    ENUM_AIType_Normal      = 0,    //先找防守部隊,再找建築
    ENUM_AIType_Gold        = 1,    //金礦建築
    ENUM_AIType_SP          = 2,    //SP建築
    ENUM_AIType_Tower       = 3,    //防禦塔
    ENUM_AIType_Troop       = 4,    //防守部隊
    ENUM_AIType_Assist      = 5,    //協助友軍
    ENUM_AIType_Castle      = 6,    //城堡
    ENUM_AIType_Resource    = 7,    //資源建築
}

public enum ENUM_AccountType
{
    ENUM_AccountType_NULL   = 0,    //一般玩家
    ENUM_AccountType_PVE    = 1,    //PVE關卡帳號
    ENUM_AccountType_Event  = 2,    //活動關卡帳號
}

/// <summary>
/// 成就類型: the value is the achievement's GUID in the achievement table and its index in
/// rewardStage/finishStage; 13 invites friends, 14 opens the fan page, 15 the rating page.
/// </summary>
public enum ENUM_AchievementType
{
    ENUM_Achievement_FBFriendInGame = 13,
    ENUM_Achievement_FBLiked        = 14,
    ENUM_Achievement_Platform5Score = 15,
}

public enum ENUM_Achievement_State
{
    InProgress      = 0,    //進行中
    Achieved        = 1,    //可領獎
    FinishLastStage = 2,    //全部完成
}

public enum ENUM_GetPKRivalResult
{
    ENUM_GetPKRivalRs_NULL = 0,
    ENUM_GetPKRivalRs_Success,
    ENUM_GetPKRivalRs_GetRoleFail = 10,
    ENUM_GetPKRivalRs_NoRival,
    ENUM_GetPKRivalRs_SysShutdown = 100,
    ENUM_GetPKRivalRs_Max
};

public enum ENUM_GetPveGameBonusResult
{
    ENUM_GetPveGameBonusRs_NULL = 0,
    ENUM_GetPveGameBonusRs_Success,
    ENUM_GetPveGameBonusRs_GetRoleFail = 10,
    ENUM_GetPveGameBonusRs_ConditionFail,
    ENUM_GetPveGameBonusRs_GiveRewardFail,
    ENUM_GetPveGameBonusRs_Max
};

public enum ENUM_GetPvpChartResult
{
    ENUM_GetPvpChartRs_NULL = 0,
    ENUM_GetPvpChartRs_Success,
    ENUM_GetPvpChartRs_GetRoleFail = 10,
    ENUM_GetPvpChartRs_SysShutdown = 100,
    ENUM_GetPvpChartRs_Max
};

public enum ENUM_GetQuestRewardResult
{
    ENUM_GetQuestRewardRs_NULL = 0,
    ENUM_GetQuestRewardRs_Success,
    ENUM_GetQuestRewardRs_GetRoleFail = 10,
    ENUM_GetQuestRewardRs_GetQuestFail,
    ENUM_GetQuestRewardRs_NotFinish,
    ENUM_GetQuestRewardRs_GiveRewardFail,
    ENUM_GetQuestRewardRs_Max
};

public enum ENUM_GetReplayResult
{
    ENUM_GetReplayRs_NULL = 0,
    ENUM_GetReplayRs_Success,
    ENUM_GetReplayRs_GetRoleFail = 10,
    ENUM_GetReplayRs_GetDataFail,           //找不到重播資料
    ENUM_GetReplayRs_Max
};

/// <summary>
/// 兌換碼
/// </summary>
public enum ENUM_GetSerialRewardResult
{
    ENUM_GetSerialRewardRs_NULL = 0,
    ENUM_GetSerialRewardRs_Success,
    ENUM_GetSerialRewardRs_PlayerNotExist = 10, //玩家不存在
    ENUM_GetSerialRewardRs_SerialNotExist,      //序號不存在
    ENUM_GetSerialRewardRs_HasReceived,         //序號已領取
    ENUM_GetSerialRewardRs_GroupHasReceived,    //同組序號已領取
    ENUM_GetSerialRewardRs_ScopeFail,           //不在使用範圍
    ENUM_GetSerialRewardRs_ItemNotExist,        //獎勵不存在
    ENUM_GetSerialRewardRs_Max
};

public enum ENUM_GetSlotBonusResult
{
    ENUM_GetSlotBonusRs_NULL = 0,
    ENUM_GetSlotBonusRs_Success,
    ENUM_GetSlotBonusRs_GetRoleFail = 10,
    ENUM_GetSlotBonusRs_GiveRewardFail,
    ENUM_GetSlotBonusRs_ProgressError = 100,
    ENUM_GetSlotBonusRs_Max
};

public enum ENUM_GetTimeCardBonusResult
{
    ENUM_GetTimeCardBonusRs_NULL = 0,
    ENUM_GetTimeCardBonusRs_Success,
    ENUM_GetTimeCardBonusRs_GetRoleFail = 10,
    ENUM_GetTimeCardBonusRs_NoTimeCard,
    ENUM_GetTimeCardBonusRs_AlreadyGot,
    ENUM_GetTimeCardBonusRs_Max
};

public enum ENUM_GetVisitorGiftResult
{
    ENUM_GetVisitorGiftRs_NULL = 0,
    ENUM_GetVisitorGiftRs_Success,
    ENUM_GetVisitorGiftRs_GetRoleFail = 10,
    ENUM_GetVisitorGiftRs_GetVisitorFail,
    ENUM_GetVisitorGiftRs_GiveRewardFail,
    ENUM_GetVisitorGiftRs_Max
};

/// <summary>
/// 禮物類型 (GiftType_n of the gift box table). ItemmallPoint, Gold and SP are 1..3 because
/// their icon is I_IconRes(value - 1); the four EP types are 7..10, contiguous from EP_Start.
/// </summary>
public enum ENUM_GiftType
{
    ENUM_GiftType_Null          = 0,
    ENUM_GiftType_ItemmallPoint = 1,
    ENUM_GiftType_Gold          = 2,
    ENUM_GiftType_SP            = 3,
    ENUM_GiftType_Citizen       = 4,
    ENUM_GiftType_GachaTicket   = 5,
    ENUM_GiftType_Item          = 6,
    ENUM_GiftType_EP_Start      = 7,
    ENUM_GiftType_EP_STR        = 7,
    ENUM_GiftType_EP_AGI        = 8,
    ENUM_GiftType_EP_INT        = 9,
    ENUM_GiftType_EP_ETC        = 10,
}

public enum ENUM_GodPowerCompletedType
{
    ENUM_GodPowerCompletedType_Create   = 0,    //建造完成
    ENUM_GodPowerCompletedType_Upgrade  = 1,    //升級完成
}

public enum ENUM_GodPowerCreateCancelResult
{
    ENUM_GodPowerCreateCancelRs_NULL = 0,
    ENUM_GodPowerCreateCancelRs_Success,
    ENUM_GodPowerCreateCancelRs_GetRoleFail = 10,
    ENUM_GodPowerCreateCancelRs_StateError,
    ENUM_GodPowerCreateCancelRs_Max
};

public enum ENUM_GodPowerCreateResult
{
    ENUM_GodPowerCreateRs_NULL = 0,
    ENUM_GodPowerCreateRs_Success,
    ENUM_GodPowerCreateRs_GetRoleFail = 10,
    ENUM_GodPowerCreateRs_GetTemplateFail,
    ENUM_GodPowerCreateRs_StateError,
    ENUM_GodPowerCreateRs_ChargeFail,
    ENUM_GodPowerCreateRs_Max
};

/// <summary>
/// Slot of a god power: the table GUID is (id + 1) * 10 + level, and GUIHUDFight keeps one
/// button per slot, five in all.
/// </summary>
public enum ENUM_GodPowerID
{
    ENUM_GodPowerID_Null        = -1,
    NONE                        = -1,
    ENUM_GodPowerID_FireStone   = 0,
    ENUM_GodPowerID_AngelHeal   = 1,
    ENUM_GodPowerID_Freeze      = 2,
    MAX_GOD_POWER_NUM           = 5,
}

public enum ENUM_GodPowerUpgradeCancelResult
{
    ENUM_GodPowerUpgradeCancelRs_NULL = 0,
    ENUM_GodPowerUpgradeCancelRs_Success,
    ENUM_GodPowerUpgradeCancelRs_GetRoleFail = 10,
    ENUM_GodPowerUpgradeCancelRs_StateError,
    ENUM_GodPowerUpgradeCancelRs_Max
};

public enum ENUM_GodPowerUpgradeResult
{
    ENUM_GodPowerUpgradeRs_NULL = 0,
    ENUM_GodPowerUpgradeRs_Success,
    ENUM_GodPowerUpgradeRs_GetRoleFail = 10,
    ENUM_GodPowerUpgradeRs_GetTemplateFail,
    ENUM_GodPowerUpgradeRs_StateError,
    ENUM_GodPowerUpgradeRs_ChargeFail,
    ENUM_GodPowerUpgradeRs_Max
};

/// <summary>
/// 公會欄位同步類型
/// </summary>
public enum ENUM_GuildSyncType
{
    ENUM_GuildSyncType_Null = 0,
    ENUM_GuildSyncType_ChiefRoleDBID,
    ENUM_GuildSyncType_ChiefRoleName,
    ENUM_GuildSyncType_MemberSize,
    ENUM_GuildSyncType_GuildFlag,
    ENUM_GuildSyncType_Icon1,
    ENUM_GuildSyncType_Icon2,
    ENUM_GuildSyncType_Icon3,
    ENUM_GuildSyncType_Slogan,
    ENUM_GuildSyncType_JoinLimit_PvpExp,
    ENUM_GuildSyncType_Lv,
    ENUM_GuildSyncType_Score,
    ENUM_GuildSyncType_Power,
    ENUM_GuildSyncType_Exp,
    ENUM_GuildSyncType_ChipA,
    ENUM_GuildSyncType_MemberTitle,
    ENUM_GuildSyncType_McBonus_Got,
    ENUM_GuildSyncType_McBonus_Can,
    ENUM_GuildSyncType_Max
};

public enum ENUM_HireMercenaryResult
{
    ENUM_HireMercenaryRs_NULL = 0,
    ENUM_HireMercenaryRs_Success,
    ENUM_HireMercenaryRs_GetRoleFail = 10,
    ENUM_HireMercenaryRs_GetMercenaryFail,
    ENUM_HireMercenaryRs_FeeError,              //傭兵費用不符
    ENUM_HireMercenaryRs_Max
};

public enum ENUM_IAPBuyResult
{
    ENUM_IAPBuyRs_NULL = 0,
    ENUM_IAPBuyRs_Success,
    ENUM_IAPBuyRs_GetRoleFail = 10,
    ENUM_IAPBuyRs_VerifyFail,
    ENUM_IAPBuyRs_Max
};

public enum ENUM_InfoAndUpgradeShowType
{
    Normal = 0,
    Build,
    Upgrade,
    Upgrading,
    BuildingInfo,
    BuildingInfoAndUpgrade,
    PreviewBuildingInfoAndUpgrade,
}

public enum ENUM_ItemMallBuyResult
{
    ENUM_ItemMallBuyRs_NULL = 0,
    ENUM_ItemMallBuyRs_Success,
    ENUM_ItemMallBuyRs_GetRoleFail = 10,
    ENUM_ItemMallBuyRs_GetTemplateFail,
    ENUM_ItemMallBuyRs_ChargeFail,
    ENUM_ItemMallBuyRs_CombatSysShutdown = 100, //對戰系統關閉中
    ENUM_ItemMallBuyRs_CombatSysReset,          //對戰系統重置中
    ENUM_ItemMallBuyRs_Max
};

/// <summary>
/// 商城分頁: the tab index, 0 IAP, 1 Goods, 2 Protect, 3 Special.
/// </summary>
public enum ENUM_ItemMallSellType
{
    IAP     = 0,
    Goods   = 1,
    Protect = 2,
    Special = 3,
}

/// <summary>
/// 商城服務類型: the gacha services come last, so Gacha_SP up to Max is the gacha range.
/// </summary>
public enum ENUM_ItemMallServiceType
{
    ENUM_IMService_NULL = 0,
    ENUM_IMService_Item_Normal,
    ENUM_IMService_GiftBox,
    ENUM_IMService_OpenGiftBox,
    ENUM_IMService_AddMax_Worker,
    ENUM_IMService_AddMax_Citizen,
    ENUM_IMService_AddMax_Road,
    ENUM_IMService_AddMax_BarrackStarLv,
    ENUM_IMService_MapExpand,
    ENUM_IMService_MapExpandBonus,
    ENUM_IMService_CombatProtect,
    ENUM_IMService_PvpDefBonus,
    ENUM_IMService_GameLvUpgradeBonus,
    ENUM_IMService_GuildMercenary,
    ENUM_IMService_Debut,
    ENUM_IMService_IAP_TimeCard_15,
    ENUM_IMService_IAP_TimeCard_30,
    ENUM_IMService_IAP_TimeCard_90,
    ENUM_IMService_Gacha_SP,
    ENUM_IMService_Gacha_IM,
    ENUM_IMService_Gacha_IMNewbieFree,
    ENUM_IMService_Max
};

/// <summary>
/// 道具/服務類型
/// </summary>
public enum ENUM_ItemMallType
{
    ENUM_IMType_Null    = 0,
    ENUM_IMType_Item    = 1,
    ENUM_IMType_Service = 2,
}

/// <summary>
/// Joining runs on this server (10..), then the center server (CS, 100..) and the target
/// guild's server (TG, 200..).
/// </summary>
public enum ENUM_JoinGuildResult
{
    ENUM_JoinGuildRs_Null = 0,
    ENUM_JoinGuildRs_Success,
    ENUM_JoinGuildRs_GuildFull = 10,
    ENUM_JoinGuildRs_GuildNotOpen,
    ENUM_JoinGuildRs_CheckQuilityFail,
    ENUM_JoinGuildRs_CS_GuildFull = 100,
    ENUM_JoinGuildRs_CS_GuildNotOpen,
    ENUM_JoinGuildRs_CS_CheckQuilityFail,
    ENUM_JoinGuildRs_TG_GuildFull = 200,
    ENUM_JoinGuildRs_TG_GuildNotOpen,
    ENUM_JoinGuildRs_TG_CheckQuilityFail,
    ENUM_JoinGuildRs_Max
};

/// <summary>
/// 語系: the option list index; values from 2 up are the languages other than Chinese.
/// Null (unset) picks one from the device.
/// </summary>
public enum ENUM_LanguageType
{
    ENUM_LanguageType_Null  = -1,
    ENUM_LanguageType_ZHTW  = 0,
    ENUM_LanguageType_TW    = 0,
    ENUM_LanguageType_ZHCN  = 1,
    ENUM_LanguageType_EN    = 2,
}

public enum ENUM_LeaveGuildResult
{
    ENUM_LeaveGuildRs_Null = 0,
    ENUM_LeaveGuildRs_Success,
    ENUM_LeaveGuildRs_GetRoleFail = 10,
    ENUM_LeaveGuildRs_GetGuildFail,
    ENUM_LeaveGuildRs_ChiefCantLeave,
    ENUM_LeaveGuildRs_Max
};

public enum ENUM_Level
{
    ENUM_Level_NONE     = 0,
    ENUM_Level_Manage   = 1,
    ENUM_Level_Combat   = 2,
}

public enum ENUM_LoadRoleDataResult
{
    ENUM_LoadRoleDataRs_NULL = 0,
    ENUM_LoadRoleDataRs_Success,
    ENUM_LoadRoleDataRs_GetRoleFail = 10,
    ENUM_LoadRoleDataRs_QueryError,
    ENUM_LoadRoleDataRs_Max
};

public enum ENUM_LoginType
{
    ENUM_LoginType_Null     = 0,
    ENUM_LoginType_Normal   = 1,
}

public enum ENUM_MailType
{
    ENUM_MailType_Null = 0,
    ENUM_MailType_Normal,
    ENUM_MailType_Sys_ReparationIAP,    //IAP補償
    ENUM_MailType_Sys_SerialReward,     //兌換碼
    ENUM_MailType_Max
};

public enum ENUM_MessageBoxType
{
    OK      = 0,
    POPUP   = 1,
}

/// <summary>
/// 訊息分頁: the tab index, 2 is mail.
/// </summary>
public enum ENUM_MessageType
{
    Defense = 0,
    Attack  = 1,
    Mail    = 2,
}

/// <summary>
/// 飛彈類型 (S_Skill_Tmp.Missile_Type)
/// </summary>
public enum ENUM_MissileType
{
    ENUM_MissileType_Normal     = 0,
    ENUM_MissileType_Cross      = 1,
    ENUM_MissileType_Piercing   = 2,
    ENUM_MissileType_Chain      = 3,
    ENUM_MissileType_Donuts     = 4,
    ENUM_MissileType_Electronic = 5,
}

public enum ENUM_ModifySettingResult
{
    ENUM_ModifySettingRs_NULL = 0,
    ENUM_ModifySettingRs_Success,
    ENUM_ModifySettingRs_GetRoleFail = 10,
    ENUM_ModifySettingRs_ArgumentError,
    ENUM_ModifySettingRs_Max
};

/// <summary>
/// 幣別: Gold..Cash name strings are 900 + value. Priceless means no price.
/// </summary>
public enum ENUM_MoneyType
{
    ENUM_MoneyType_Priceless        = 0,
    ENUM_MoneyType_Gold             = 1,
    ENUM_MoneyType_SP               = 2,
    ENUM_MoneyType_ItemMallPoint    = 3,
    ENUM_MoneyType_Coupon           = 4,
    ENUM_MoneyType_Cash             = 5,
}

/// <summary>
/// 移動的方向
/// </summary>
public enum ENUM_MoveType
{
    Null = 0,
    UtoD,
    DtoU,
    LtoR,
    RtoL,
}

public enum ENUM_MultiEditResult
{
    ENUM_MultiEditRs_NULL = 0,
    ENUM_MultiEditRs_Success,
    ENUM_MultiEditRs_GetRoleFail = 10,
    ENUM_MultiEditRs_ArgumentError,
    ENUM_MultiEditRs_Max
};

public enum ENUM_OffenseTroopsState
{
    ENUM_OffenseTroopsState_MoveToBuilding = 0,
    ENUM_OffenseTroopsState_AttackBuilding,
    ENUM_OffenseTroopsState_MoveToTargetTroops,
    ENUM_OffenseTroopsState_AttackTargetTroops,
    ENUM_OffenseTroopsState_SeekingPartner,
    ENUM_OffenseTroopsState_Polymorph,
    ENUM_OffenseTroopsState_Stop,
    ENUM_OffenseTroopsState_Dead,
    ENUM_OffenseTroopsState_Max
};

/// <summary>
/// Null, None and NULL all mean no OpenID bound.
/// </summary>
public enum ENUM_OpenIDType
{
    ENUM_OpenIDType_Null    = 0,
    ENUM_OpenIDType_None    = 0,
    ENUM_OpenID_NULL        = 0,
    ENUM_OpenID_Facebook    = 1,
    ENUM_OpenID_Google      = 2,
    ENUM_OpenID_Apple       = 3,
}

public enum ENUM_PKDefCitizenDeployResult
{
    ENUM_PKDefCitizenDeployRs_NULL = 0,
    ENUM_PKDefCitizenDeployRs_Success,
    ENUM_PKDefCitizenDeployRs_GetRoleFail = 10,
    ENUM_PKDefCitizenDeployRs_GetCitizenFail,
    ENUM_PKDefCitizenDeployRs_ArgumentError,
    ENUM_PKDefCitizenDeployRs_Max
};

public enum ENUM_PKDefCitizenDeployType
{
    ENUM_PKDefCitizenDeployType_Add     = 0,
    ENUM_PKDefCitizenDeployType_Del     = 1,
    ENUM_PKDefCitizenDeployType_Switch  = 2,
}

public enum ENUM_PKTroopsState
{
    ENUM_PKTroopsState_Seeking = 0,
    ENUM_PKTroopsState_MoveToTargetTroops,
    ENUM_PKTroopsState_AttackTargetTroops,
    ENUM_PKTroopsState_SeekingPartner,
    ENUM_PKTroopsState_Pause,
    ENUM_PKTroopsState_Dead,
    ENUM_PKTroopsState_Max
};

public enum ENUM_PROJECTILE_PARENT_TYPE
{
    ENUM_PROJECTILE_PARENT_TYPE_OFFENSE     = 0,
    ENUM_PROJECTILE_PARENT_TYPE_DEFENSE     = 1,
    ENUM_PROJECTILE_PARENT_TYPE_BUILDING    = 2,
}

public enum ENUM_PVPPVEType
{
    PVP = 0,
    PVE = 1,
}

public enum ENUM_PaymentType
{
    Null    = 0,
    Normal  = 1,
}

public enum DailyRewardType
{
    Past    = 0,
    Today   = 1,
    Future  = 2,
}

/// <summary>
/// Ids of the language table's texts that the handlers show; the value is the text id.
/// </summary>
public enum ENUM_Language_Text
{
    TEXTID_1453 = 1453,
    TEXTID_1458 = 1458,
    TEXTID_7101 = 7101,
    TEXTID_7106 = 7106,
    TEXTID_7175 = 7175,
    TEXTID_7176 = 7176,
    TEXTID_7177 = 7177,
    TEXTID_7178 = 7178,
    TEXTID_7179 = 7179,
    TEXTID_7183 = 7183,
    TEXTID_7184 = 7184,
    TEXTID_7185 = 7185,
    TEXTID_7186 = 7186,
    TEXTID_7187 = 7187,
    TEXTID_7189 = 7189,
    TEXTID_7200 = 7200,
}

/// <summary>
/// Where item mall points went, as GUIWaitServerResponse.LogItemMallPointTransfer records it.
/// The handlers log 2402 (PVE fee), 2403 (combat) and 2404 (event) as plain numbers; these
/// follow them.
/// </summary>
public enum ItemMallLog
{
    ItemMallPointTransfer_BuildingCreate = 2405,
    ItemMallPointTransfer_PraymentCreate = 2406,
    ItemMallPointTransfer_CitizenIntensify = 2407,
    ItemMallPointTransfer_CitizenEvolution = 2408,
    ItemMallPointTransfer_VisitorEmploy = 2409,
}

/// <summary>
/// Guild spendings logged as item mall point transfers.
/// </summary>
public enum GameGiftType
{
    gg_guild_create = 0,
    gg_hire_mercenary = 1,
}

/// <summary>
/// Tutorials by their GUID in the user guide table (GUIUserGuide.UserGuidePlayedCheckByGUID).
/// </summary>
public enum UserGuide
{
    Guide16_Bunker_1 = 16,
    Guide31_Bunker_8_1 = 31,
}

/// <summary>
/// The tabs of GUIGuildChannel: zone first, then guild.
/// </summary>
public enum ENUM_Guild_Channel
{
    Enum_ZoneChannel = 0,
    Enum_GuildChannel = 1,
}

/// <summary>
/// iType of JSONPG_CtoS_PrepareEventGame: 0 previews the stage, 1 attacks it.
/// </summary>
public enum PrepareEventType
{
    Preview = 0,
    Attack = 1,
}

/// <summary>
/// S_Event_Tmp.IsChallenge: 1 is a challenge event.
/// </summary>
public enum ENUM_EventChallenge
{
    Normal = 0,
    Challenge = 1,
}

/// <summary>
/// The step that follows an item mall purchase (value3 of the buy packet, echoed back by the
/// server); 0 is a plain purchase.
/// </summary>
public enum ENUM_ItemMallUseType
{
    None = 0,
    BuildingCompleteThenBulidNewConfirm = 1,    //完成建造後確認建造新建築
    BuildingCompleteThenBuildingUpgrad = 2,     //完成建造後升級建築
    ItemMallBuyGoldGoods = 3,                   //補足金幣後購買商品
    ItemMallBuySoulGoods = 4,                   //補足魂後購買商品
}

/// <summary>
/// State of a PK bunker fight (PKManager).
/// </summary>
public enum ENUM_PKState
{
    ENUM_PKState_None   = 0,    //沒有PK
    ENUM_PKState_Fight  = 1,    //PK中
    ENUM_PKState_End    = 2,    //PK結束
}

/// <summary>
/// Outcome of a PK bunker fight; Null until the fight ends.
/// </summary>
public enum ENUM_PKResult
{
    ENUM_PKResult_Null  = 0,
    ENUM_PKResult_Win   = 1,
    ENUM_PKResult_Lose  = 2,
    ENUM_PKResult_Draw  = 3,
}
