/// <summary>
/// Request with PKID 1 that CreateAccount fills with an account name and a password.
/// </summary>
public class JSONPG_CtoS_CreateAccount
{
	public int PKID = 1;
	public string AccontName;
	public string Password;
}
