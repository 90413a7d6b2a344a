using System.Collections.Generic;

namespace FendaDex
{
    /// <summary>
    /// Public analytics entry point. Its members match IAnalyticsSystem, except that LogPurchase
    /// adds isValid and SendEvent offers only the AnalyticsParameter list form. currencyAmount is a
    /// float, which holds about seven significant digits, so large amounts can lose their cents.
    /// </summary>
    public interface IAnalytics
    {
        /// <summary>
        /// Sets the current screen. It should be called when screen changes.
        /// </summary>
        /// <param name="screenName"></param>
        void SetScreen(string screenName);

        /// <summary>
        /// Set the user property.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        void SetUserProperty(string propertyName, string propertyValue);

        /// <summary>
        /// Increments the user property.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="increment"></param>
        void IncrementUserProperty(string propertyName, int increment);

        /// <summary>
        /// Used to measure purchases done in the game on real money using IAP.
        /// </summary>
        /// <param name="purchaseID">Purchased item unique ID which helps us in reporting</param>
        /// <param name="currencyAmount">Currency spent to make the purchase in float</param>
        /// <param name="currencyCode">     Currency spent to make the purchase in 3-alphabet codes as per ISO 4217 standard</param>
        /// <param name="isValid">True if receipt passed validation</param>
        void LogPurchase(string purchaseID, float currencyAmount, string currencyCode, bool isValid);

        /// <summary>
        /// Sends the event.
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="eventParameters"></param>
        void SendEvent(string eventName, List<AnalyticsParameter> eventParameters);
    }
}
