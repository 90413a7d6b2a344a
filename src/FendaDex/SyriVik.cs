/*
 * The sending methods each write one log line and then forward the same call to every system in
 * Systems, a list that is built and initialized lazily on first use. SendEvent comes in two forms,
 * taking parameters either as AnalyticsParameter objects or as string pairs, and passes them on in
 * the form it received. LogPurchase forwards only purchases marked valid, and OnApplicationPause
 * relays Unity's pause message to the systems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FendaDex
{
    /// <summary>
    /// The analytics front: events, user properties, screens and purchases go to every analytics
    /// back end (Firebase Analytics) and, in debug builds, to the log. It lives across scene
    /// loads, as the modules created at start keep it.
    /// </summary>
    public class SyriVik : TPSingleton<SyriVik>, IAnalytics, ISyriVik, IUserPropertyManager
    {
        private List<IAnalyticsSystem> systems;

        private List<IAnalyticsSystem> Systems
        {
            get
            {
                // The first access from any method, OnApplicationPause included, creates and
                // initializes the systems; every later call reuses the same list.
                if (systems == null)
                {
                    systems = new List<IAnalyticsSystem> { new FirebaseAnalyticsSystem() };
                    foreach (var system in systems)
                    {
                        system.Initialize();
                    }
                }

                return systems;
            }
        }

        /// <summary>
        /// A new id for a transaction, request or impression.
        /// </summary>
        public static string GenerateUniqueString()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// "name {key=value, ...}", for logs.
        /// </summary>
        public static string CreteEventLogString(string eventName, List<AnalyticsParameter> eventParameters)
        {
            // Each parameter is rendered with its own ToString and null items are dropped; a null
            // or empty list gives "level_up {}" for an event named level_up.
            var parameterText = eventParameters == null
                ? string.Empty
                : string.Join(", ", eventParameters.Where(parameter => parameter != null));
            return eventName + " {" + parameterText + "}";
        }

        protected override void Awake()
        {
            base.Awake();
            DontDestroyOnLoad(gameObject);
        }

        public void SendEvent(string eventName, List<AnalyticsParameter> eventParameters)
        {
            eventName.ThrowIfNullOrEmpty(nameof(eventName));
            // A null list becomes an empty one, so the systems never receive null.
            var parameters = eventParameters ?? new List<AnalyticsParameter>();

            this.Log("Event {0}", CreteEventLogString(eventName, parameters));
            foreach (var system in Systems)
            {
                system.SendEvent(eventName, parameters);
            }
        }

        public void SendEvent(string eventType, Dictionary<string, string> parameters)
        {
            eventType.ThrowIfNullOrEmpty(nameof(eventType));
            var eventParameters = parameters ?? new Dictionary<string, string>();

            // "{{" and "}}" are escaped braces, so event shop with item=sword and count=2 logs as
            // "Event shop {item=sword, count=2}".
            this.Log("Event {0} {{{1}}}", eventType,
                     string.Join(", ", eventParameters.Select(pair => pair.Key + "=" + pair.Value)));
            foreach (var system in Systems)
            {
                system.SendEvent(eventType, eventParameters);
            }
        }

        /// <summary>
        /// Unlike the other senders, the screen name is not checked and may be null or empty.
        /// </summary>
        public void SetScreen(string screenName)
        {
            this.Log("Screen {0}", screenName);
            foreach (var system in Systems)
            {
                system.SetScreen(screenName);
            }
        }

        public void SetUserProperty(string propertyName, string propertyValue)
        {
            propertyName.ThrowIfNullOrEmpty(nameof(propertyName));

            this.Log("User property {0} = {1}", propertyName, propertyValue);
            foreach (var system in Systems)
            {
                system.SetUserProperty(propertyName, propertyValue);
            }
        }

        public void IncrementUserProperty(string propertyName, int increment)
        {
            propertyName.ThrowIfNullOrEmpty(nameof(propertyName));

            this.Log("User property {0} += {1}", propertyName, increment);
            foreach (var system in Systems)
            {
                system.IncrementUserProperty(propertyName, increment);
            }
        }

        /// <summary>
        /// Revenue is reported only for a purchase whose receipt passed validation.
        /// </summary>
        public void LogPurchase(string purchaseID, float currencyAmount, string currencyCode, bool isValid)
        {
            // An invalid purchase is only logged; no system hears of it.
            if (!isValid)
            {
                this.Log("Purchase {0} ({1} {2}) not valid: no revenue logged", purchaseID, currencyAmount, currencyCode);
                return;
            }

            this.Log("Purchase {0}: {1} {2}", purchaseID, currencyAmount, currencyCode);
            foreach (var system in Systems)
            {
                system.LogPurchase(purchaseID, currencyAmount, currencyCode);
            }
        }

        /// <summary>
        /// Unity sends this message with pause true when the app goes to the background and false
        /// when it comes back.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            foreach (var system in Systems)
            {
                system.OnApplicationPause(pause);
            }
        }
    }
}
