/// <summary>
/// Reply with PKID 12 whose LoginResult is carried as a plain int rather than an enum field.
/// </summary>
public class JSONPG_StoC_ChangeServerLoginResult
{
    public int PKID = 12;
    public int LoginResult; // ENUM_PlayerLogin_Result
}
