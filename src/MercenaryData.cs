/// <summary>
/// Plain record of a hired unit: role name and ID, citizen, template, level, three combat stats
/// with their quality values, and cost.
/// </summary>
public class MercenaryData
{
    public string roleName;
    public int roleDBID;
    public int citizenGUID;
    public int tmpID;
    public int normalLV;
    public int maxHP;
    public int attack;
    public int defense;
    public int quility_MaxHP;
    public int quility_Attack;
    public int quility_Defense;
    public int cost;
}
