/// <summary>
/// Message with PKID 2010 whose only other field is the combat system type.
/// </summary>
public class JSONPG_CtoS_QuitCombat
{
    public int PKID = 2010;
    public ENUM_CombatSysType emCombatSysType;
}
