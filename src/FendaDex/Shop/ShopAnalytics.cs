/*
 * Turns shop activity into analytics events. Each of the four Log methods pairs its arguments with
 * fixed parameter keys and makes one SendEvent call on the IAnalytics given at construction. No
 * other state is kept, and the methods can be called in any order. The constructor passes the
 * analytics reference to Extensions.ThrowIfNull before storing it.
 */
using System.Collections.Generic;


namespace FendaDex.Shop
{
    internal class ShopAnalytics : IShopAnalytics
    {
        /// <summary>
        /// Event names, one for each Log method: purchase outcome, virtual transaction, purchase
        /// request and failed credit spend.
        /// </summary>
        const string IAP_PURCHASE = "tp_iap_purchase";
        const string VIRTUAL_TRANSACTION = "tp_virtual_transaction";
        const string IAP_REQUEST = "tp_iap_request";
        const string NO_CURRENCY = "tp_no_currency";

        /// <summary>
        /// Parameter keys. Changing a string here renames the key in every event sent from then on,
        /// so reports that read the old key stop matching.
        /// </summary>
        const string PRODUCT_ID = "product_id";
        const string CURRENCY_CODE = "tcurrency_code";
        const string IAP_ID = "tiap_id";
        const string PRICE = "tprice";
        const string PURCHASE_RESTORE = "tpurchase_restore";
        const string PURCHASE_VALID = "tpurchase_valid";
        const string PURCHASE_VALIDATE_ERROR = "tpurchase_validate_error";
        const string TRANSACTION_ID = "transaction_id";
        const string TRANSACTION_CREDIT = "transaction_credit";
        const string CREDIT_CURRENT = "credit_current";
        const string CREDIT_DELTA = "credit_delta";
        const string TRANSACTION_SOURCE = "transaction_source";
        /// <summary>
        /// The failed-transaction keys carry the same five values as the plain transaction keys, so
        /// a no-currency event can be told apart from a successful one by its keys as well as its
        /// event name.
        /// </summary>
        const string FAIL_TRANSACTION_ID = "fail_transaction_id";
        const string FAIL_TRANSACTION_CREDIT = "fail_transaction_credit";
        const string FAIL_CREDIT_CURRENT = "fail_credit_current";
        const string FAIL_CREDIT_DELTA = "fail_credit_delta";
        const string FAIL_TRANSACTION_SOURCE = "fail_transaction_source";

        private IAnalytics analytics;
        
        public ShopAnalytics(IAnalytics analytics)
        {
            Extensions.ThrowIfNull(analytics, "analytics");
            this.analytics = analytics;
        }

        /// <summary>
        /// Sends the request fields plus restore, validity and validation error. The two flags go
        /// as booleans, and price goes as the string passed in.
        /// </summary>
        public void LogIapPurchase(string productId, string currencyCode, string iapId, string price, bool restore, bool valid, string validateError)
        {
            List<AnalyticsParameter> parameters = new List<AnalyticsParameter>
            {
                new AnalyticsParameter(PRODUCT_ID, productId),
                new AnalyticsParameter(CURRENCY_CODE, currencyCode),
                new AnalyticsParameter(IAP_ID, iapId),
                new AnalyticsParameter(PRICE, price),
                new AnalyticsParameter(PURCHASE_RESTORE, restore),
                new AnalyticsParameter(PURCHASE_VALID, valid),
                new AnalyticsParameter(PURCHASE_VALIDATE_ERROR, validateError)
            };
     
            analytics.SendEvent(IAP_PURCHASE,parameters);
        }
        /// <summary>
        /// A subset of LogIapPurchase: only product, currency, store id and price, with no outcome
        /// fields.
        /// </summary>
        public void LogIapRequest(string productId, string currencyCode, string iapId, string price)
        {
            List<AnalyticsParameter> parameters = new List<AnalyticsParameter>
            {
                new AnalyticsParameter(PRODUCT_ID, productId),
                new AnalyticsParameter(CURRENCY_CODE, currencyCode),
                new AnalyticsParameter(IAP_ID, iapId),
                new AnalyticsParameter(PRICE, price)
            };
     
            analytics.SendEvent(IAP_REQUEST,parameters);
        }
        /// <summary>
        /// Same arguments as LogVirtualTransaction, but sent under the fail_ keys and the
        /// no-currency event name.
        /// </summary>
        public void LogNoCurrency(string transactionId, string transactionCredit, double creditCurrent, double creditDelta, string transactionSource)
        {
            List<AnalyticsParameter> parameters = new List<AnalyticsParameter>
            {
                new AnalyticsParameter(FAIL_TRANSACTION_ID, transactionId),
                new AnalyticsParameter(FAIL_TRANSACTION_CREDIT, transactionCredit),
                new AnalyticsParameter(FAIL_CREDIT_CURRENT, creditCurrent),
                new AnalyticsParameter(FAIL_CREDIT_DELTA, creditDelta),
                new AnalyticsParameter(FAIL_TRANSACTION_SOURCE, transactionSource) 
            };
     
            analytics.SendEvent(NO_CURRENCY,parameters);
        }
        public void LogVirtualTransaction(string transactionId, string transactionCredit, double creditCurrent, double creditDelta, string transactionSource)
        {
            List<AnalyticsParameter> parameters = new List<AnalyticsParameter>
            {
                new AnalyticsParameter(TRANSACTION_ID, transactionId),
                new AnalyticsParameter(TRANSACTION_CREDIT, transactionCredit),
                new AnalyticsParameter(CREDIT_CURRENT, creditCurrent),
                new AnalyticsParameter(CREDIT_DELTA, creditDelta),
                new AnalyticsParameter(TRANSACTION_SOURCE, transactionSource)

            };
     
            analytics.SendEvent(VIRTUAL_TRANSACTION,parameters);
        }
    }
}
