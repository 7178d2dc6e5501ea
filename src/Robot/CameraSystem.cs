namespace Robot
{
    /// <summary>
    /// The camera system that GameModule holds for the Robot code. No code of this module calls
    /// into it yet; the 2D layer's cameras are Mit2DSystem's.
    /// </summary>
    public class CameraSystem
    {
    }
}
