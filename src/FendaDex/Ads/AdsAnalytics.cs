/*
 * Turns ad lifecycle calls into named analytics events and sends each through the injected
 * IAnalytics. Every public Log method builds a fresh parameter list from location names, the ad
 * type string, the network id and request or impression ids, then makes one SendEvent call. Two
 * private helpers add the parameters that several events share. AddNetworkOrderParameter turns a
 * zero-based backfill index into a one-based network order. InsertCriteriaAnalyticsParameter maps
 * each criterion result to a parameter key through the static lookup tables. The only instance
 * state is the analytics reference, so the Log methods need no particular call order.
 */
using System;
using System.Collections.Generic;
using FendaDex.Ads.Common;
using FendaDex.Ads.Mediation;

namespace FendaDex.Ads
{
    internal class AdsAnalytics : IAdsAnalytics
    {
        /// <summary>
        /// Gives the parameter key for each show criterion in an impression-denied event; a
        /// ShowCriterionType missing here is logged as an error and left out of the event rather
        /// than sent under some default key.
        /// </summary>
        private static readonly Dictionary<ShowCriterionType, string> ANALYTIC_SHOW_CRITERIA_MAP =
            new Dictionary<ShowCriterionType, string>
            {
                { ShowCriterionType.CutOffInSeconds, "cut_off" },
                { ShowCriterionType.GameCriteria, "game_criteria" },
                { ShowCriterionType.TimeToFirstAd, "time_to_first_ad" },
                { ShowCriterionType.Cap, "cap" }
            };

        /// <summary>
        /// Gives the parameter key for each load criterion in a load-denied event; it reuses the
        /// "cap" and "game_criteria" keys from the show table, so the same criterion keeps one key
        /// name in both event kinds.
        /// </summary>
        private static readonly Dictionary<LoadCriterionType, string> ANALYTIC_LOAD_CRITERIA_MAP =
            new Dictionary<LoadCriterionType, string>
            {
                { LoadCriterionType.Cap, "cap" },
                { LoadCriterionType.GameCriteria, "game_criteria" }
            };

        /// <summary>
        /// Sent as network_error_code when the exception is not an AdNetworkException, or when its
        /// ErrorCode is null or empty.
        /// </summary>
        private const string UNKNOWN_ERROR_CODE = "-666";

        //Analytic parameter keys
        private const string AD_TYPE = "tadtype";
        private const string AD_NETWORK = "tadnetwork";
        private const string AD_LOCATION = "tadlocation";
        private const string AD_GAME_LOCATION = "game_location";
        private const string IMPRESSION_ID = "timpression_id";
        private const string DOWNLOAD_TIME = "download_time";
        private const string JSON_IDENTIFIER = "json_identifier";
        private const string JSON_SOURCE = "json_source";
        private const string AD_SESSION_LOC_ORDER = "tadsession_loc_order";
        private const string AD_NETWORK_ORDER = "tadnetwork_order";
        private const string AD_SESSION_ORDER = "tadsession_order";
        private const string AD_USER_ORDER = "taduser_order";
        private const string COMPLETE = "complete";
        private const string NETWORK_ERROR_CODE = "network_error_code";
        private const string ERROR_MSG = "error_msg";
        private const string AD_AVAILABLE = "ad_available";
        private const string ABORTED = "aborted";
        private const string LOAD_COMPLETED = "tcache_completed";
        private const string LOAD_TIME = "tcache_load_time";
        private const string LOAD_REQUEST_ID = "tcache_request_id";

        //Analytic event keys
        private const string ADS_CONFIG = "tp_ads_config";
        private const string ADS_REQUEST = "tp_ads_request";
        private const string ADS_LOAD_STARTED = "tp_ads_cache_started";
        private const string ADS_LOAD_COMPLETED = "tp_ads_cache_completed";
        private const string ADS_LOAD_DENIED = "tp_ads_cache_denied";
        private const string ADS_IMPRESSION_AVAILABLE = "tp_ads_impression_available";
        private const string ADS_IMPRESSION_LOST = "tp_ads_lost_impression";
        private const string ADS_IMPRESSION = "tp_ads_impression";
        private const string ADS_IMPRESSION_COMPLETED = "tp_ads_impression_completed";
        private const string ADS_IMPRESSION_CLICKED = "tp_ads_impression_clicked";
        private const string ADS_IMPRESSION_DENIED = "tp_ads_impression_denied";
        private const string ADS_IMPRESSION_REQUESTED = "tp_ads_impression_requested";
        private const string ADS_IMPRESSION_NETWORK_ERROR = "tp_ads_network_error";


