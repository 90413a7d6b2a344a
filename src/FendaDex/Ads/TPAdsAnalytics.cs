/*
 * Defines four ad analytics events. Each is a SyriVikEvent subclass whose constructor passes the
 * base class a number equal to the count of AddParameter calls that follow. Each also overrides
 * EventName to return a fixed event name, and every parameter key begins with "t".
 */
namespace FendaDex.Ads
{
    public class TPAdsImpressionClickedAnalytics : SyriVikEvent
    {
        /// <summary>
        /// The base argument 1 matches the single AddParameter call below, so adding or removing a
        /// parameter means updating it too.
        /// </summary>
        public TPAdsImpressionClickedAnalytics(string impressionId):base(1)
        {
            // TPAdsImpressionAnalytics uses this same key, so a click and an impression with the
            // same id carry it under one name.
            AddParameter("timpression_id", impressionId);
        }

        protected override string EventName {
            get { return "tp_ads_impression_clicked"; }
        }	
    }
    public class TPAdsCacheCompletedAnalytics : SyriVikEvent
    {
        /// <summary>
        /// Six values and base(6) match. The double and bool arguments go to AddParameter as they
        /// are.
        /// </summary>
        public TPAdsCacheCompletedAnalytics(string adNetwork, string adType, double backfillIndex, bool cacheCompleted, double cacheLoadTime, string cacheRequestId):base(6)
        {
            AddParameter("tadnetwork", adNetwork);
            AddParameter("tadtype", adType);
            AddParameter("tbackfill_index", backfillIndex);
            AddParameter("tcache_completed", cacheCompleted);
            AddParameter("tcache_load_time", cacheLoadTime);
            AddParameter("tcache_request_id", cacheRequestId);
        }

        protected override string EventName {
            get { return "tp_ads_cache_completed"; }
        }	
    }
    public class TPAdsLostImpressionAnalytics : SyriVikEvent
    {
        public TPAdsLostImpressionAnalytics(string adLocation):base(1)
        {
            AddParameter("tadlocation", adLocation);
        }

        protected override string EventName {
            get { return "tp_ads_lost_impression"; }
        }	
    }
    public class TPAdsImpressionAnalytics : SyriVikEvent
    {
        /// <summary>
        /// The eight arguments become eight parameters, matching base(8).
        /// </summary>
        public TPAdsImpressionAnalytics(string adLocation, string adNetwork, double networkOrder, double sessionLocationOrder, double sessionOrder, string adType, double userOrder, string impressionId):base(8)
        {
            AddParameter("tadlocation", adLocation);
            AddParameter("tadnetwork", adNetwork);
            AddParameter("tadnetwork_order", networkOrder);
            AddParameter("tadsession_lcation_order", sessionLocationOrder);
            AddParameter("tadsession_order", sessionOrder);
            AddParameter("tadtype", adType);
            AddParameter("taduser_order", userOrder);
            AddParameter("timpression_id", impressionId);
        }

        protected override string EventName {
            get { return "tp_ads_impression"; }
        }	
    }
}
