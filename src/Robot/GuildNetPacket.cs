/*
 * Defines the result codes of three guild requests: posting a guild message, setting a member's
 * title and sending a mercenary out. Each enum keeps zero for no result, one for success, failure
 * codes from ten and a Max one past its highest failure code.
 */
using MsgPack;

namespace Robot
{
    // 公會留言結果
    public enum ENUM_SendGuildMsgResult
    {
        ENUM_SendGuildMsgRs_Null = 0,
        ENUM_SendGuildMsgRs_Success = 1,
        /// <summary>
        /// Failures start at ten, so codes two to nine stay unused in all three enums.
        /// </summary>
        ENUM_SendGuildMsgRs_GetRoleFail = 10,
        ENUM_SendGuildMsgRs_GetGuildFail = 11,
        ENUM_SendGuildMsgRs_AddMessageFail = 12,
        ENUM_SendGuildMsgRs_Max = 13
    }

    // 設定成員職稱結果
    public enum ENUM_SetMemberTitleResult
    {
        ENUM_SetMemberTitleRs_Null = 0,
        ENUM_SetMemberTitleRs_Success = 1,
        ENUM_SetMemberTitleRs_GetRoleFail = 10,
        ENUM_SetMemberTitleRs_GetGuildFail = 11,
        ENUM_SetMemberTitleRs_GetMemberFail = 12,
        ENUM_SetMemberTitleRs_ArgumentError = 13,
        ENUM_SetMemberTitleRs_FromLvError = 14,
        ENUM_SetMemberTitleRs_TargetLvError = 15,
        ENUM_SetMemberTitleRs_ElderFull = 16,
        ENUM_SetMemberTitleRs_Max = 17
    }

    // 設定傭兵外派結果
    public enum ENUM_SetupMercenaryOutResult
    {
        ENUM_SetupMCOutRs_Null = 0,
        ENUM_SetupMCOutRs_Success = 1,
        ENUM_SetupMCOutRs_GetRoleFail = 10,
        ENUM_SetupMCOutRs_GetGuildFail = 11,
        ENUM_SetupMCOutRs_GetMemberFail = 12,
        ENUM_SetupMCOutRs_GetCitizenFail = 13,
        ENUM_SetupMCOutRs_Max = 14
    }
}
