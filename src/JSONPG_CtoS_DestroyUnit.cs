/// <summary>
/// Message with PKID 2008 carrying an event template ID, a combat system type, a destroy type and a
/// GUID, plus arrays of GUIDs, total damages and attacker types.
/// </summary>
public class JSONPG_CtoS_DestroyUnit
{
    public int PKID = 2008;
    public int iEventTmpID;
    public ENUM_CombatSysType emCombatSysType;
    public ENUM_CombatDestroyUnitType emType;
    public int iGUID;
    public int[] GUIDs;
    public int[] TotalDmgs;
    public ENUM_AttackerType[] AttackTypes;
}
