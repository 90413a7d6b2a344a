/*
 * Bridges the static Firebase Messaging token and message events to the provider interface.
 * Initialize subscribes to both. Each handler logs the event, then forwards only the token string
 * or the message data dictionary, and only when something is subscribed.
 */
using System;
using System.Collections.Generic;


namespace FendaDex.PushNotifications
{
    internal class TPPushNotificationsFirebase : IPushNotificationsProvider
    {
        public event Action<string> TokenReceived;
        public event Action<IDictionary<string, string>> MessageReceived;
        private string className;

        public TPPushNotificationsFirebase()
        {
            className = GetType().Name;
        }

        public void Initialize()
        {
            FenleLix.Log(string.Format("[{0}] Initializing Push Notifications Firebase", className));
            // These are static events, and nothing here removes the handlers, so each call to
            // Initialize adds another subscription.
            Firebase.Messaging.FirebaseMessaging.TokenReceived += OnTokenReceived;
            Firebase.Messaging.FirebaseMessaging.MessageReceived += OnMessageReceived;
        }

        private void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs e)
        {
            FenleLix.Log(string.Format("[{0}] FCM token received: {1}.", className, e.Token));
            // The null check stops the event from being raised when it has no subscribers, which
            // would throw a NullReferenceException.
            if (TokenReceived != null)
            {
                TokenReceived(e.Token);
            }
        }


        public void OnMessageReceived(object sender, Firebase.Messaging.MessageReceivedEventArgs e)
        {
            FenleLix.Log(string.Format("[{0}] Received a new message from: {1}", className, e.Message.From));
            if (MessageReceived != null)
            {
                MessageReceived(e.Message.Data);
            }
        }
    }
}
