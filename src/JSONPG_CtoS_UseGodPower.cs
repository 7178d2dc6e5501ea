/// <summary>
/// Message with PKID 2006 carrying a combat system type, a position and an event template ID.
/// </summary>
public class JSONPG_CtoS_UseGodPower
{
    public int PKID = 2006;
    public ENUM_CombatSysType emCombatSysType;
    public int iPos;
    public int iEventTmpID;
}
