/*
 * Install event with the same three parameters and keys as TPSessionStartAnalytics, differing only
 * in the event name tp_install.
 */
namespace FendaDex.Install
{
    public class TPInstallAnalytics : SyriVikEvent
    {
        protected override string EventName => "tp_install";

        public TPInstallAnalytics(string deviceStatus, bool resumedApp, int loadingTimeInMiliseconds) : base(3)
        {
            AddParameter("device_status", deviceStatus);
            AddParameter("resumed_app", resumedApp);
            AddParameter("load_duration_mili", loadingTimeInMiliseconds);
        }
    }
}
