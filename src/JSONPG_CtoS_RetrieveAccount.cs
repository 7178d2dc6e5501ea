/// <summary>
/// Request with PKID 3, and both RetrieveAccount senders fill only the OpenID and its type.
/// </summary>
public class JSONPG_CtoS_RetrieveAccount
{
	public int PKID = 3;
	public ENUM_OpenIDType emOpenIDType;
	public string strOpenID;
}
