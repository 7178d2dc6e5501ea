/// <summary>
/// Message with PKID 2022 reporting a citizen's stats under iType, iGUID and iRndCheckID. Unlike
/// the building message, it holds speeds, sight and a single attack range as doubles. Gold and SP
/// follow the stats.
/// </summary>
public class JSONPG_CtoS_VerifyData_Citizen
{
    public int PKID = 2022;
    public ENUM_CombatSysType emCombatSysType;
    public int iType;
    public int iGUID;
    public int iRndCheckID;
    public int MaxHP;
    public int Attack;
    public int Defense;
    public int PhysicalAtk_Per;
    public int MagicAtk_Per;
    public int AirAtk_Per;
    public int GroundAtk_Per;
    public int PhysicalDef_Per;
    public int MagicDef_Per;
    public int AirDef_Per;
    public int GroundDef_Per;
    public double AttackSpeed;
    public double MoveSpeed;
    public double SightRange;
    public double AttackRange;
    public int Gold;
    public int SP;
}
