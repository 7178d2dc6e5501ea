/*
 * Defines the building and trap enums: unit types, the results of creating a unit, cancelling a
 * creation, setting a bunker's defense position, and creating and placing a trap, plus the trap
 * effect, state, trigger mode, triggerable unit and kind values. Unit type codes are sparse from 0
 * to 35 and carry five aliases that give extra names to existing codes. The result enums use zero
 * for none, one for success, failures from ten and a Max one past the highest code.
 */
using MsgPack;

namespace Robot
{
    // 建築類型
    public enum ENUM_UnitType
    {
        ENUM_UnitType_NULL = 0,
        ENUM_UnitType_Landform = 1,
        ENUM_UnitType_Road = 2,
        ENUM_UnitType_Deco = 3,
        ENUM_UnitType_Castle = 5,
        ENUM_UnitType_Teleport = 6,
        ENUM_UnitType_Tower = 10,
        ENUM_UnitType_Bunker = 11,
        ENUM_UnitType_Gold = 13,
        ENUM_UnitType_SP = 14,
        ENUM_UnitType_SummonTower = 18,
        ENUM_UnitType_Temple = 19,
        ENUM_UnitType_Barrack = 20,
        ENUM_UnitType_TrainingRoom = 21,
        ENUM_UnitType_Guild = 22,
        ENUM_UnitType_Hospital = 24,
        ENUM_UnitType_Blacksmith = 25,
        ENUM_UnitType_Colosseum = 26,
        ENUM_UnitType_ShoeStore = 27,
        ENUM_UnitType_RodeEditor = 30,
        ENUM_UnitType_BuildingMax = 31,
        ENUM_UnitType_MapExpand = 32,
        ENUM_UnitType_RoadExpand = 33,
        ENUM_UnitType_Trap = 34,
        ENUM_UnitType_Max = 35,
        // Bounds of the unit groups as C_RoleDataEx names them: buildings 5..31, defense 10..11,
        // business from 13.
        ENUM_UnitType_Citadel = ENUM_UnitType_Castle,
        /// <summary>
        /// Amount equals BuildingMax (31), so a table sized by Amount has slots 0 to 30, covering
        /// every code up to RodeEditor (30) and leaving slots 4, 7 to 9, 12, 15 to 17, 23, 28 and
        /// 29 unused; MapExpand (32), RoadExpand (33) and Trap (34) fall outside it.
        /// </summary>
        ENUM_UnitType_Amount = ENUM_UnitType_BuildingMax,
        /// <summary>
        /// Citadel, Arrow, Cannon and MagicTeam reuse the values of Castle, Tower, Bunker and Gold,
        /// so a switch cannot list both names of a pair, and 5, 10, 11 or 13 may turn into text as
        /// either name.
        /// </summary>
        ENUM_UnitType_Arrow = ENUM_UnitType_Tower,
        ENUM_UnitType_Cannon = ENUM_UnitType_Bunker,
        ENUM_UnitType_MagicTeam = ENUM_UnitType_Gold
    }

    // 建築建立結果
    public enum ENUM_UnitCreateResult
    {
        ENUM_UnitCreateRs_NULL = 0,
        ENUM_UnitCreateRs_Success = 1,
        ENUM_UnitCreateRs_GetRoleFail = 10,
        ENUM_UnitCreateRs_GetTemplateFail = 11,
        ENUM_UnitCreateRs_UnitTypeError = 12,
        ENUM_UnitCreateRs_CantEdit = 13,
        ENUM_UnitCreateRs_CreateTimeError = 14,
        ENUM_UnitCreateRs_CountLimit = 15,
        ENUM_UnitCreateRs_GUIDError = 16,
        ENUM_UnitCreateRs_PositionError = 17,
        ENUM_UnitCreateRs_LvLimit = 18,
        ENUM_UnitCreateRs_NoWorker = 19,
        ENUM_UnitCreateRs_ChargeFail = 20,
        ENUM_UnitCreateRs_Max = 21
    }

