using System;

namespace FendaDex
{
    /// <summary>
    /// A wall-clock countdown between two UTC instants. Both spans are computed from the current
    /// time on every read: ElapsedTime keeps growing after the end, and RemainingTime goes
    /// negative then.
    /// </summary>
    public class TPClockInfo
    {
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }

        public TPClockInfo(DateTime startTimeUtc, DateTime endTimeUtc)
        {
            StartTime = startTimeUtc;
            EndTime = endTimeUtc;
        }

        public TimeSpan ElapsedTime
        {
            get { return DateTime.UtcNow - StartTime; }
        }

        public TimeSpan RemainingTime
        {
            get { return EndTime - DateTime.UtcNow; }
        }
    }
}
