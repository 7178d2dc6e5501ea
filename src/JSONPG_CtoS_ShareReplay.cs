/// <summary>
/// Message with PKID 2700 that spreads a replay summary over flat scalar fields. The attacking
/// side's troops fill ten separate template ID fields, numbered 0 to 9, instead of an array. They
/// sit beside the score, damage percent, gold, SP and experience values. The rival side has its own
/// role ID, name, OpenID, guild name, three guild icon IDs, level, PVP experience, country and
/// mood.
/// </summary>
public class JSONPG_CtoS_ShareReplay
{
    public int PKID = 2700;
    public int iType;
    public string uiCombatDBID;
    public string CreateTime;
    public int iScore;
    public int iDamagePercent;
    public int iGotGold;
    public int iGotSP;
    public int iGotPvpExp;
    public int iBonusTmpID;
    public int iGameLv;
    public int iPvpExp;
    public string strCountry;
    public int iAtkTroopTmpID0;
    public int iAtkTroopTmpID1;
    public int iAtkTroopTmpID2;
    public int iAtkTroopTmpID3;
    public int iAtkTroopTmpID4;
    public int iAtkTroopTmpID5;
    public int iAtkTroopTmpID6;
    public int iAtkTroopTmpID7;
    public int iAtkTroopTmpID8;
    public int iAtkTroopTmpID9;
    public int iValue;
    public int iRivalRoleDBID;
    public string strRivalRoleName;    
    public string strRivalOpenID;
    public string strRivalGuildName;
    public int iRivalGuildIcon1;
    public int iRivalGuildIcon2;
    public int iRivalGuildIcon3;
    public int iRivalGameLv;
    public int iRivalPvpExp;
    public string strRivalCountry;
    public int iRivalMood;
}
