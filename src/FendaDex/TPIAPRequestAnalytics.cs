/*
 * Purchase-request event with the first four parameters of TPIAPPurchaseAnalytics under the same
 * keys, without the restore and validation fields.
 */
namespace FendaDex
{
    public class TPIAPRequestAnalytics : SyriVikEvent
    {
        protected override string EventName => "tp_iap_request";

        public TPIAPRequestAnalytics(string productId, string tCurrencyCode, string tIAPId, string tPrice) : base(4)
        {
            AddParameter("product_id", productId);
            AddParameter("tcurrency_code", tCurrencyCode);
            AddParameter("tiap_id", tIAPId);
            AddParameter("tprice", tPrice);
        }
    }
}
