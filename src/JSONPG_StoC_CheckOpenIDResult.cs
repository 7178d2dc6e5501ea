/// <summary>
/// Reply with PKID 8 holding an enum result, an int result and an OpenID with its type, though its
/// handler reads none of them.
/// </summary>
public class JSONPG_StoC_CheckOpenIDResult
{
	public int PKID = 8;
	public ENUM_CheckOpenID_Result emResult;
	public int iResult;
	public ENUM_OpenIDType emOpenIDType;
	public string strOpenID;
}
