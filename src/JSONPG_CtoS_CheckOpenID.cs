/// <summary>
/// Request with PKID 7 that CheckOpenID_FromPolicyServer fills with an OpenID and its type.
/// </summary>
public class JSONPG_CtoS_CheckOpenID
{
	public int PKID = 7;
	public ENUM_OpenIDType emOpenIDType;
	public string strOpenID;
}
