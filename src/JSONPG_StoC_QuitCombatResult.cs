/*
 * Reply with PKID 2011 pairing a quit result with the combat system type.
 */
using Robot;

public class JSONPG_StoC_QuitCombatResult
{
    public int PKID = 2011;
    public ENUM_QuitCombatResult emResult;
    public ENUM_CombatSysType emCombatSysType;
}
