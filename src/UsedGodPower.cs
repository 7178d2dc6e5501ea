/// <summary>
/// A god power used in a fight: its GUID ((id + 1) * 10 + level) and how many times it was cast.
/// </summary>
public class UsedGodPower
{
    public int guid;
    public int count;
}
