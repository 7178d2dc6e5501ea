/// <summary>
/// Damage taken, with an attacker type, a guid and total damage.
/// </summary>
public class S_UnderAttackData
{
    public ENUM_AttackerType attackType;
    public int guid;
    public int totalDmg;
}
