/*
 * Single-parameter event reporting a local-notification change under the key tlocal_notification.
 */
namespace FendaDex
{
    public class TPChangeLocalNotificationAnalytics : SyriVikEvent
    {
        protected override string EventName => "tp_change_local_notification";

        public TPChangeLocalNotificationAnalytics(string tLocalNotification) : base(1)
        {
            AddParameter("tlocal_notification", tLocalNotification);
        }
    }
}
