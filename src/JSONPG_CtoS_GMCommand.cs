/// <summary>
/// Client request carrying a GM command text, sent under packet ID 20.
/// </summary>
public class JSONPG_CtoS_GMCommand
{
    public int PKID = 20;
    public string CMCommand;


}
