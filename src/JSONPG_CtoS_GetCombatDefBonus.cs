/// <summary>
/// Message with PKID 2102 whose only other field is the combat DB ID as a string.
/// </summary>
public class JSONPG_CtoS_GetCombatDefBonus
{
    public int PKID = 2102;
    public string uiCombatDBID;
}
