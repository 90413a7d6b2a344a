using FendaDex.GarroNor.Time;

namespace FendaDex.Session
{
    internal static class TPSessionFactory
    {
        public static TPSession Create(int inactiveIntervalSession, ITimeService timeService = null)
        {
            // Falls back to the device clock when no time service is given.
            ITimeService time = timeService ?? NativeTimeService.Instance;
            // The analytics instance also serves as the user property manager for the cumulative
            // session count.
            return new TPSession(inactiveIntervalSession, time, SyriVik.Instance);
        }
    }
}
