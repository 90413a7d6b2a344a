/*
 * Turns ad lifecycle events into named analytics events: config download, load request, load start
 * and finish, and impression availability, request, denial, loss, display, click, completion and
 * network error. Each public method builds an ordered list of AnalyticsParameter key/value pairs
 * from its arguments. Some methods then append derived parameters through AddNetworkOrderParameter
 * (1-based network order) or InsertCriteriaAnalyticsParameter (show-criterion results). The list
 * goes to LogEvent, which writes a coloured log line and then forwards the same event to the
 * injected ISyriVik. The only state is that sender and the read-only criterion-name map, both set
 * in the constructor.
 */
using System;
using System.Collections.Generic;
using FendaDex.Ads.Common;
using FendaDex.Ads.Mediation;

namespace FendaDex.Ads
{
    /// <summary>
    /// Analytic class for adService.
    /// </summary>
    public class AnalyticAds : IAnalyticAds
    {
        #region Constants

        /// <summary>
        /// Sent as network_error_code when an error carries no usable code: the exception is not an
        /// AdNetworkException, or its ErrorCode is null or empty.
        /// </summary>
        private const string UNKNOWN_ERROR_CODE = "-666";

        //Ad request things
        private const string LOAD_REQUEST_ID = "tcache_request_id";

        //Ad data things
        private const string AD_TYPE = "tadtype";
        private const string AD_NETWORK = "tadnetwork";
        private const string AD_LOCATION = "tadlocation";
        private const string AD_GAME_LOCATION = "game_location";
        /// <summary>
        /// Written by every impression-stage event (available, requested, network error, denied,
        /// lost, impression, clicked, completed), so the events of one ad view share the caller's
        /// impressionId.
        /// </summary>
        private const string IMPRESSION_ID = "timpression_id";
        private const string DOWNLOAD_TIME = "download_time";
        private const string JSON_IDENTIFIER = "json_identifier";
        private const string JSON_SOURCE = "json_source";

        //Loading things
        private const string LOAD_COMPLETED = "tcache_completed";
        private const string LOAD_TIME = "tcache_load_time";

        //order Ad info
        private const string AD_SESSION_LOC_ORDER = "tadsession_loc_order";
        /// <summary>
        /// Only ever added through AddNetworkOrderParameter, which stores backfillIndex + 1 rather
        /// than the raw index.
        /// </summary>
        private const string AD_NETWORK_ORDER = "tadnetwork_order";
        private const string AD_SESSION_ORDER = "tadsession_order";
        private const string AD_USER_ORDER = "taduser_order";

        //Impression
        private const string COMPLETE = "complete";

        //Errors
        private const string NETWORK_ERROR_CODE = "network_error_code";
        private const string ERROR_MSG = "error_msg";
        private const string AD_AVAILABLE = "adAvailable";

        /// <summary>
        /// Event names passed to LogEvent; each public Log method sends exactly one of them.
        /// </summary>
        private const string ADS_CONFIG = "tp_ads_config";
        private const string ADS_REQUEST = "tp_ads_request";
        private const string ADS_LOAD_STARTED = "tp_ads_cache_started";
        private const string ADS_LOAD_COMPLETED = "tp_ads_cache_completed";

        private const string ADS_IMPRESSION_AVAILABLE = "tp_ads_impression_available";

        private const string ADS_LOST_IMPRESSION = "tp_ads_lost_impression";
        private const string ADS_IMPRESSION = "tp_ads_impression";
        private const string ADS_IMPRESSION_COMPLETED = "tp_ads_impression_completed";
        private const string ADS_IMPRESSION_CLICKED = "tp_ads_impression_clicked";
        private const string ADS_IMPRESSION_DENIED = "tp_ads_impression_denied";
        private const string ADS_IMPRESSION_REQUESTED = "tp_ads_impression_requested";
        private const string ADS_IMPRESSION_NETWORK_ERROR = "tp_ads_network_error";

        #endregion

        /// <summary>
        /// Maps each reportable show criterion to its parameter key; criteria missing from the map
        /// are logged as errors and dropped by InsertCriteriaAnalyticsParameter.
        /// </summary>
        private readonly Dictionary<ShowCriterionType, string> analyticCriteriaMap;
        private readonly ISyriVik analytics;

        public AnalyticAds(ISyriVik analytics)
        {
            // The sender is checked before it is stored; LogEvent later calls it on every event
            // without checking again.
            analytics.ThrowIfNull(nameof(analytics));
            this.analytics = analytics;

            // Only these four ShowCriterionType values produce a parameter; for example, a Cap
            // result of true is sent as rwd_cap = true.
            analyticCriteriaMap = new Dictionary<ShowCriterionType, string>
            {
                { ShowCriterionType.CutOffInSeconds, "cutOff" },
                { ShowCriterionType.GameCriteria, "gameCriteria" },
                { ShowCriterionType.TimeToFirstAd, "timeToFirstAd" },
                { ShowCriterionType.Cap, "rwd_cap" }
            };
        }

