/*
 * Reports the current UTC time through ITimeService, offering a shared static Instance as well as
 * a public constructor for separate instances.
 */
using System;

namespace FendaDex.GarroNor.Time
{
    public class NativeTimeService : ITimeService
    {

        private static readonly ITimeService INSTANCE = new NativeTimeService();

        public static ITimeService Instance
        {
            get { return INSTANCE; }
        }

        public NativeTimeService()
        {
        }

        public DateTime UtcNow()
        {
            return DateTime.UtcNow;
        }
    }
}
