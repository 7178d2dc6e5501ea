/// <summary>
/// Building attributes as read from a table: ints for stats and percentages, floats for speeds,
/// sight and a minimum and maximum attack range.
/// </summary>
public class S_BuildAttr_Table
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
    public float AttackRangeMax;
    public float AttackRangeMin;
    public void Calculate()
    {
    }
}
/// <summary>
/// The same attributes widened to double, so calculated values can hold fractions.
/// </summary>
public class S_BuildAttr_Final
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
    public double attackRangeMax;
    public double attackRangeMin;
}
/// <summary>
/// Pairs the table values with the final values; neither reference is created here, so both stay
/// null until assigned.
/// </summary>
public class S_BuildAttr
{
    public S_BuildAttr_Table table;
    public S_BuildAttr_Final final;
}
