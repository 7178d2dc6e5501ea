/// <summary>
/// Uses PKID 2030, the same value as the client-to-server replay chunk.
/// </summary>
public class JSONPG_StoC_ReplayKeyData
{
    public int PKID = 2030;
    public int iPos;
    public string dataStr;
}
