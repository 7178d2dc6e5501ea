/// <summary>
/// Message with PKID 2000 whose only other field is the combat system type.
/// </summary>
public class JSONPG_CtoS_StartCombat
{
    public int PKID = 2000;
    public ENUM_CombatSysType emCombatSysType;
}
