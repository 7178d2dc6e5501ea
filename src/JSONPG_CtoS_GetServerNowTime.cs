/// <summary>
/// Client request for the server time, identified by packet ID 22.
/// </summary>
public class JSONPG_CtoS_GetServerNowTime
{
    public int PKID = 22;
    
}
