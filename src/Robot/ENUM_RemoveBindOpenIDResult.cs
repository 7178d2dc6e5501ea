/*
 * Lists the result codes for removing an OpenID binding: zero for no result, one for success,
 * failure codes from ten, and a Max one past the highest code.
 */
using MsgPack;

namespace Robot
{
    /// <summary>
    /// 刪除綁定OpenID結果
    /// </summary>
    public enum ENUM_RemoveBindOpenIDResult
    {
        ENUM_RemoveBindOpenIDRs_Null = 0,			// 無結果
        ENUM_RemoveBindOpenIDRs_Success = 1,		// 刪除綁定OpenID結果-刪除成功
        ENUM_RemoveBindOpenIDRs_AccountNotBinded = 10,		// 刪除綁定OpenID結果-帳號從未綁定過
        ENUM_RemoveBindOpenIDRs_BindedError = 11,			// 刪除綁定OpenID結果-與指定不同
        ENUM_RemoveBindOpenIDRs_Max = 12					// 最多
    }
}
