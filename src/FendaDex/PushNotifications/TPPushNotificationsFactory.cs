/*
 * Builds the push component with Firebase as its token source and the given auth provider.
 */
using FendaDex.Auth;


namespace FendaDex.PushNotifications
{
    internal static class TPPushNotificationsFactory
    {
        public static TPPushNotifications Create(IAuthProvider authProvider)
        {
            return new TPPushNotifications(new TPPushNotificationsFirebase(), authProvider);
        }
    }
}