        /// <summary>
        /// Download time is sent as TotalMilliseconds, so 1.5 seconds becomes 1500. errorMsg goes
        /// into the list even when it is left at its null default.
        /// </summary>
        public void LogGetAdsConfig(TimeSpan downloadTime, string jsonIdentifier, string jsonSource,
            string errorMsg = null)
        {
            var parameters = new List<AnalyticsParameter>
            {
                new AnalyticsParameter(DOWNLOAD_TIME, downloadTime.TotalMilliseconds),
                new AnalyticsParameter(JSON_IDENTIFIER, jsonIdentifier),
                new AnalyticsParameter(JSON_SOURCE, jsonSource),
                new AnalyticsParameter(ERROR_MSG, errorMsg)
            };

            LogEvent(ADS_CONFIG, parameters);
        }

        /// <summary>
        /// The fixed parameters come first, then backfillIndex is converted to the 1-based network
        /// order, so that order parameter is always last in the request event.
        /// </summary>
        public void LogAdLoadRequest(AdLocation adLocation, AdNetworkId adNetworkId, AdType adType,
            int backfillIndex, string loadRequestId)
        {
            var parameters = new List<AnalyticsParameter>
            {
                new AnalyticsParameter(LOAD_REQUEST_ID, loadRequestId),
                new AnalyticsParameter(AD_NETWORK, adNetworkId),
                new AnalyticsParameter(AD_TYPE, adType.AdTypeToString()),
                new AnalyticsParameter(AD_LOCATION, adLocation.Name)
            };

            AddNetworkOrderParameter(ADS_REQUEST, parameters, backfillIndex);

            LogEvent(ADS_REQUEST, parameters);
        }

        /// <summary>
        /// Has no network or timing parameters; only the request id links it to the matching
        /// request and completion events.
        /// </summary>
        public void LogAdPreLoadStarted(AdLocation adLocation, AdType adType, string loadRequestId)
        {
            var parameters = new List<AnalyticsParameter>
            {
                new AnalyticsParameter(LOAD_REQUEST_ID, loadRequestId),
                new AnalyticsParameter(AD_TYPE, adType.AdTypeToString()),
                new AnalyticsParameter(AD_LOCATION, adLocation.Name),
            };
            LogEvent(ADS_LOAD_STARTED, parameters);
        }

        /// <summary>
        /// One event covers both outcomes, with loadCompleted telling success from failure; load
        /// time is sent in milliseconds, e.g. 250 for TimeSpan.FromSeconds(0.25).
        /// </summary>
        public void LogAdLoadCompleted(AdLocation adLocation, AdNetworkId adNetworkId, AdType adType, bool loadCompleted,
            TimeSpan loadTime, string loadRequestId)
        {
            var parameters = new List<AnalyticsParameter>
            {
                new AnalyticsParameter(AD_LOCATION, adLocation.Name),
                new AnalyticsParameter(AD_NETWORK, adNetworkId),
                new AnalyticsParameter(AD_TYPE, adType.AdTypeToString()),
                new AnalyticsParameter(LOAD_COMPLETED, loadCompleted),
                new AnalyticsParameter(LOAD_TIME, loadTime.TotalMilliseconds),
                new AnalyticsParameter(LOAD_REQUEST_ID, loadRequestId)
            };

            LogEvent(ADS_LOAD_COMPLETED, parameters);
        }

        /// <summary>
        /// The session, per-location-session and per-user counters are passed through unchanged,
        /// and the 1-based network order is appended last.
        /// </summary>
        public void LogAdImpressionAvailable(AdLocation adLocation, AdNetworkId adNetworkId, int backfillIndex,
            int sessionOrder, int sessionLocationOrder, AdType adType, string impressionId, int userOrder)
        {
            var parameters = new List<AnalyticsParameter>
            {
                new AnalyticsParameter(AD_LOCATION, adLocation.Name),
                new AnalyticsParameter(AD_NETWORK, adNetworkId),
                new AnalyticsParameter(AD_SESSION_ORDER, sessionOrder),
                new AnalyticsParameter(AD_SESSION_LOC_ORDER, sessionLocationOrder),
                new AnalyticsParameter(AD_TYPE, adType.AdTypeToString()),
                new AnalyticsParameter(IMPRESSION_ID, impressionId),
                new AnalyticsParameter(AD_USER_ORDER, userOrder)
            };

            AddNetworkOrderParameter(ADS_IMPRESSION_AVAILABLE, parameters, backfillIndex);

            LogEvent(ADS_IMPRESSION_AVAILABLE, parameters);
        }

