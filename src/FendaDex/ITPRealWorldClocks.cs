using System;

namespace FendaDex
{
    /// <summary>
    /// Keeps named clocks, set either from a start and end time or from an offset in seconds, and
    /// read or removed by id.
    /// </summary>
    public interface ITPRealWorldClocks
    {
        TPClockInfo SetClock(string id, DateTime startTime, DateTime endTime);
        TPClockInfo SetClock(string id, double offsetInSeconds);

        TPClockInfo GetClock(string id);
        void RemoveClock(string id);
    }
}
