/// <summary>
/// Reply with PKID 2103 carrying a result enum and a combat DB ID.
/// </summary>
public class JSONPG_StoC_GetCombatDefBonusResult
{
	public int PKID = 2103;
	public ENUM_GetCombatDefBonusResult emResult;
	public string uiCombatDBID;
}
