/// <summary>
/// Message with PKID 2030 carrying one replay data string with its position, the combat ID and the
/// challenge fields.
/// </summary>
public class JSONPG_CtoS_ReplayKeyData
{
    public int PKID = 2030;
    public string uiCombatDBID;
    public int iIsChallenge;
    public int iEventTmpGUID;
    public int iPos;
    public string dataStr;
}