        /// <summary>
        /// Two locations are taken: adLocation is sent as tadlocation and adGameLocation as
        /// game_location.
        /// </summary>
        public void LogAdImpressionRequested(AdLocation adGameLocation, AdLocation adLocation, AdType adType, string impressionId)
        {
            var parameters = new List<AnalyticsParameter>
            {
                new AnalyticsParameter(AD_LOCATION, adLocation.Name),
                new AnalyticsParameter(AD_TYPE, adType.AdTypeToString()),
                new AnalyticsParameter(IMPRESSION_ID, impressionId),
                new AnalyticsParameter(AD_GAME_LOCATION, adGameLocation.Name)
            };

            LogEvent(ADS_IMPRESSION_REQUESTED, parameters);
        }

        /// <summary>
        /// The error code is resolved only when an exception is given. An AdNetworkException with a
        /// non-empty ErrorCode contributes that code, and any other exception yields
        /// UNKNOWN_ERROR_CODE. A null exception adds no code parameter at all.
        /// </summary>
        public void LogAdImpressionNetworkError(AdLocation adLocation, AdType adType,
            Exception networkException, string impressionId)
        {
            var parameters = new List<AnalyticsParameter>
            {
                new AnalyticsParameter(AD_LOCATION, adLocation.Name),
                new AnalyticsParameter(AD_TYPE, adType.AdTypeToString()),
                new AnalyticsParameter(IMPRESSION_ID, impressionId)
            };

            if (networkException != null)
            {
                var adErrorId = UNKNOWN_ERROR_CODE;

                if (networkException is AdNetworkException adException && !string.IsNullOrEmpty(adException.ErrorCode))
                {
                    adErrorId = adException.ErrorCode;
                }

                parameters.Add(new AnalyticsParameter(NETWORK_ERROR_CODE, adErrorId));
            }

            LogEvent(ADS_IMPRESSION_NETWORK_ERROR, parameters);
        }

        /// <summary>
        /// adAvailable tells whether an ad was ready, and each mapped criterion result is appended
        /// after the four fixed parameters.
        /// </summary>
        public void LogAdImpressionDenied(
            AdLocation adLocation,
            AdType adType,
            bool adAvailable,
            Dictionary<ShowCriterionType, bool> criteriaListResult, string impressionId)
        {
            var parameters = new List<AnalyticsParameter>
            {
                new AnalyticsParameter(AD_LOCATION, adLocation.Name),
                new AnalyticsParameter(AD_TYPE, adType.AdTypeToString()),
                new AnalyticsParameter(AD_AVAILABLE, adAvailable),
                new AnalyticsParameter(IMPRESSION_ID, impressionId)
            };

            InsertCriteriaAnalyticsParameter(criteriaListResult, parameters);

            LogEvent(ADS_IMPRESSION_DENIED, parameters);
        }

        /// <summary>
        /// Carries the same parameters as LogAdImpressionDenied plus game_location, under the
        /// lost-impression event name.
        /// </summary>
        public void LogAdLostImpression(
            AdLocation adGameLocation,
            AdLocation adLocation,
            AdType adType,
            bool adAvailable, 
            Dictionary<ShowCriterionType, bool> criteriaListResult, string impressionId)
        {
            var parameters = new List<AnalyticsParameter>
            {
                new AnalyticsParameter(AD_LOCATION, adLocation.Name),
                new AnalyticsParameter(AD_TYPE, adType.AdTypeToString()),
                new AnalyticsParameter(AD_AVAILABLE, adAvailable),
                new AnalyticsParameter(IMPRESSION_ID, impressionId),
                new AnalyticsParameter(AD_GAME_LOCATION, adGameLocation.Name)
            };

            InsertCriteriaAnalyticsParameter(criteriaListResult, parameters);

            LogEvent(ADS_LOST_IMPRESSION, parameters);
        }

