/// <summary>
/// Message with PKID 2052 carrying a combat DB ID, idefRoleDBID and a mood ID.
/// </summary>
public class JSONPG_CtoS_SendMood
{
    public int PKID = 2052;
    public string uiCombatDBID;
    public int idefRoleDBID;
    public int iMoodID;
}
