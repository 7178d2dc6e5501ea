/*
 * Defines the combat enums: role game states and the result of switching them, the attack and
 * defense sides, the modes and results of preparing a combat, the results of preparing an event
 * stage, starting a PVE stage, quitting combat, refreshing the PVP rival list and raising the
 * difficulty level, and the key types recorded in a combat replay. The result enums share one
 * layout: zero for none, one for success, request failures from ten, system shutdown and reset at
 * 100 and 101 where present, and a Max one past the highest code.
 */
using MsgPack;

namespace Robot
{
    // 調整角色切換遊戲狀態操作結果
    public enum ENUM_ChangeRoleGameStateResult
    {
        ENUM_ChangeRoleGameStateRs_NULL = 0,			// 無
        ENUM_ChangeRoleGameStateRs_Success = 1,			// 調整角色切換遊戲狀態操作成功
        ENUM_ChangeRoleGameStateRs_GetRoleFail = 10,    // 調整角色切換遊戲狀態操作-取得角色失敗
        ENUM_ChangeRoleGameStateRs_ArgumentError = 11,  // 調整角色切換遊戲狀態操作-參數錯誤
        /// <summary>
        /// GameStateInvalid at 20 is kept apart from the argument failures at 10 and 11, and
        /// SysShutdown at 100 sets Max to 101.
        /// </summary>
        ENUM_ChangeRoleGameStateRs_GameStateInvalid = 20,   // GameState為邏輯無效
        ENUM_ChangeRoleGameStateRs_SysShutdown = 100,       // 系統正在關閉
        ENUM_ChangeRoleGameStateRs_Max = 101          // 最多
    }

    // 角色遊戲狀態
    public enum ENUM_RoleGameState
    {
        /// <summary>
        /// Null is zero, the default, so a role whose state was never set reads as Null rather than
        /// Farm.
        /// </summary>
        ENUM_RoleGameState_Null = 0,
        ENUM_RoleGameState_Farm = 1,
        ENUM_RoleGameState_Attack = 2,
        ENUM_RoleGameState_Defense = 3
    }

    // 攻守方
    public enum ENUM_SIDE
    {
        ENUM_SIDE_OFFENSE = 0,
        ENUM_SIDE_DEFENSE = 1,
        /// <summary>
        /// ENUM_SIDE at two is one past DEFENSE and equals the number of sides.
        /// </summary>
        ENUM_SIDE = 2
    }

    // 準備戰鬥模式
    public enum ENUM_PrepareCombatMode
    {
        /// <summary>
        /// NULL at zero is the default mode; the real modes run from Normal (1) to GM (4).
        /// </summary>
        ENUM_PrepareCombatMode_NULL = 0,
        ENUM_PrepareCombatMode_Normal = 1,
        ENUM_PrepareCombatMode_Practice = 2,
        ENUM_PrepareCombatMode_Revenge = 3,
        ENUM_PrepareCombatMode_GM = 4
    }

