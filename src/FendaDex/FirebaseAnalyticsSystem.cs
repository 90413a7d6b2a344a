/*
 * Forwards the framework's analytics calls to Firebase Analytics, with each event, user property,
 * screen view or purchase becoming one Firebase call. List parameters go through ToFirebase, which
 * picks the Firebase parameter kind from each entry's Type. Dictionary parameters are all sent as
 * strings. Before a new total is sent for an incremented property, the running total is read from
 * TPPlayerPrefs and the new total written back.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Firebase.Analytics;
using FendaDex.Persistence;

namespace FendaDex
{
    /// <summary>
    /// Analytics back end on Firebase Analytics. Firebase has no counters, so incremented user
    /// properties are counted here (kept in TPPlayerPrefs) and sent as their new total.
    /// </summary>
    internal class FirebaseAnalyticsSystem : IAnalyticsSystem
    {
        private const string COUNTER_KEY_PREFIX = "tp_user_property_";
        private const string SCREEN_VIEW_EVENT = "screen_view";
        private const string SCREEN_NAME_PARAMETER = "screen_name";
        private const string PURCHASE_EVENT = "purchase";

        public void Initialize()
        {
        }

        public void SendEvent(string eventType, List<AnalyticsParameter> parameters)
        {
            // Null entries are dropped before conversion, so a list with gaps still logs the rest.
            // An empty list logs the event with no parameters.
            FirebaseAnalytics.LogEvent(eventType, parameters.Where(parameter => parameter != null).Select(ToFirebase).ToArray());
        }

        public void SendEvent(string eventType, Dictionary<string, string> parameters)
        {
            FirebaseAnalytics.LogEvent(eventType, parameters.Select(pair => new Parameter(pair.Key, pair.Value)).ToArray());
        }

        public void SetUserProperty(string propertyName, string propertyValue)
        {
            FirebaseAnalytics.SetUserProperty(propertyName, propertyValue);
        }

        public void SetScreen(string screenName)
        {
            FirebaseAnalytics.LogEvent(SCREEN_VIEW_EVENT, new Parameter(SCREEN_NAME_PARAMETER, screenName));
        }

        public void LogPurchase(string purchaseID, float currencyAmount, string currencyCode)
        {
            // The amount is widened to double so that Firebase gets a numeric value parameter
            // rather than a string.
            FirebaseAnalytics.LogEvent(PURCHASE_EVENT,
                                       new Parameter("item_id", purchaseID),
                                       new Parameter("value", (double)currencyAmount),
                                       new Parameter("currency", currencyCode));
        }

        public void IncrementUserProperty(string propertyName, int increment)
        {
            var key = COUNTER_KEY_PREFIX + propertyName;
            // Reads the stored total as a long, or 0 when none is stored. For example, a stored 5
            // and an increment of 3 give 8, which is saved and sent as "8". A negative increment
            // lowers the total.
            var total = TPPlayerPrefs.Instance.Get<long>(key, 0) + increment;
            TPPlayerPrefs.Instance.Set(key, total);
            SetUserProperty(propertyName, total.ToString(CultureInfo.InvariantCulture));
        }

        public void OnApplicationPause(bool pause)
        {
        }

        private static Parameter ToFirebase(AnalyticsParameter parameter)
        {
            return parameter.Type == ParameterType.DOUBLE
                ? new Parameter(parameter.Name, parameter.DoubleValue)
                : new Parameter(parameter.Name, parameter.StringValue);
        }
    }
}
