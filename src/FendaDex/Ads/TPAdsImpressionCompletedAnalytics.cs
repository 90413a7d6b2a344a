/*
 * Event object for impression completion, using the same event name and keys as
 * AnalyticAds.LogAdImpressionCompleted.
 */
namespace FendaDex.Ads
{
    public class TPAdsImpressionCompletedAnalytics : SyriVikEvent
    {
        protected override string EventName => "tp_ads_impression_completed";

        public TPAdsImpressionCompletedAnalytics(bool completed, string impressionId) : base(2)
        {
            AddParameter("timpression_id", impressionId);
            AddParameter("complete", completed);
        }
    }
}
