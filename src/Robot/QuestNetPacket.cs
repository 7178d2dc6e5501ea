/*
 * Defines the quest enums: finish types, quest states, quest kinds, the results of refreshing the
 * random daily quest and of updating quest data, and the quest list tabs. Finish types sit in
 * numeric blocks at 1, 500 to 512, 1000 to 1002, 1100 and 1200, and two aliases mark the edges of
 * the 500s block. The result enums keep zero for none, one for success, failures from ten and a
 * Max one past the highest code.
 */
using MsgPack;

namespace Robot
{
    // 任務完成類型
    public enum ENUM_QuestFinishType
    {
        ENUM_QFType_Pve = 1,
        ENUM_QFType_GoldGrab = 500,
        ENUM_QFType_SPGrab = 501,
        ENUM_QFType_Prepaid = 502,
        ENUM_QFType_ItemmallPointUse = 503,
        ENUM_QFType_Gacha = 504,
        ENUM_QFType_PvpExp = 505,
        ENUM_QFType_PvpTimes = 506,
        ENUM_QFType_PvpWinTimesA = 507,
        ENUM_QFType_PvpWinTimesB = 508,
        ENUM_QFType_GetVisitorGift = 509,
        ENUM_QFType_CitizenLevelUp = 510,
        ENUM_QFType_BuildingUpgrade = 511,
        ENUM_QFType_PveNewPass = 512,
        ENUM_QFType_PvpWinLast = 1000,
        ENUM_QFType_PvpWinFast = 1001,
        ENUM_QFType_UseGodPower = 1002,
        ENUM_QFType_InviteFriend = 1100,
        ENUM_QFType_PvpSpecCitizen = 1200,
        /// <summary>
        /// Bounds of the counted 500s block, whose progress the mission list shows.
        /// </summary>
        ENUM_QFType_EquipFirstStar = ENUM_QFType_GoldGrab,
        /// <summary>
        /// Both aliases reuse existing values, so a switch cannot list EquipFirstStar beside
        /// GoldGrab or ComicPass beside PvpWinLast, and turning 500 or 1000 into text may yield
        /// either name.
        /// </summary>
        ENUM_QFType_ComicPass = ENUM_QFType_PvpWinLast
    }

    // 任務狀態
    public enum ENUM_QuestState
    {
        ENUM_QuestState_InProgressNew = 0,
        ENUM_QuestState_InProgress = 1,
        ENUM_QuestState_Finish = 2,
        ENUM_QuestState_Close = 3,
        ENUM_QuestState_Max = 4,
        /// <summary>
        /// NULL shares zero with InProgressNew, so an unset state and a new in-progress quest
        /// cannot be told apart.
        /// </summary>
        ENUM_QuestState_NULL = ENUM_QuestState_InProgressNew
    }

    // 任務類型
    public enum ENUM_QuestType
    {
        ENUM_QuestType_NULL = 0,
        ENUM_QuestType_Pve = 1,
        ENUM_QuestType_Extension = 2,
        ENUM_QuestType_DailyRandom = 3,
        ENUM_QuestType_DailySpecial = 4,
        ENUM_QuestType_Event = 5
    }

    // 刷新日任(隨機)結果
    public enum ENUM_RefreshDailyRandomQuestResult
    {
        ENUM_RefreshDRQuestRs_NULL = 0,
        ENUM_RefreshDRQuestRs_Success = 1,
        ENUM_RefreshDRQuestRs_GetRoleFail = 10,
        ENUM_RefreshDRQuestRs_GetQuestDataFail = 11,
        ENUM_RefreshDRQuestRs_GetTemplateFail = 12,
        ENUM_RefreshDRQuestRs_TypeError = 13,
        ENUM_RefreshDRQuestRs_AlreadyRefresh = 14,
        ENUM_RefreshDRQuestRs_GiveQuestFail = 15,
        ENUM_RefreshDRQuestRs_Max = 16
    }

    // 更新任務資料結果
    public enum ENUM_UpdateQuestDataResult
    {
        ENUM_UpdateQuestDataRs_NULL = 0,
        ENUM_UpdateQuestDataRs_Success = 1,
        ENUM_UpdateQuestDataRs_GetRoleFail = 10,
        ENUM_UpdateQuestDataRs_GetQuestDataFail = 11,
        ENUM_UpdateQuestDataRs_GetTemplateFail = 12,
        ENUM_UpdateQuestDataRs_FinishTypeError = 13,
        ENUM_UpdateQuestDataRs_Max = 14
    }

    // 任務頁籤
    internal enum ENUM_TAG_TYPE
    {
        DAILY_MISSION = 0,
        NORMAL_MISSION = 1,
        ACHIEVEMENT = 2,
        EVENT_MISSION = 3,
        /// <summary>
        /// END equals the number of tabs before it, four; being internal, these tab values are
        /// visible only within this assembly.
        /// </summary>
        END = 4
    }
}