        /// <summary>
        /// Every Log method calls SendEvent on this instance, so it must be set before any of them
        /// runs.
        /// </summary>
        private readonly IAnalytics analytics;

        public AdsAnalytics(IAnalytics analytics)
        {
            // Checks the dependency once here, so the Log methods do not check it again.
            Extensions.ThrowIfNull(analytics, nameof(analytics));
            this.analytics = analytics;
        }

        public void LogGetAdsConfig(TimeSpan downloadTime, string jsonIdentifier, string jsonSource,
            string errorMsg = null)
        {
            var parameters = new List<AnalyticsParameter>();
            // Sends the duration as a millisecond double, so 1.5 seconds is logged as 1500.
            parameters.Add(new AnalyticsParameter(DOWNLOAD_TIME, downloadTime.TotalMilliseconds));
            parameters.Add(new AnalyticsParameter(JSON_IDENTIFIER, jsonIdentifier));
            parameters.Add(new AnalyticsParameter(JSON_SOURCE, jsonSource));
            // The error_msg key is left out only when errorMsg is null; an empty string is still
            // sent as a parameter.
            if (errorMsg != null)
            {
                parameters.Add(new AnalyticsParameter(ERROR_MSG, errorMsg));
            }
            this.analytics.SendEvent(ADS_CONFIG, parameters);
        }

        public void LogAdLoadRequest(AdLocation actualLocation, AdNetworkId adNetworkId, AdType adType,
            int backfillIndex, string loadRequestId)
        {
            var parameters = new List<AnalyticsParameter>
            {
                new AnalyticsParameter(LOAD_REQUEST_ID, loadRequestId),
                new AnalyticsParameter(AD_NETWORK, adNetworkId),
                new AnalyticsParameter(AD_TYPE, AdTypeConverter.AdTypeToString(adType)),
                new AnalyticsParameter(AD_LOCATION, actualLocation.Name)
            };

            // The first argument only names the event in the helper's error message; the helper
            // always adds the key tadnetwork_order.
            AddNetworkOrderParameter(ADS_REQUEST, parameters, backfillIndex);
            analytics.SendEvent(ADS_REQUEST, parameters);
        }

        public void LogAdPreLoadStarted(AdLocation actualLocation, AdType adType, string loadRequestId)
        {
            var parameters = new List<AnalyticsParameter>
            {
                new AnalyticsParameter(LOAD_REQUEST_ID, loadRequestId),
                new AnalyticsParameter(AD_TYPE, AdTypeConverter.AdTypeToString(adType)),
                new AnalyticsParameter(AD_LOCATION, actualLocation.Name)
            };

            analytics.SendEvent(ADS_LOAD_STARTED, parameters);
        }

        public void LogAdLoadCompleted(AdLocation actualLocation, AdNetworkId adNetworkId, AdType adType, bool loadCompleted,
            TimeSpan loadTime, string requestId, int backfillIndex, bool aborted)
        {
            var parameters = new List<AnalyticsParameter>
            {
                new AnalyticsParameter(AD_LOCATION, actualLocation.Name),
                new AnalyticsParameter(AD_NETWORK, adNetworkId),
                new AnalyticsParameter(AD_TYPE, AdTypeConverter.AdTypeToString(adType)),
                new AnalyticsParameter(LOAD_COMPLETED, loadCompleted),
                new AnalyticsParameter(LOAD_TIME, loadTime.TotalMilliseconds),
                new AnalyticsParameter(LOAD_REQUEST_ID, requestId),
                new AnalyticsParameter(ABORTED, aborted)
            };

            // Backfill index 0 is logged as tadnetwork_order 1, and index 2 as 3.
            AddNetworkOrderParameter(AD_NETWORK_ORDER, parameters, backfillIndex);
            analytics.SendEvent(ADS_LOAD_COMPLETED, parameters);
        }

