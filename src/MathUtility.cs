/// <summary>
/// Bit helpers for the map's power-of-two sizes.
/// </summary>
public static class MathUtility
{
    /// <summary>
    /// The position of the lowest set bit (64 gives 6); 0 for a value of 0.
    /// </summary>
    public static uint FindFirstBit(uint value)
    {
        if (value == 0)
            return 0;
        uint bit = 0;
        while ((value & 1U) == 0)
        {
            value >>= 1;
            bit++;
        }
        return bit;
    }
}
