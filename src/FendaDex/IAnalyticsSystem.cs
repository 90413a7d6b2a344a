/*
 * Internal analytics backend contract covering initialization, events, user properties, screens,
 * purchases and app pause notices.
 */
using System.Collections.Generic;

namespace FendaDex
{
    internal interface IAnalyticsSystem
    {
        void Initialize();

        void SendEvent(string eventType, List<AnalyticsParameter> parameters);

        /// <summary>
        /// Accepts parameters as a string dictionary, unlike the overload above, which takes an
        /// AnalyticsParameter list.
        /// </summary>
        void SendEvent(string eventType, Dictionary<string, string> parameters);
        void SetUserProperty(string propertyName, string propertyValue);
        void SetScreen(string screenName);
        /// <summary>
        /// Unlike IAnalytics.LogPurchase, this takes no receipt-validity flag.
        /// </summary>
        void LogPurchase(string purchaseID, float currencyAmount, string currencyCode);
        void IncrementUserProperty(string propertyName, int increment);
        void OnApplicationPause(bool pause);
    }
}
