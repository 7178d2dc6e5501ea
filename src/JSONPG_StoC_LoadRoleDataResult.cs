/// <summary>
/// Role-load reply; its time zone sets the daily reset hour whatever the result.
/// </summary>
public class JSONPG_StoC_LoadRoleDataResult
{
    public int PKID = (int)PacketID.ENUM_JSONPG_StoC_LoadRoleDataResult;
    public ENUM_LoadRoleDataResult emResult;
    public int iTimeZone;   //玩家時區小時
}