        /// <summary>
        /// The sessionOrder, sessionLocationOrder and userOrder values go out exactly as given;
        /// only backfillIndex is shifted by the helper.
        /// </summary>
        public void LogAdImpressionAvailable(AdLocation gameLocation, AdLocation actualLocation, AdNetworkId adNetworkId, int backfillIndex,
            int sessionOrder, int sessionLocationOrder, int userOrder, AdType adType, string impressionId)
        {
            var parameters = new List<AnalyticsParameter>()
            {
                new AnalyticsParameter(AD_GAME_LOCATION, gameLocation.Name),
                new AnalyticsParameter(AD_LOCATION, actualLocation.Name),
                new AnalyticsParameter(AD_NETWORK, adNetworkId),
                new AnalyticsParameter(AD_SESSION_ORDER, sessionOrder),
                new AnalyticsParameter(AD_SESSION_LOC_ORDER, sessionLocationOrder),
                new AnalyticsParameter(AD_USER_ORDER, userOrder),
                new AnalyticsParameter(AD_TYPE, AdTypeConverter.AdTypeToString(adType)),
                new AnalyticsParameter(IMPRESSION_ID, impressionId),
            };
            AddNetworkOrderParameter(ADS_IMPRESSION_AVAILABLE, parameters, backfillIndex);
            this.analytics.SendEvent(ADS_IMPRESSION_AVAILABLE, parameters);
        }

        public void LogAdImpressionRequested(AdLocation gameLocation, AdLocation actualLocation, AdType adType, string impressionId)
        {
            var parameters = new List<AnalyticsParameter>()
            {
                new AnalyticsParameter(AD_LOCATION, actualLocation.Name),
                new AnalyticsParameter(AD_TYPE, AdTypeConverter.AdTypeToString(adType)),
                new AnalyticsParameter(IMPRESSION_ID, impressionId),
                new AnalyticsParameter(AD_GAME_LOCATION, gameLocation.Name)
            };
            analytics.SendEvent(ADS_IMPRESSION_REQUESTED, parameters);
        }

        public void LogAdImpressionNetworkError(AdLocation gameLocation, AdLocation actualLocation, AdType adType, AdNetworkId adNetworkId, int backfillIndex,
            Exception networkException, string impressionId)
        {
            var parameters = new List<AnalyticsParameter>()
            {
                new AnalyticsParameter(AD_GAME_LOCATION, gameLocation.Name),
                new AnalyticsParameter(AD_LOCATION, actualLocation.Name),
                new AnalyticsParameter(AD_TYPE, AdTypeConverter.AdTypeToString(adType)),
                new AnalyticsParameter(AD_NETWORK, adNetworkId),
                new AnalyticsParameter(IMPRESSION_ID, impressionId),
            };
            // The network order is added before the optional error code, so in the list the error
            // code comes after tadnetwork_order.
            AddNetworkOrderParameter(AD_NETWORK_ORDER, parameters, backfillIndex);

            // With a null exception the event is sent without a network_error_code parameter, not
            // with the unknown code.
            if (networkException != null)
            {
                var errorCode = UNKNOWN_ERROR_CODE;
                // The code is only taken from an AdNetworkException with a non-empty ErrorCode.
                // Any other exception type, or an empty code, keeps UNKNOWN_ERROR_CODE.
                if (networkException is AdNetworkException
                    &&
                    !string.IsNullOrEmpty(((AdNetworkException)networkException).ErrorCode))
                {
                    errorCode = ((AdNetworkException)networkException).ErrorCode;
                }

                parameters.Add(new AnalyticsParameter(NETWORK_ERROR_CODE, errorCode));
            }

            this.analytics.SendEvent(ADS_IMPRESSION_NETWORK_ERROR, parameters);
        }

        public void LogAdImpressionDenied(AdLocation gameLocation, AdLocation actualLocation, AdType adType,
            bool adAvailable, Dictionary<ShowCriterionType, bool> criteriaListResult,
            string impressionId)
        {
            var parameters = new List<AnalyticsParameter>()
            {
                new AnalyticsParameter(AD_GAME_LOCATION, gameLocation.Name),
                new AnalyticsParameter(AD_LOCATION, actualLocation.Name),
                new AnalyticsParameter(AD_TYPE, AdTypeConverter.AdTypeToString(adType)),
                new AnalyticsParameter(AD_AVAILABLE, adAvailable),
                new AnalyticsParameter(IMPRESSION_ID, impressionId)
            };

            // Each criterion result is appended after the fixed parameters. For example, {Cap:
            // false, CutOffInSeconds: true} adds cap=false and cut_off=true. A null dictionary
            // adds nothing.
            InsertCriteriaAnalyticsParameter(criteriaListResult, parameters, ANALYTIC_SHOW_CRITERIA_MAP,
                ADS_IMPRESSION_DENIED);

            this.analytics.SendEvent(ADS_IMPRESSION_DENIED, parameters);
        }

