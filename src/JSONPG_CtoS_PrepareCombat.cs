/*
 * Message with PKID 2104 carrying a type, a mode, a position, a rival role, a combat ID, the last
 * logout time and iIsCoercivePreview.
 */
using Robot;

public class JSONPG_CtoS_PrepareCombat
{
    public int PKID = 2104;
    public int iType;
    public ENUM_PrepareCombatMode emMode;
    public int iPos;
    public int iRivalRoleDBID;
    public string uiCombatDBID;
    public uint uiLastLogoutTime;
    public int iIsCoercivePreview;
}
