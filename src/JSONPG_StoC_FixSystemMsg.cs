/// <summary>
/// 取得系統公告
/// </summary>
public class JSONPG_StoC_FixSystemMsg
{
    public int PKID = 25;    
    public ENUM_FixSystemMsgType emType;
    public string str1;
    public string str2;
    public string str3;
    /// <summary>
    /// Depending on emType this is a citizen template ID, a stage number, an event ID or a value
    /// shown in the shutdown notice.
    /// </summary>
    public int iArgu1;
    public int iArgu2;
    public int iArgu3;
}
