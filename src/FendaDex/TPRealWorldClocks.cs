using System;
using System.Collections.Generic;
using FendaDex.Persistence;

namespace FendaDex
{
    /// <summary>
    /// Named wall-clock countdowns that survive app restarts (lives refill, ad cool-downs). Each
    /// change is saved at once: start and end go, as UTC seconds since 1970, into two
    /// dictionaries kept by the object serializer.
    /// </summary>
    public class TPRealWorldClocks : ITPRealWorldClocks, ITPAppComponent
    {
        private const string START_TIMES_KEY = "_TPRealWorldClocksStart";
        private const string END_TIMES_KEY = "_TPRealWorldClocksEnd";

        private readonly ITPObjectSerializer serializer = TPObjectSerializer.Instance;
        private Dictionary<string, double> startTimes;
        private Dictionary<string, double> endTimes;

        public static TPRealWorldClocks Create()
        {
            return new TPRealWorldClocks();
        }

        /// <summary>
        /// Replaces a clock with the same id. Local times are turned into UTC.
        /// </summary>
        public TPClockInfo SetClock(string id, DateTime startTime, DateTime endTime)
        {
            Load();
            startTimes[id] = ToSeconds(startTime);
            endTimes[id] = ToSeconds(endTime);
            Save();
            return GetClock(id);
        }

        /// <summary>
        /// Starts now and ends offsetInSeconds later.
        /// </summary>
        public TPClockInfo SetClock(string id, double offsetInSeconds)
        {
            DateTime now = DateTime.UtcNow;
            return SetClock(id, now, now.AddSeconds(offsetInSeconds));
        }

        /// <summary>
        /// Null when there is no clock with this id.
        /// </summary>
        public TPClockInfo GetClock(string id)
        {
            Load();
            double start;
            double end;
            if (!startTimes.TryGetValue(id, out start) || !endTimes.TryGetValue(id, out end))
            {
                return null;
            }

            return new TPClockInfo(FromSeconds(start), FromSeconds(end));
        }

        public void RemoveClock(string id)
        {
            Load();
            bool removed = startTimes.Remove(id);
            removed |= endTimes.Remove(id);
            if (removed)
            {
                Save();
            }
        }

        #region ITPAppComponent

        void ITPAppComponent.Initialize()
        {
            Load();
        }

        void ITPAppComponent.Shutdown()
        {
            // Forgets what was read, so a relaunch after a save restore reads the restored clocks.
            startTimes = null;
            endTimes = null;
        }

        void ITPAppComponent.NotifyAppPause()
        {
        }

        void ITPAppComponent.NotifyAppResume()
        {
        }

        void ITPAppComponent.NotifyGotFocus()
        {
        }

        void ITPAppComponent.NotifyLostFocus()
        {
        }

        void ITPAppComponent.ForcePersist()
        {
            if (startTimes != null)
            {
                Save();
            }
        }

        bool ITPAppComponent.Initialized()
        {
            return true;
        }

        #endregion

        private void Load()
        {
            if (startTimes != null)
            {
                return;
            }

            startTimes = serializer.LoadAndDeserialize<Dictionary<string, double>>(START_TIMES_KEY) ?? new Dictionary<string, double>();
            endTimes = serializer.LoadAndDeserialize<Dictionary<string, double>>(END_TIMES_KEY) ?? new Dictionary<string, double>();
        }

        private void Save()
        {
            serializer.SerializeAndSave(START_TIMES_KEY, startTimes);
            serializer.SerializeAndSave(END_TIMES_KEY, endTimes);
        }

        private static double ToSeconds(DateTime time)
        {
            DateTime utc = time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time;
            return (utc - DateTime.UnixEpoch).TotalSeconds;
        }

        private static DateTime FromSeconds(double seconds)
        {
            return DateTime.UnixEpoch.AddSeconds(seconds);
        }
    }
}
