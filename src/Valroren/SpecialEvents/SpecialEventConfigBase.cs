using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Valroren.SpecialEvents
{
    /// <summary>
    /// An event's definition: its id, its time window and the rewards of winning it. The window is
    /// two UTC date-times written as text (ISO 8601, e.g. "2024-05-01T10:00:00Z"); an empty or
    /// unreadable start means "always started", an empty or unreadable end "never over".
    /// </summary>
    public abstract class SpecialEventConfigBase : ScriptableObject
    {
        public string id;
        public string startTime;
        public string endTime;
        public List<SpecialEventReward> rewards = new List<SpecialEventReward>();

        public DateTime GetStartTime()
        {
            return ParseTime(startTime, DateTime.MinValue);
        }

        public DateTime GetEndTime()
        {
            return ParseTime(endTime, DateTime.MaxValue);
        }

        /// <summary>
        /// Sets the window (UTC), e.g. to reschedule the event.
        /// </summary>
        public void SetTimeWindow(DateTime startUtc, DateTime endUtc)
        {
            startTime = startUtc.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture);
            endTime = endUtc.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Time left until the end: zero or negative once the event is over.
        /// </summary>
        public TimeSpan GetRemainingTime()
        {
            DateTime end = GetEndTime();
            return end == DateTime.MaxValue ? TimeSpan.MaxValue : end - DateTime.UtcNow;
        }

        /// <summary>
        /// Inside its window now.
        /// </summary>
        public bool IsActive()
        {
            DateTime now = DateTime.UtcNow;
            return now >= GetStartTime() && now < GetEndTime();
        }

        private static DateTime ParseTime(string text, DateTime fallback)
        {
            DateTime result;
            if (string.IsNullOrEmpty(text) ||
                !DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out result))
            {
                return fallback;
            }
            return result;
        }
    }
}
