/// <summary>
/// Message with PKID 2023 reporting a building's stats under iGUID and iRndCheckID. HP, attack,
/// defense and the eight percentage modifiers are ints. Speeds, sight and attack ranges are floats,
/// and the attack range is given as both a minimum and a maximum.
/// </summary>
public class JSONPG_CtoS_VerifyData_Building
{
    public int PKID = 2023;
    public ENUM_CombatSysType emCombatSysType;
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
    public float AttackSpeed;
    public float MoveSpeed;
    public float SightRange;
    public float AttackRangeMax;
    public float AttackRangeMin;
}
