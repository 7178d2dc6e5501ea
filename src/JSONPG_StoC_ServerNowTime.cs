/// <summary>
/// 取得伺服器目前時間
/// </summary>
public class JSONPG_StoC_ServerNowTime
{
    public int PKID = 23;
    /// <summary>
    /// Server time in whole seconds since 1970-01-01, read as UTC by the handler.
    /// </summary>
    public int iNowTime;
}
