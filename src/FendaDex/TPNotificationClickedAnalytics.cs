/*
 * Notification-click event recording whether the notification was local, plus its id and type.
 */
namespace FendaDex
{
	public class TPNotificationClickedAnalytics : SyriVikEvent
	{
	    protected override string EventName => "tp_notifications_clicked";

	    public TPNotificationClickedAnalytics(bool isLocal, string notificationId, string notificationType) : base(3)
	    {
	        AddParameter("is_local", isLocal);
	        AddParameter("notification_id", notificationId);
	        AddParameter("notification_type", notificationType);
	    }
	}
}