    // 取消建築建立結果
    public enum ENUM_UnitCreateCancelResult
    {
        ENUM_UnitCreateCancelRs_NULL = 0,
        ENUM_UnitCreateCancelRs_Success = 1,
        ENUM_UnitCreateCancelRs_GetRoleFail = 10,
        ENUM_UnitCreateCancelRs_ParamError = 11,
        ENUM_UnitCreateCancelRs_GetTemplateFail = 12,
        ENUM_UnitCreateCancelRs_UnitTypeError = 13,
        ENUM_UnitCreateCancelRs_CantEdit = 14,
        ENUM_UnitCreateCancelRs_StateError = 15,
        ENUM_UnitCreateCancelRs_Max = 16
    }

    // 設定碉堡防守位置結果
    public enum ENUM_SetBunkerDefPosResult
    {
        /// <summary>
        /// Failures here begin with ParamError at ten, with no role lookup code, and Max (12)
        /// follows StateError.
        /// </summary>
        ENUM_SetBunkerDefPosRs_NULL = 0,
        ENUM_SetBunkerDefPosRs_Success = 1,
        ENUM_SetBunkerDefPosRs_ParamError = 10,
        ENUM_SetBunkerDefPosRs_StateError = 11,
        ENUM_SetBunkerDefPosRs_Max = 12
    }

    // 陷阱建立結果
    public enum ENUM_TrapCreateResult
    {
        ENUM_TrapCreateRs_NULL = 0,
        ENUM_TrapCreateRs_Success = 1,
        ENUM_TrapCreateRs_GetRoleFail = 10,
        ENUM_TrapCreateRs_GetTemplateFail = 11,
        ENUM_TrapCreateRs_CountLimit = 12,
        ENUM_TrapCreateRs_NotEnable = 13,
        ENUM_TrapCreateRs_CastleLvLimit = 14,
        ENUM_TrapCreateRs_GUIDError = 15,
        ENUM_TrapCreateRs_GetTrapDataFail = 16,
        ENUM_TrapCreateRs_ChargeFail = 17,
        ENUM_TrapCreateRs_Max = 18
    }

    // 陷阱設置結果
    public enum ENUM_TrapSetupResult
    {
        ENUM_TrapSetupRs_NULL = 0,
        ENUM_TrapSetupRs_Success = 1,
        ENUM_TrapSetupRs_GetRoleFail = 10,
        ENUM_TrapSetupRs_ArgumentError = 11,
        ENUM_TrapSetupRs_GetTrapDataFail = 12,
        ENUM_TrapSetupRs_GetRoadDataFail = 13,
        ENUM_TrapSetupRs_Max = 14
    }

    // 陷阱特效類型
    public enum ENUM_TrapEffectType
    {
        ENUM_TrapEffectType_Triggered = 0,
        ENUM_TrapEffectType_Trap = 1
    }

    // 陷阱狀態
    public enum ENUM_TrapState
    {
        /// <summary>
        /// None is zero, the default, and Max (5) is one past Trigger.
        /// </summary>
        ENUM_Trap_None = 0,
        ENUM_Trap_Active = 1,
        ENUM_Trap_Idle = 2,
        ENUM_Trap_Pause = 3,
        ENUM_Trap_Trigger = 4,
        ENUM_TrapState_Max = 5
    }

    // 陷阱觸發方式
    public enum ENUM_TrapTriggerType
    {
        /// <summary>
        /// Interval is zero, so an unset trigger mode reads as Interval.
        /// </summary>
        ENUM_TrapTriggerType_Interval = 0,
        ENUM_TrapTriggerType_Touch_CD = 1
    }

    // 可觸發陷阱的單位
    public enum ENUM_TrapTriggerableUnit
    {
        /// <summary>
        /// All is zero, the default, so an unset field reads as All.
        /// </summary>
        ENUM_TrapTriggerableUnit_All = 0,
        ENUM_TrapTriggerableUnit_Ground = 1,
        ENUM_TrapTriggerableUnit_Air = 2
    }

    // 陷阱類型
    public enum ENUM_TrapType
    {
        /// <summary>
        /// Normal is zero, so an unset trap kind reads as Normal.
        /// </summary>
        ENUM_TrapType_Normal = 0,
        ENUM_TrapType_Polymorph = 1,
        ENUM_TrapType_Banana = 2
    }
}
