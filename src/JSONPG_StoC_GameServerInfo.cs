/// <summary>
/// Server-info reply whose eight fields the handler passes unchanged to
/// LoginState.OnJson_CheckVersionAndLogin.
/// </summary>
public class JSONPG_StoC_GameServerInfo
{
    public int PKID = (int)PacketID.ENUM_JSONPG_StoC_GameServerInfo;
    public string Version_Android;
    public string Version_IOS;
    public string ServerName;
    public int WorldID;
    public string IP;
    public int Port;
    public string AccountID;
    public string SID;
}
