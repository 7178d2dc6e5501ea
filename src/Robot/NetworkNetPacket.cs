using MsgPack;

namespace Robot
{
    /// <summary>
    /// Log 封包
    /// </summary>
    public enum ENUM_LogReport_Result
    {
        /// <summary>
        /// Zero means no result; 1 and 2 are success and failure.
        /// </summary>
        ENUM_LogReport_Null = 0,			// 無
        ENUM_LogReport_Success = 1,			// 送出成功
        ENUM_LogReport_Failed = 2,		    // 送出失敗
        ENUM_LogReport_Max = 3					// 最多
    }

    /// <summary>
    /// 系統訊息類型
    /// </summary>
    public enum ENUM_SystemMsgType
    {
        /// <summary>
        /// The debug types are 0 and 1; the bulletin is set apart at 10.
        /// </summary>
        ENUM_SystemMsg_Debug_Log = 0,
        ENUM_SystemMsg_Debug_MessageBox = 1,
        ENUM_SystemMsg_Bulletin = 10
    }
}
