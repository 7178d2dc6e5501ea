/// <summary>
/// Reply with PKID 6, and the login handler casts LoginResult to ENUM_PlayerLogin_Result and
/// branches on success.
/// </summary>
public class JSONPG_StoC_LoginResult
{
    public int PKID = 6;
    public int LoginResult;
}
