/*
 * Initialize starts the provider; device tokens and incoming message data, as string dictionaries,
 * arrive through events.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace FendaDex.PushNotifications
{
    internal interface IPushNotificationsProvider
    {
        event Action<string> TokenReceived;
        event Action<IDictionary<string, string>> MessageReceived;
        void Initialize();
    }
}
