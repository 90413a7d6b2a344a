/*
 * Purchase event with seven parameters: product and store ids, currency code and price as strings,
 * whether the purchase was a restore, whether validation passed, and the validation error text.
 */
namespace FendaDex
{
    public class TPIAPPurchaseAnalytics : SyriVikEvent
    {
        protected override string EventName => "tp_iap_purchase";

        public TPIAPPurchaseAnalytics(string productId, string tCurrencyCode, string tIAPId, string tPrice, bool tPurchaseRestore, bool tPurchaseValid, string tPurchaseValidateError) : base(7)
        {
            AddParameter("product_id", productId);
            AddParameter("tcurrency_code", tCurrencyCode);
            AddParameter("tiap_id", tIAPId);
            AddParameter("tprice", tPrice);
            AddParameter("tpurchase_restore", tPurchaseRestore);
            AddParameter("tpurchase_valid", tPurchaseValid);
            AddParameter("tpurchase_validate_error", tPurchaseValidateError);
        }
    }
}
