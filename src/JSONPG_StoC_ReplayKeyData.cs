/// <summary>
/// One chunk of a replay's key data from the server; iPos orders the chunks.
/// </summary>
public class JSONPG_StoC_ReplayKeyData
{
    public int PKID = 2043;
    public int iPos;
    public string dataStr;
}
