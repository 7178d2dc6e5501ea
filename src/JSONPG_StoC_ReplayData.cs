/// <summary>
/// Message with PKID 2042 describing a stored combat: its ID and creation time, gold and SP amounts
/// and gains, score and damage percent, then fields suffixed _Atk and _Def. Only the _Atk side has
/// an initial energy. Only the _Def side has a map expand level, OpenID, guild name and three guild
/// icons.
/// </summary>
public class JSONPG_StoC_ReplayData
{
    public int PKID = 2042;
    public string uiCombatDBID;
    public string CreateTime;
    public int iResGold;
    public int iResSP;
    public int iGotGold;
    public int iGotSP;
    public int iScore;
    public int iDamagePercent;
    public int iRoleDBID_Atk;
    public string strRoleName_Atk;
    public int iInitEnergy_Atk;
    public int iGameLv_Atk;
    public int iGameExp_Atk;
    public int iPvpLv_Atk;
    public int iPvpExp_Atk;
    public int iRoleDBID_Def;
    public string strRoleName_Def;
    public int iMapExpandLv_Def;
    public int iGameLv_Def;
    public int iGameExp_Def;
    public int iPvpLv_Def;
    public int iPvpExp_Def;
    public string strOpenID_Def;
    public string strGuildName_Def;
    public int iGuildIcon1_Def;
    public int iGuildIcon2_Def;
    public int iGuildIcon3_Def;
}
