/*
 * Defines the codes that name single role fields to sync, plus the resource purchase types and the
 * resource cap types. Sync codes are sparse and clustered in separate numeric blocks: 1 to 3, 11
 * to 17, 21 to 26, 31 to 48, 51 to 67, 81 and 82, 91 and 92, 101 to 106, 1001 to 1004, and a lone
 * 5001. The purchase enum adds two aliases on existing values, and the cap enum starts at two.
 */
using MsgPack;

namespace Robot
{
    /// <summary>
    /// Role 欄位同步類型
    /// </summary>
    public enum ENUM_RoleSyncType
    {
        /// <summary>
        /// No member has value zero, so a default ENUM_RoleSyncType, or a zero value received,
        /// matches no name and Enum.IsDefined returns false for it.
        /// </summary>
        ENUM_RoleSyncType_RoleName = 1,						// 角色名稱
        ENUM_RoleSyncType_LastDailyResetTime = 2,			// 最近日任刷新時間
        ENUM_RoleSyncType_LastRefreshDailyRTime = 3,		// 最近日任(隨機)更新時間
        ENUM_RoleSyncType_ProtectEndTime = 11,				// 復活甲結束時間
        ENUM_RoleSyncType_ProtectCD = 12,					// 復活甲CD
        ENUM_RoleSyncType_PvpRivalListCD = 13,				// PVP 敵人清單刷新 CD
        ENUM_RoleSyncType_RefreshRivalListCount = 14,			// 敵人清單重置次數
        ENUM_RoleSyncType_RefreshRivalListCount_IM = 15,		// 敵人清單重置次數(免費)
        ENUM_RoleSyncType_ZoneMsgFreeCount = 16,				// 城堡留言免費次數
        ENUM_RoleSyncType_JoinGuildCD = 17,					// 幻界錄申請CD
        ENUM_RoleSyncType_LanguageType = 21,				// 執行程式語系
        ENUM_RoleSyncType_Platform = 22,					// 登入平台來源
        ENUM_RoleSyncType_UserGuideFlag1 = 23,				// 新手教學註記
        ENUM_RoleSyncType_UserGuideFlag2 = 24,				// 新手教學註記2
        ENUM_RoleSyncType_OrgFBFriendInGame = 25,			// 起始的遊戲內好友數量(FB)
        ENUM_RoleSyncType_Country = 26,						// 國家
        ENUM_RoleSyncType_OptionFlag = 31,					// 選項設定
        ENUM_RoleSyncType_ItemMallPointP = 32,				// 可用點數
        ENUM_RoleSyncType_ItemMallPointPSum = 33,			// 累積點數
        ENUM_RoleSyncType_ItemMallPointG = 34,				// [秘]可用點數
        ENUM_RoleSyncType_ItemMallPointGSum = 35,			// [秘]累積點數
        ENUM_RoleSyncType_BonusPoint = 36,					// 紅利點數
        ENUM_RoleSyncType_StarChip = 37,					// 星碎
        ENUM_RoleSyncType_Gold = 38,						// 金貨
        ENUM_RoleSyncType_SP = 39,							// SP
        /// <summary>
        /// EvolutionPoint0 to 3 run from 40 to 43, so point type n maps to 40 + n; type 2 gives 42.
        /// </summary>
        ENUM_RoleSyncType_EvolutionPoint0 = 40,				// 進化點數_戰士系
        ENUM_RoleSyncType_EvolutionPoint1 = 41,				// 進化點數_精靈系
        ENUM_RoleSyncType_EvolutionPoint2 = 42,				// 進化點數_法師系
        ENUM_RoleSyncType_EvolutionPoint3 = 43,				// 進化點數_聖神系
        ENUM_RoleSyncType_MapExpandLv = 44,					// 地圖延展等級
        ENUM_RoleSyncType_GameLv = 45,						// 等級(防守方)
        ENUM_RoleSyncType_GameExp = 46,						// 經驗(防守方)
        ENUM_RoleSyncType_PvpLv = 47,						// 等級(攻擊方)
        ENUM_RoleSyncType_PvpExp = 48,						// 經驗(攻擊方)
        ENUM_RoleSyncType_GachaLv_IM = 51,					// 抽幻界師等級
        ENUM_RoleSyncType_GachaExp_IM = 52,					// 抽幻界師經驗值
        ENUM_RoleSyncType_GachaLv_SP = 53,					// 抽 SP 卡片等級
        ENUM_RoleSyncType_ChooseSummonLV = 54,					// 召喚快速選擇等級
        /// <summary>
        /// GachaScore_IM_n equals 55 + n for rarity n from 0 to 4, so rarity 3 maps to 58.
        /// </summary>
        ENUM_RoleSyncType_GachaScore_IM_0 = 55,				// 召喚積分-稀有度0
        ENUM_RoleSyncType_GachaScore_IM_1 = 56,				// 召喚積分-稀有度1
        ENUM_RoleSyncType_GachaScore_IM_2 = 57,				// 召喚積分-稀有度2
        ENUM_RoleSyncType_GachaScore_IM_3 = 58,				// 召喚積分-稀有度3
        ENUM_RoleSyncType_GachaScore_IM_4 = 59,				// 召喚積分-稀有度4
        /// <summary>
        /// The SP scores follow right after at 60 + n, so rarity 3 maps to 63.
        /// </summary>
        ENUM_RoleSyncType_GachaScore_SP_0 = 60,				// SP資源召喚積分-稀有度0
        ENUM_RoleSyncType_GachaScore_SP_1 = 61,				// SP資源召喚積分-稀有度1
        ENUM_RoleSyncType_GachaScore_SP_2 = 62,				// SP資源召喚積分-稀有度2
        ENUM_RoleSyncType_GachaScore_SP_3 = 63,				// SP資源召喚積分-稀有度3
        ENUM_RoleSyncType_GachaScore_SP_4 = 64,				// SP資源召喚積分-稀有度4
        ENUM_RoleSyncType_VisitorGift_Total = 65,			// 月卡活動-[秘]累積天數
        ENUM_RoleSyncType_VisitorGift_IM = 66,				// 月卡活動-可領取[秘]點數
        ENUM_RoleSyncType_VisitorEmployTmpID = 67,			// 遊客僱用時的上限樣板
        ENUM_RoleSyncType_ResGoldMax = 81,					// 金礦容量
        ENUM_RoleSyncType_ResSPMax = 82,					// SP容量
        ENUM_RoleSyncType_SlotAvailableTime = 91,			// 玩家目前可使用的壓壓樂的Spin次數
        ENUM_RoleSyncType_SlotFreeSpinCount = 92,			// 玩家累積從Slot遊戲獲得的FreeSpin次數
        ENUM_RoleSyncType_TimeCard_TmpID = 101,				// 計時卡-每日課金樣板ID
        ENUM_RoleSyncType_TimeCard_Progress = 102,			// 計時卡-進度
        ENUM_RoleSyncType_TimeCard_State = 103,				// 計時卡-狀態
        /// <summary>
        /// Each 90-day time card code is its regular counterpart plus three: template ID 101
        /// becomes 104, progress 102 becomes 105 and state 103 becomes 106.
        /// </summary>
        ENUM_RoleSyncType_TimeCard_Ninety_TmpID = 104,		// 計時卡(90天) -每日課金樣板ID
        ENUM_RoleSyncType_TimeCard_Ninety_Progress = 105,	// 計時卡(90天)-進度
        ENUM_RoleSyncType_TimeCard_Ninety_State = 106,		// 計時卡(90天)-狀態
        ENUM_RoleSyncType_SpaceExpand_Worker = 1001,		// 幻界將擴充格數
        ENUM_RoleSyncType_SpaceExpand_Citizen = 1002,		// 居民最大數量擴充格數
        ENUM_RoleSyncType_SpaceExpand_Road = 1003,			// 道路最大數量的擴充格數
        ENUM_RoleSyncType_SpaceExpand_BarrackStarLv = 1004,	// 地圖的營房星數等級
        ENUM_RoleSyncType_GachaNewbieFreeProgress = 5001,	// 幻界師新人池免費累積次數
    }

