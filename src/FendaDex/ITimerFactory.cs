using System;

namespace FendaDex
{
    /// <summary>
    /// Creates a timer for a duration in seconds that holds a callback.
    /// </summary>
    public interface ITimerFactory
    {
        ITimer CreateTimer(float timeInSeconds, Action callback);
    }
}
