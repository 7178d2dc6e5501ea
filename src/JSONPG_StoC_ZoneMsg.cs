/// <summary>
/// 領主散播訊息
/// </summary>
public class JSONPG_StoC_ZoneMsg
{
	public int PKID = 26;
    
	public int iRoleDBID;
	public string strRoleName;
	/// <summary>
	/// Parsed with DateTime.Parse by the handler; an empty value becomes 1900/01/01.
	/// </summary>
	public string SendTime;
	public string strContent;

}