    // 資源購買類型
    public enum ENUM_ResourceBuyType
    {
        ENUM_ResourceBuy_Null = 0,
        ENUM_ResourceBuy_Time = 1,
        ENUM_ResourceBuy_Gold = 2,
        ENUM_ResourceBuy_SP = 3,
        ENUM_ResourceBuy_Max = 4,
        /// <summary>
        /// BuildingBuild reuses the value of Time (1), so a switch cannot list both, and 1 may turn
        /// into text as either name.
        /// </summary>
        ENUM_ResourceBuyType_BuildingBuild = ENUM_ResourceBuy_Time,
        /// <summary>
        /// Amount reuses Max (4), the count of the four values from Null to SP.
        /// </summary>
        ENUM_ResourceBuy_Amount = ENUM_ResourceBuy_Max
    }

    // 資源上限類型
    public enum ENUM_ResourceMaxType
    {
        /// <summary>
        /// The first value is two, so zero and one have no name here, and a default
        /// ENUM_ResourceMaxType of zero matches no member.
        /// </summary>
        ENUM_ResourceMax_Worker = 2,
        ENUM_ResourceMax_Citizen = 3,
        ENUM_ResourceMax_Road = 4,
        ENUM_ResourceMax_BarrackSize = 5,
        ENUM_ResourceMax_BarrackStarLv = 6,
        ENUM_ResourceMax_Friend = 7
    }
}
