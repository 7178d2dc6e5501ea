/*
 * Reply with PKID 2105 carrying a result enum, then type, mode, last logout time, rival position,
 * role IDs, gold and SP, building HP total, check level and guild name and icons.
 */
using System;
using Robot;

/// <summary>
/// The attribute marks the class for serializers that honor Serializable.
/// </summary>
[Serializable]
public class JSONPG_StoC_PrepareCombatResult
{
    public int PKID = 2105;
    public ENUM_PrepareCombatResult emResult;

    public int iType;
    public uint uiLastLogoutTime;
    public string uiCombatDBID;
    public ENUM_PrepareCombatMode emMode;
    public int iRivalPos;
    public int iAtkRoleDBID;
    public int iResGold;
    public int iResSP;
    public string CreateTime;
    public int iTotalBuildingHP;
    public int iCheckLV;
    public int iDefRoleDBID;
    public string strDefGName;
    public int iDefGIcon1;
    public int iDefGIcon2;
    public int iDefGIcon3;
}
