/*
 * Holds a global gesture delegate that can be read or replaced.
 */
namespace TouchScript
{
    public interface IGestureManager
    {
        IGestureDelegate GlobalGestureDelegate { get; set; }
    }
}
