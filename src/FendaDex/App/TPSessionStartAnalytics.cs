/*
 * Session-start event carrying device status, whether the app was resumed, and loading time in
 * milliseconds; its keys match TPInstallAnalytics.
 */
namespace FendaDex.App
{
    public class TPSessionStartAnalytics : SyriVikEvent
    {
        protected override string EventName => "tp_session_start";

        public TPSessionStartAnalytics(string deviceStatus, bool resumedApp, int loadingTimeInMiliseconds) : base(3)
        {
            AddParameter("device_status", deviceStatus);
            AddParameter("resumed_app", resumedApp);
            AddParameter("load_duration_mili", loadingTimeInMiliseconds);
        }
    }
}
