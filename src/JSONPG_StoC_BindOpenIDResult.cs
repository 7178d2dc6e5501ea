/// <summary>
/// Bind reply; only Facebook results produce dialogs, other types are logged.
/// </summary>
public class JSONPG_StoC_BindOpenIDResult
{
    public int PKID = (int)PacketID.ENUM_JSONPG_StoC_BindOpenIDResult;
    public ENUM_BindOpenIDResult emResult;
    public ENUM_OpenIDType emOpenIDType;
}
