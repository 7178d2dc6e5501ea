/// <summary>
/// Reply with PKID 2041 carrying a result enum and a combat DB ID.
/// </summary>
public class JSONPG_StoC_GetReplayResult
{
    public int PKID = 2041;
	public ENUM_GetReplayResult emResult;
    public string uiCombatDBID;
}
