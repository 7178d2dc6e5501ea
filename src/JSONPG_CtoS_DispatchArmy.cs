/// <summary>
/// Message with PKID 2002 carrying a combat system type, citizen GUIDs and an event template ID.
/// </summary>
public class JSONPG_CtoS_DispatchArmy
{
    public int PKID = 2002;
    public ENUM_CombatSysType emCombatSysType;
    public int[] CitizenGUIDs;
    public int iEventTmpID;
}
