using Robot;

/// <summary>
/// 取得系統公告
/// </summary>
public class JSONPG_StoC_SystemMsg
{
    /// <summary>
    /// SystemMsg is raw text; only the bulletin type is handled by the client.
    /// </summary>
    public int PKID = 24;
    public string SystemMsg;
    //SystemMsgType
    public ENUM_SystemMsgType emType;
}
