/// <summary>
/// Message with PKID 2051 whose only other field is a role DB ID.
/// </summary>
public class JSONPG_StoC_SendCombatDataDone
{
    public int PKID = 2051;
    public int iDefRoleDBID;
}