    // 準備戰鬥結果
    public enum ENUM_PrepareCombatResult
    {
        ENUM_PrepareCombatRs_NULL = 0,
        ENUM_PrepareCombatRs_Success = 1,
        ENUM_PrepareCombatRs_GetRoleFail = 10,
        ENUM_PrepareCombatRs_ArgumentError = 11,
        ENUM_PrepareCombatRs_GameStateError = 12,
        ENUM_PrepareCombatRs_ChargeFail = 13,
        /// <summary>
        /// PracticeFail (15) is declared before NormalFail (14); values come from the numbers, not
        /// from declaration order, so Enum.GetValues lists NormalFail first.
        /// </summary>
        ENUM_PrepareCombatRs_PracticeFail = 15,
        ENUM_PrepareCombatRs_NormalFail = 14,
        ENUM_PrepareCombatRs_FindRivalFail = 16,
        ENUM_PrepareCombatRs_DuplicatePvp = 17,
        /// <summary>
        /// The Sec_ prefix covers codes 20 to 26 and again 120 to 122, so it does not mark a single
        /// numeric range.
        /// </summary>
        ENUM_PrepareCombatRs_Sec_GetSimpleDataFail = 20,
        ENUM_PrepareCombatRs_Sec_RivalDBIDError = 21,
        ENUM_PrepareCombatRs_Sec_BuildingDataError = 22,
        ENUM_PrepareCombatRs_Sec_GetPvpRivalDataFail = 23,
        ENUM_PrepareCombatRs_Sec_SetCombatDataFail = 24,
        ENUM_PrepareCombatRs_Sec_CombatDataExist = 25,
        ENUM_PrepareCombatRs_Sec_DefIsReadyLogout = 26,
        ENUM_PrepareCombatRs_SysShutdown = 100,
        ENUM_PrepareCombatRs_SysReset = 101,
        ENUM_PrepareCombatRs_RevengeFail = 110,
        ENUM_PrepareCombatRs_InvalidRival_Online = 111,
        ENUM_PrepareCombatRs_InvalidRival_BeAttack = 112,
        ENUM_PrepareCombatRs_InvalidRival_Protect = 113,
        ENUM_PrepareCombatRs_Sec_RivalMiss_Normal = 120,
        ENUM_PrepareCombatRs_Sec_RivalMiss_Revenge = 121,
        ENUM_PrepareCombatRs_Sec_LoadRivalRoleError = 122,
        ENUM_PrepareCombatRs_Rival_Online_ASK_Preview = 150,
        ENUM_PrepareCombatRs_Rival_Protect_ASK_Preview = 151,
        ENUM_PrepareCombatRs_KC_Def_WaitCombat = 152,
        ENUM_PrepareCombatRs_KC_Atk_Out_Of_Time = 153,
        /// <summary>
        /// Max (154) is one past the highest code, not the count of the 30 codes above it; an array
        /// indexed by code needs 154 slots.
        /// </summary>
        ENUM_PrepareCombatRs_Max = 154
    }

    // 準備活動關卡結果
    public enum ENUM_PrepareEventGameResult
    {
        ENUM_PrepareEventGameRs_NULL = 0,
        ENUM_PrepareEventGameRs_Success = 1,
        ENUM_PrepareEventGameRs_GetRoleFail = 10,
        ENUM_PrepareEventGameRs_ArgumentError = 11,
        ENUM_PrepareEventGameRs_GameStateError = 12,
        ENUM_PrepareEventGameRs_GetTmpFail = 13,
        ENUM_PrepareEventGameRs_CheckProgressFail = 14,
        ENUM_PrepareEventGameRs_GetEventRoleFail = 15,
        ENUM_PrepareEventGameRs_ChargeFail = 16,
        ENUM_PrepareEventGameRs_SetCombatDataFail = 17,
        ENUM_PrepareEventGameRs_CombatDataExist = 18,
        ENUM_PrepareEventGameRs_SysShutdown = 100,
        ENUM_PrepareEventGameRs_SysReset = 101,
        ENUM_PrepareEventGameRs_CheckTimeFail = 110,
        /// <summary>
        /// CheckStartCondFail stands alone at 200, so Max jumps to 201 though only 15 codes precede
        /// it.
        /// </summary>
        ENUM_PrepareEventGameRs_CheckStartCondFail = 200,
        ENUM_PrepareEventGameRs_Max = 201
    }

    // 開始 PVE 關卡結果
    public enum ENUM_StartPveGameResult
    {
        ENUM_StartPveGameRs_NULL = 0,
        ENUM_StartPveGameRs_Success = 1,
        ENUM_StartPveGameRs_GetRoleFail = 10,
        ENUM_StartPveGameRs_ArgumentError = 11,
        ENUM_StartPveGameRs_GameStateError = 12,
        ENUM_StartPveGameRs_GetTemplateFail = 13,
        ENUM_StartPveGameRs_GetPveLevelDataFail = 14,
        ENUM_StartPveGameRs_LoadPveRoleFail = 15,
        ENUM_StartPveGameRs_ConditionFail = 16,
        ENUM_StartPveGameRs_ChargeFail = 17,
        ENUM_StartPveGameRs_SysShutdown = 100,
        ENUM_StartPveGameRs_SysReset = 101,
        /// <summary>
        /// NotInOpenTime (110) follows the shutdown and reset codes, which sets Max at 111.
        /// </summary>
        ENUM_StartPveGameRs_NotInOpenTime = 110,
        ENUM_StartPveGameRs_Max = 111
    }

    // 離開戰鬥結果
    public enum ENUM_QuitCombatResult
    {
        ENUM_QuitCombatRs_NULL = 0,
        ENUM_QuitCombatRs_Success = 1,
        ENUM_QuitCombatRs_GetRoleFail = 10,
        ENUM_QuitCombatRs_Fail = 11,
        ENUM_QuitCombatRs_Max = 12
    }

