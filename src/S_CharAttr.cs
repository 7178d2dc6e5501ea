/*
 * Character attribute holders: table values, final calculated values, and a wrapper that pairs the
 * two references.
 */
using UnityEngine;

/// <summary>
/// Table form: integer stats and percentages, float speed, sight and a single attack range, plus
/// gold and SP amounts.
/// </summary>
public class S_CharAttr_Table
{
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
    public float AttackRange;
    public int Gold;
    public int SP;
}
/// <summary>
/// Final form widens every stat to double but keeps gold and sp as int.
/// </summary>
public class S_CharAttr_Final
{
    public double maxHP;
    public double attack;
    public double defense;
    public double physicalAtk_Per;
    public double magicAtk_Per;
    public double airAtk_Per;
    public double groundAtk_Per;
    public double physicalDef_Per;
    public double magicDef_Per;
    public double airDef_Per;
    public double groundDef_Per;
    public double attackSpeed;
    public double moveSpeed;
    public double sightRange;
    public double attackRange;
    public int gold;
    public int sp;
}
/// <summary>
/// Neither reference is created here; both are null until assigned.
/// </summary>
public class S_CharAttr
{
    public S_CharAttr_Table table;
    public S_CharAttr_Final final;
}