        /// <summary>
        /// The network order is appended before the optional game location. The list therefore ends
        /// with tadnetwork_order, followed by game_location only when adGameLocation has a value.
        /// </summary>
        public void LogAdImpression(
            AdLocation adLocation,
            AdNetworkId adNetworkId,
            int backfillIndex,
            int sessionLocationOrder,
            int sessionOrder,
            AdType adType,
            int userOrder,
            string impressionId,
            AdLocation? adGameLocation = null)
        {
            var parameters = new List<AnalyticsParameter>
            {
                new AnalyticsParameter(AD_LOCATION, adLocation.Name),
                new AnalyticsParameter(AD_NETWORK, adNetworkId),
                new AnalyticsParameter(AD_SESSION_LOC_ORDER, sessionLocationOrder),
                new AnalyticsParameter(AD_SESSION_ORDER, sessionOrder),
                new AnalyticsParameter(AD_TYPE, adType.AdTypeToString()),
                new AnalyticsParameter(AD_USER_ORDER, userOrder),
                new AnalyticsParameter(IMPRESSION_ID, impressionId)
            };

            AddNetworkOrderParameter(ADS_IMPRESSION, parameters, backfillIndex);

            if (adGameLocation.HasValue)
            {
                parameters.Add(new AnalyticsParameter(AD_GAME_LOCATION, adGameLocation.Value.Name));
            }

            LogEvent(ADS_IMPRESSION, parameters);
        }

        /// <summary>
        /// Click events carry the network but none of the order counters.
        /// </summary>
        public void LogAdImpressionClicked(
            AdLocation adLocation,
            AdType adType,
            AdNetworkId adNetworkId, 
            string impressionId)
        {
            var parameters = new List<AnalyticsParameter>
            {
                new AnalyticsParameter(AD_LOCATION, adLocation.Name),
                new AnalyticsParameter(AD_TYPE, adType.AdTypeToString()),
                new AnalyticsParameter(AD_NETWORK, adNetworkId),
                new AnalyticsParameter(IMPRESSION_ID, impressionId)
            };

            LogEvent(ADS_IMPRESSION_CLICKED, parameters);
        }

        /// <summary>
        /// Uses the same event name and keys as TPAdsImpressionCompletedAnalytics: only the
        /// completion flag and the impression id.
        /// </summary>
        public void LogAdImpressionCompleted(bool completed, string impressionId)
        {
            var parameters = new List<AnalyticsParameter>
            {
                new AnalyticsParameter(COMPLETE, completed),
                new AnalyticsParameter(IMPRESSION_ID, impressionId)
            };

            LogEvent(ADS_IMPRESSION_COMPLETED, parameters);
        }

        /// <summary>
        /// Converts the zero-based backfillIndex to a 1-based order: index 0 gives 1 and index 2
        /// gives 3. An index of -1 or lower gives 0 or less, which is logged as an error naming the
        /// event, but the value is still added and the event is still sent.
        /// </summary>
        private void AddNetworkOrderParameter(string analyticEvent, List<AnalyticsParameter> eventParameters, int backfillIndex)
        {
            var networkOrderIndex = backfillIndex + 1;

            if (networkOrderIndex <= 0)
            {
                this.LogError("Parameter {0} is 1 based. However, in {1} we are logging with {2}.",
                    AD_NETWORK_ORDER, analyticEvent, networkOrderIndex);
            }

            eventParameters.Add(new AnalyticsParameter(AD_NETWORK_ORDER, networkOrderIndex));
        }

        /// <summary>
        /// Appends one boolean parameter per criterion in dictionary enumeration order. A null
        /// dictionary adds nothing, and an unmapped criterion is logged and skipped without
        /// stopping the loop. Example: {Cap: false, TimeToFirstAd: true} adds rwd_cap = false and
        /// timeToFirstAd = true.
        /// </summary>
        private void InsertCriteriaAnalyticsParameter(Dictionary<ShowCriterionType, bool> criteriaListResult,
            List<AnalyticsParameter> eventParameters)
        {
            if (criteriaListResult == null)
            {
                return;
            }

            foreach (var criterion in criteriaListResult)
            {
                var criterionType = criterion.Key;
                var criterionValue = criterion.Value;

                if (!analyticCriteriaMap.TryGetValue(criterionType, out var criterionAnalytic))
                {
                    this.LogError($"[{ADS_LOST_IMPRESSION}]: {nameof(AnalyticAds)} is missing an analytic " +
                                  $"parameter for {criterionType}! Criterion result was {criterionValue}");
                    continue;
                }

                eventParameters.Add(new AnalyticsParameter(criterionAnalytic, criterionValue));
            }
        }

        /// <summary>
        /// Builds the log string from the name and parameters and prints it before sending, so the
        /// log shows the list as it stands when SendEvent receives that same list instance.
        /// </summary>
        private void LogEvent(string eventName, List<AnalyticsParameter> eventParameters)
        {
            var log = SyriVik.CreteEventLogString(eventName, eventParameters);

            this.LogColor(log, "#419bf4");

            analytics.SendEvent(eventName, eventParameters);
        }
    }
}
