/// <summary>
/// Message with PKID 2040 carrying a combat DB ID, a challenge flag and a challenge GUID.
/// </summary>
public class JSONPG_CtoS_GetReplay
{
    public int PKID = 2040;
    public string uiCombatDBID;
    public int iIsChallenge;
    public int iChallengeGUID;
}