        public void LogAdLoadDenied(AdLocation actualLocation, AdType adType, bool adAvailable,
            Dictionary<LoadCriterionType, bool> criteriaListResult,
            string loadRequestId)
        {
            var parameters = new List<AnalyticsParameter>()
            {
                new AnalyticsParameter(AD_LOCATION, actualLocation.Name),
                new AnalyticsParameter(AD_TYPE, AdTypeConverter.AdTypeToString(adType)),
                new AnalyticsParameter(AD_AVAILABLE, adAvailable),
                new AnalyticsParameter(LOAD_REQUEST_ID, loadRequestId)
            };

            // Goes through the load table, so a LoadCriterionType without an entry there is logged
            // as an error and skipped while the rest are still sent.
            InsertCriteriaAnalyticsParameter(criteriaListResult, parameters, ANALYTIC_LOAD_CRITERIA_MAP,
                ADS_LOAD_DENIED);
            analytics.SendEvent(ADS_LOAD_DENIED, parameters);
        }

        public void LogAdLostImpression(AdLocation gameLocation, AdLocation actualLocation, AdType adType, string impressionId)
        {
            var parameters = new List<AnalyticsParameter>()
            {
                new AnalyticsParameter(AD_GAME_LOCATION, gameLocation.Name),
                new AnalyticsParameter(AD_LOCATION, actualLocation.Name),
                new AnalyticsParameter(AD_TYPE, AdTypeConverter.AdTypeToString(adType)),
                new AnalyticsParameter(IMPRESSION_ID, impressionId),
            };
            analytics.SendEvent(ADS_IMPRESSION_LOST, parameters);
        }

        /// <summary>
        /// The parameters come in a different order from LogAdImpressionAvailable:
        /// sessionLocationOrder comes before sessionOrder, and userOrder after adType. Callers must
        /// match these positions, because all three are ints and a swap still compiles.
        /// </summary>
        public void LogAdImpression(AdLocation gameLocation, AdLocation actualLocation, AdNetworkId adNetworkId, int backfillIndex,
            int sessionLocationOrder, int sessionOrder, AdType adType, int userOrder, string impressionId)
        {
            var parameters = new List<AnalyticsParameter>()
            {
                new AnalyticsParameter(AD_LOCATION, actualLocation.Name),
                new AnalyticsParameter(AD_GAME_LOCATION, gameLocation.Name),
                new AnalyticsParameter(AD_NETWORK, adNetworkId),
                new AnalyticsParameter(AD_SESSION_LOC_ORDER, sessionLocationOrder),
                new AnalyticsParameter(AD_SESSION_ORDER, sessionOrder),
                new AnalyticsParameter(AD_TYPE, AdTypeConverter.AdTypeToString(adType)),
                new AnalyticsParameter(AD_USER_ORDER, userOrder),
                new AnalyticsParameter(IMPRESSION_ID, impressionId)
            };
            // Backfill index 0 becomes tadnetwork_order 1. The constant passed first only appears
            // in the helper's error message.
            AddNetworkOrderParameter(ADS_IMPRESSION, parameters, backfillIndex);

            analytics.SendEvent(ADS_IMPRESSION, parameters);
        }

        public void LogAdImpressionClicked(AdLocation gameLocation, AdLocation actualLocation, int backfillIndex, AdType adType,
            AdNetworkId adNetworkId, string impressionId)
        {
            var parameters = new List<AnalyticsParameter>()
            {
                new AnalyticsParameter(AD_GAME_LOCATION, gameLocation.Name),
                new AnalyticsParameter(AD_LOCATION, actualLocation.Name),
                new AnalyticsParameter(AD_TYPE, AdTypeConverter.AdTypeToString(adType)),
                new AnalyticsParameter(AD_NETWORK, adNetworkId),
                new AnalyticsParameter(IMPRESSION_ID, impressionId),
            };
            // Appended after the impression id, so the clicked event carries the same one-based
            // network order as the impression and completed events.
            AddNetworkOrderParameter(AD_NETWORK_ORDER, parameters, backfillIndex);

            analytics.SendEvent(ADS_IMPRESSION_CLICKED, parameters);
        }

