/// <summary>
/// Message data with PKID 2004 carrying a combat system type, a skill template ID, a caster GUID
/// and an array of target GUIDs.
/// </summary>
public class JSONPG_CtoS_CastSkill
{
    public int PKID = 2004;
    public ENUM_CombatSysType emCombatSysType;
    public int iSkillTmpID;
    public int iCasterGUID;
    public int[] TargetGUIDs;
}
