/// <summary>
/// Zero means no form, so a zero-initialised field reads as unset rather than as ground.
/// </summary>
public enum ENUM_FormType
{
    ENUM_FormType_Null      = 0,
    ENUM_FormType_Ground    = 1,
    ENUM_FormType_Air       = 2,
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
    /// <summary>
    /// Equals 3 and counts the modes. Add new modes above it.
    /// </summary>
    ENUM_GameMode_Max,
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
    /// Failures are grouped by explicit bases: 10..14, then 20..23, then ServerShutdown = 100, so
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
    Max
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
    /// GetRoleFail = 10 and GetGuildFail = 11. The CS code is pinned at 100, so Max = 101.
    /// </summary>
    ENUM_FindGuildRs_Null = 0,
    ENUM_FindGuildRs_Success,
    //Auth Error Code 10 ~ 100
    ENUM_FindGuildRs_GetRoleFail = 10,      //角色檢查失敗
    ENUM_FindGuildRs_GetGuildFail,          //公會檢查失敗

    ENUM_FindGuildRs_GuildNotExist_CS = 100,//CS 報沒有此公會(or不存在)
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

    ENUM_GachaType_Citizen_GM   = 10,        //GM扭蛋機
    ENUM_GachaType_Citizen_GiftBox   = 11,        //禮物箱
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
}

public enum ENUM_CombatSysType
{
    ENUM_CombatSys_Pvp = 0,
    ENUM_CombatSys_Event,
    ENUM_CombatSys_Pve,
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
    ENUM_CombatState_Max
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
};

public enum ENUM_EVENT_TAG_TYPE
{
    NORMAL,                                                         //通常
    CHALLENGE,                                                      //チャレンジ
    GUILD,                                                          //ギルド
    END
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
    END
};
