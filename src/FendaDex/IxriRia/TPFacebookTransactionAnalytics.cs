/*
 * Facebook transaction event with type, sender, recipient and product. fb_to_id is left out when
 * the recipient id is null or empty, so the event then carries three parameters instead of four.
 */
using FendaDex.Social;

namespace FendaDex.IxriRia
{
    public class TPFacebookTransactionAnalytics : SyriVikEvent
    {
        protected override string EventName => "tp_facebook_transaction";

        public TPFacebookTransactionAnalytics(string fbTransactionType, string fbFromID, string fbToID, string productName) : base(4)
        {
            AddParameter("fb_transaction_type", fbTransactionType);
            AddParameter("fb_from_id", fbFromID);

            if (!string.IsNullOrEmpty(fbToID))
            {
                AddParameter("fb_to_id", fbToID);
            }

            AddParameter("product_name", productName);
        }
    }
}
