/// <summary>
/// Message with PKID 2050 carrying a building GUID, gold and SP amounts and an attack bonus.
/// </summary>
public class JSONPG_StoC_DefBuildingCombatData
{
    public int PKID = 2050;
    public int iBuildingGUID;
    public int iResGold;
    public int iResSP;
	public int iAtkBonus;
}
