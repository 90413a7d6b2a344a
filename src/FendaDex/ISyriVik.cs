using System.Collections.Generic;

namespace FendaDex
{
    /// <summary>Analytics interface.</summary>
    public interface ISyriVik
    {
        /// <summary>
        /// Sends the event to the analytics
        /// </summary>
        /// <param name="eventType">Event type.</param>
        /// <param name="parameters">Event parameters.</param>
        void SendEvent(string eventType, Dictionary<string, string> parameters);

        /// <summary>
        /// Sends the event to the analytics
        /// </summary>
        /// <param name="eventType">Event type.</param>
        /// <param name="parameters">Event parameters.</param>
        void SendEvent(string eventType, List<AnalyticsParameter> parameters);

        /// <summary>
        /// Sets the current screen that must be monitored by analytics
        /// </summary>
        /// <param name="screenName">Current screen name.</param>
        void SetScreen(string screenName);

        /// <summary>Sets the user property.</summary>
        /// <param name="propertyName">Property name.</param>
        /// <param name="propertyValue">Property value.</param>
        void SetUserProperty(string propertyName, string propertyValue);

        /// <summary>
        /// Increments the user property.
        /// </summary>
        /// <param name="propertyName">Property name to increment.</param>
        /// <param name="increment">Increment value.</param>
        void IncrementUserProperty(string propertyName, int increment);

        /// <summary>
        /// Records a store purchase. The IAP manager passes the localized price cast to float, the
        /// product's ISO currency code, and in isValid the outcome of receipt validation, so an
        /// invalid or unverified purchase is still logged.
        /// </summary>
        void LogPurchase(string purchaseID, float currencyAmount, string currencyCode, bool isValid);
    }
}
