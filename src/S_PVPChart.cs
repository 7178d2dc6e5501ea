/// <summary>
/// One row of the PVP ranking: rank, pvpExp, identity, guild icons, level and country.
/// </summary>
public class S_PVPChart
{
    public int rank;
    public int pvpExp;
    public int roleDBID;
    public string roleName;
    public string openID;
    public string guildName;
    public int icon1;
    public int icon2;
    public int icon3;
    public int gameLv;
    public string country;
}
