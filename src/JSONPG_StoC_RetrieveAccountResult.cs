/*
 * Reply with PKID 4, and on success the handler stores strAccountName while strOpenID_FB,
 * strRoleName and iCastleLv shape what follows.
 */
using Robot;

public class JSONPG_StoC_RetrieveAccountResult
{
	public int PKID = 4;
	public ENUM_RetrieveAccount_Result emResult;
	public ENUM_OpenIDType emOpenIDType;
	public string strOpenID;
	public string strAccountName;
	public string strOpenID_FB;
	public string strRoleName;
	public int iCastleLv;
}
