/*
 * Defines the state enums for a player's tourist handling, for tourists and for ronin, and the
 * result codes of posting a zone message, locking citizen staff, moving a mercenary and using an
 * item. The state enums run from None at zero to a Max of three; the result enums keep zero for
 * none, one for success, failures from ten and a Max one past the highest code.
 */
using MsgPack;

namespace Robot
{
    // 玩家遊客狀態
    public enum ENUM_PlayerTouristState
    {
        /// <summary>
        /// None is zero, the default value of any field of this type that was never set.
        /// </summary>
        ENUM_PlayerTouristState_None = 0,
        ENUM_PlayerTouristState_Responing = 1,
        ENUM_PlayerTouristState_Exiting = 2,
        ENUM_PlayerTouristState_Max = 3
    }

    // 遊客狀態
    public enum ENUM_TouristState
    {
        ENUM_TouristState_None = 0,
        ENUM_TouristState_Happy = 1,
        ENUM_TouristState_Talking = 2,
        ENUM_TouristState_Max = 3
    }

    // 浪人狀態
    public enum ENUM_RoninState
    {
        ENUM_RoninState_None = 0,
        ENUM_RoninState_BeHired = 1,
        ENUM_RoninState_Exiting = 2,
        ENUM_RoninState_Max = 3
    }

    // 城堡留言結果
    public enum ENUM_SendZoneMsgResult
    {
        ENUM_SendZoneMsgRs_NULL = 0,
        ENUM_SendZoneMsgRs_Success = 1,
        ENUM_SendZoneMsgRs_GetRoleFail = 10,
        ENUM_SendZoneMsgRs_ChargeFail = 11,
        ENUM_SendZoneMsgRs_Max = 12
    }

    // 設定居民鎖定結果
    public enum ENUM_SetCitizenStaffLockResult
    {
        ENUM_SetCitizenStaffLockRs_NULL = 0,
        ENUM_SetCitizenStaffLockRs_Success = 1,
        ENUM_SetCitizenStaffLockRs_GetRoleFail = 10,
        ENUM_SetCitizenStaffLockRs_ParamError = 11,
        ENUM_SetCitizenStaffLockRs_Max = 12
    }

    // 設定傭兵位置結果
    public enum ENUM_SetMercenaryPosResult
    {
        ENUM_SetMercenaryPosRs_Null = 0,
        ENUM_SetMercenaryPosRs_Success = 1,
        ENUM_SetMercenaryPosRs_GetRoleFail = 10,
        ENUM_SetMercenaryPosRs_OrgPosError = 11,
        ENUM_SetMercenaryPosRs_NewPosError = 12,
        ENUM_SetMercenaryPosRs_Max = 13
    }

    // 使用道具結果
    public enum ENUM_UseItemResult
    {
        ENUM_UseItemRs_NULL = 0,
        ENUM_UseItemRs_Success = 1,
        ENUM_UseItemRs_GetRoleFail = 10,
        ENUM_UseItemRs_GetDataFail = 11,
        ENUM_UseItemRs_GetItemTmpFail = 12,
        ENUM_UseItemRs_UseFail = 13,
        /// <summary>
        /// SysShutdown sits at twenty, apart from the request failures at ten to thirteen, which
        /// puts Max at 21.
        /// </summary>
        ENUM_UseItemRs_SysShutdown = 20,
        ENUM_UseItemRs_Max = 21
    }
}