    // 刷新 PVP 敵人清單結果
    public enum ENUM_RefreshPvpRivalListResult
    {
        ENUM_RefreshPvpRivalListRs_NULL = 0,
        ENUM_RefreshPvpRivalListRs_Success = 1,
        ENUM_RefreshPvpRivalListRs_GetRoleFail = 10,
        ENUM_RefreshPvpRivalListRs_ParamError = 11,
        ENUM_RefreshPvpRivalListRs_CheckCountFail = 12,
        ENUM_RefreshPvpRivalListRs_GetRivalFail = 13,
        /// <summary>
        /// SysShutdown and SysReset at 100 and 101 repeat the same pair used by the prepare and
        /// start results.
        /// </summary>
        ENUM_RefreshPvpRivalListRs_SysShutdown = 100,
        ENUM_RefreshPvpRivalListRs_SysReset = 101,
        ENUM_RefreshPvpRivalListRs_Max = 102
    }

    // 提升難度等級結果
    public enum ENUM_UpgradeHardLvResult
    {
        ENUM_UpgradeHardLvRs_NULL = 0,
        ENUM_UpgradeHardLvRs_Success = 1,
        ENUM_UpgradeHardLvRs_GetRoleFail = 10,
        ENUM_UpgradeHardLvRs_ArgumentError = 11,
        ENUM_UpgradeHardLvRs_GetTemplateFail = 12,
        ENUM_UpgradeHardLvRs_AlreadyMaxLevel = 13,
        ENUM_UpgradeHardLvRs_ConditionFail = 14,
        ENUM_UpgradeHardLvRs_UpgradeFail = 15,
        ENUM_UpgradeHardLvRs_Max = 16
    }

    // 戰鬥重播紀錄類型
    public enum ENUM_ReplayKeyType
    {
        /// <summary>
        /// BeginCombat (0) and EndCombat (11) are not the numeric ends: the chain-attack and
        /// targeting keys 12 to 18 come after EndCombat.
        /// </summary>
        ENUM_ReplayKeyType_BeginCombat = 0,
        ENUM_ReplayKeyType_SendTroops = 1,
        ENUM_ReplayKeyType_DoTacticalAdvance = 2,
        ENUM_ReplayKeyType_DoTacticalTargeting = 3,
        ENUM_ReplayKeyType_CastGodPower = 4,
        ENUM_ReplayKeyType_TowerRotate = 5,
        ENUM_ReplayKeyType_TowerAttack = 6,
        ENUM_ReplayKeyType_OffenseTroopDead = 7,
        ENUM_ReplayKeyType_DefenseTroopDead = 8,
        ENUM_ReplayKeyType_DefenseBuildingDestroyed = 9,
        ENUM_ReplayKeyType_TriggerTrap = 10,
        ENUM_ReplayKeyType_EndCombat = 11,
        ENUM_ReplayKeyType_OffenseChainAttack = 12,
        ENUM_ReplayKeyType_DefenseChainAttack = 13,
        ENUM_ReplayKeyType_OffenseTroopTargetBuilding = 14,
        ENUM_ReplayKeyType_OffenseTroopTargetEnemy = 15,
        ENUM_ReplayKeyType_OffenseTroopTargetPartner = 16,
        ENUM_ReplayKeyType_DefenseTroopTargetEnemy = 17,
        ENUM_ReplayKeyType_DefenseTroopTargetPartner = 18,
        /// <summary>
        /// The OB_ keys start at 100, leaving 19 to 99 unused; Max (107) is one past
        /// OB_ShowSkipButton, while only 26 keys precede it.
        /// </summary>
        ENUM_ReplayKeyType_OB_Pause = 100,
        ENUM_ReplayKeyType_OB_TimeScale = 101,
        ENUM_ReplayKeyType_OB_MoveCamera = 102,
        ENUM_ReplayKeyType_OB_Dialogue = 103,
        ENUM_ReplayKeyType_OB_FireStone = 104,
        ENUM_ReplayKeyType_OB_SendTroops = 105,
        ENUM_ReplayKeyType_OB_ShowSkipButton = 106,
        ENUM_ReplayKeyType_Max = 107
    }
}
