/// <summary>
/// Game-server request asking to bind the given open ID.
/// </summary>
public class JSONPG_CtoS_BindOpenID
{
	public int	PKID = (int)PacketID.ENUM_JSONPG_CtoS_BindOpenID;
    public ENUM_OpenIDType emOpenIDType;
    public string strOpenID;
}
