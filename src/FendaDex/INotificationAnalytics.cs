/*
 * Logs when local notifications are switched on or off, and logs notification clicks with their
 * id, type and whether they were local.
 */
namespace FendaDex
{
    public interface INotificationAnalytics
    {
        void LogChangeLocalNotification(bool enabled);

        void LogNotificationClicked(bool isLocal, string notificationId, string notificationType);
    }
}