        public void LogAdImpressionCompleted(AdLocation gameLocation, AdLocation actualLocation, AdNetworkId networkId, AdType adType,
            bool completed, int backfillIndex, string impressionId)
        {
            var parameters = new List<AnalyticsParameter>()
            {
                new AnalyticsParameter(AD_GAME_LOCATION, gameLocation.Name),
                new AnalyticsParameter(AD_LOCATION, actualLocation.Name),
                new AnalyticsParameter(AD_NETWORK, networkId),
                new AnalyticsParameter(COMPLETE, completed),
                new AnalyticsParameter(IMPRESSION_ID, impressionId),
                new AnalyticsParameter(AD_TYPE, AdTypeConverter.AdTypeToString(adType)),
            };

            // The event is sent whether or not completed is true; the flag itself goes out as the
            // complete parameter.
            AddNetworkOrderParameter(AD_NETWORK_ORDER, parameters, backfillIndex);
            analytics.SendEvent(ADS_IMPRESSION_COMPLETED, parameters);
        }

        /// <summary>
        /// Shared by every event that has a backfill index. analyticEvent is only used to name the
        /// event in the error text, and the parameter key is always AD_NETWORK_ORDER.
        /// </summary>
        private void AddNetworkOrderParameter(string analyticEvent, ICollection<AnalyticsParameter> eventParameters,
            int backfillIndex)
        {
            // Turns the zero-based backfill index into the one-based order that analytics expects:
            // index 0 becomes 1, and index 4 becomes 5.
            var order = backfillIndex + 1;
            // An index of -1 or below gives an order of 0 or less. This is logged as an error, but
            // the event is not blocked.
            if (order <= 0)
            {
                this.LogError("Parameter {0} is 1 based. However, in {1} we are logging with {2}.",
                    AD_NETWORK_ORDER, analyticEvent, order);
            }
            // The value is added even when it is out of range, so an index of -1 is still sent as
            // tadnetwork_order 0 after the error log.
            eventParameters.Add(new AnalyticsParameter(AD_NETWORK_ORDER, order));
        }

        /// <summary>
        /// Inserts an analytics parameter for each criterion checked in <paramref name="criteriaListResult"/>.
        /// </summary>
        /// <param name="criteriaListResult">Dictionary of criterion types mapped to whether they passed or not.</param>
        /// <param name="eventParameters">Parameters list to append the analytics parameters to</param>
        /// <param name="criteriaMap">Used to lookup the appropriate analytics parameter key for a criterion</param>
        /// <param name="eventName">Name of the event being logged, used when logging errors</param>
        /// <typeparam name="TCriterionType">Criterion type. Must work with both <see cref="LoadCriterionType"/>
        /// and  <see cref="ShowCriterionType"/> </typeparam>
        private void InsertCriteriaAnalyticsParameter<TCriterionType>(
            Dictionary<TCriterionType /* criterion type */, bool /* criterion result */> criteriaListResult,
            ICollection<AnalyticsParameter> eventParameters,
            Dictionary<TCriterionType, string> criteriaMap, string eventName)
        {
            // A null result dictionary means no criteria were checked. The event is still sent
            // with only its fixed parameters.
            if (criteriaListResult == null)
            {
                return;
            }

            foreach (var criterion in criteriaListResult)
            {
                var criterionType = criterion.Key;
                var criterionResult = criterion.Value;

                string analyticKeyName;
                // Parameters are added in the dictionary's enumeration order. A type with no key
                // in criteriaMap is reported with its event name and result, and the loop goes on
                // to the next criterion.
                if (!criteriaMap.TryGetValue(criterionType, out analyticKeyName))
                {
                    this.LogError("[{0}]: AdsAnalytics is missing an analytic parameter for {1}! Criterion result was {2}"
                        .FormatInvariant(eventName, criterionType, criterionResult));
                    continue;
                }

                // The raw pass/fail boolean is the value, so a failed Cap criterion is sent as
                // cap=false.
                eventParameters.Add(new AnalyticsParameter(analyticKeyName, criterionResult));
            }
        }
    }
}
