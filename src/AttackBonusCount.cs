/// <summary>
/// Counts of the three kinds of attack bonus in a fight.
/// </summary>
public class AttackBonusCount
{
    public int type1;
    public int type2;
    public int type3;
}
