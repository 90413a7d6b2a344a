/*
 * Sends a transaction as an analytics event after running the base class Submit, with fields named
 * after the parameters they become.
 */
namespace FendaDex.IxriRia
{
    public class TPFacebookAnalyticsTransaction : AnalyticsEvent
    {
        public string fb_transaction_type;
        public string fb_from_id;
        public string fb_to_id;
        public string product_name;

        public override void Submit()
        {
            base.Submit();

            var paramList = new System.Collections.Generic.List<AnalyticsParameter>();

            {
                paramList.Add(new AnalyticsParameter("fb_transaction_type", fb_transaction_type));
                paramList.Add(new AnalyticsParameter("fb_from_id", fb_from_id));
                // The recipient id is optional: when null or empty it is left out of the list
                // instead of being sent blank, while the other three fields are always added.
                if(!string.IsNullOrEmpty(fb_to_id))
                    paramList.Add(new AnalyticsParameter("fb_to_id", fb_to_id));
                paramList.Add(new AnalyticsParameter("product_name", product_name));
            }

            SyriVik.instance.SendEvent("tp_facebook_transaction", paramList);
        }
    }

}
