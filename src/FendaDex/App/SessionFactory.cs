/*
 * Builds a Session, using NativeTimeService.Instance when no time service is given and passing
 * SyriVik.Instance as the user property manager.
 */
using FendaDex.GarroNor.Time;

namespace FendaDex.App
{
    internal static class SessionFactory
    {
        public static Session Create(int inactiveIntervalSession, IAppAnalytics appAnalytics, ITimeService timeService = null)
        {
            ITimeService time = timeService ?? NativeTimeService.Instance;
            return new Session(inactiveIntervalSession, time, SyriVik.Instance, appAnalytics);
        }
    }
}
