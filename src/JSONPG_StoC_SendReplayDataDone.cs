/// <summary>
/// Message with PKID 2049 carrying a combat ID, a flag and an event-challenge flag.
/// </summary>
public class JSONPG_StoC_SendReplayDataDone
{
    public int PKID = 2049;
    public string uiCombatDBID;
    public int iFlag;
    public int iIsEventChallenge;
}
