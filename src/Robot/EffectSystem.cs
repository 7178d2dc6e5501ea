namespace Robot
{
    /// <summary>
    /// The effect system that GameModule holds for the Robot code. No code of this module calls
    /// into it yet; the effects (ArrowEffect, SlotEffect, ...) are components of their own.
    /// </summary>
    public class EffectSystem
    {
    }
}
