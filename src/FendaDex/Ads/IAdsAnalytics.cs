/*
 * Analytics events for the ad pipeline: config fetch, load requests, preload starts and load
 * results, then the impression path through requests, availability, denials, network errors,
 * shows, clicks and completion. Load events share a loadRequestId and impression events share an
 * impressionId, so the steps of one load or one impression can be joined. Impression events carry
 * both a game location and an actual location.
 */
using System;
using System.Collections.Generic;

namespace FendaDex.Ads
{
    internal interface IAdsAnalytics
    {
        /// <summary>
        /// errorMsg is optional and defaults to null; downloadTime records how long the config
        /// fetch took.
        /// </summary>
        void LogGetAdsConfig(TimeSpan downloadTime, string jsonIdentifier, string jsonSource,
            string errorMsg = null);

        void LogAdLoadRequest(AdLocation actualLocation, AdNetworkId adNetworkId,
            AdType adType, int backfillIndex, string loadRequestId);

        void LogAdPreLoadStarted(AdLocation actualLocation, AdType adType, string loadRequestId);

        /// <summary>
        /// loadCompleted and aborted are separate flags, matching the success and aborted arguments
        /// of NetworkLoadCompletedCallback.
        /// </summary>
        void LogAdLoadCompleted(AdLocation actualLocation, AdNetworkId adNetworkId,
            AdType adType, bool loadCompleted, TimeSpan loadTime, string loadRequestId,
            int backfillIndex, bool aborted);

        void LogAdImpressionAvailable(AdLocation gameLocation, AdLocation actualLocation,
            AdNetworkId adNetworkId, int backfillIndex, int sessionOrder,
            int sessionLocationOrder, int userOrder, AdType adType, string impressionId);

        void LogAdLostImpression(AdLocation gameLocation, AdLocation actualLocation,
            AdType adType, string impressionId);

        /// <summary>
        /// criteriaListResult maps each show criterion type to its bool result, so the log shows
        /// which criteria passed or failed; the type is qualified with Mediation because this file
        /// imports only System namespaces.
        /// </summary>
        void LogAdImpressionDenied(
            AdLocation gameLocation,
            AdLocation actualLocation,
            AdType adType,
            bool adAvailable,
            Dictionary<Mediation.ShowCriterionType, bool> criteriaListResult,
            string impressionId);

        /// <summary>
        /// Load denials use LoadCriterionType keys instead, which has only GameCriteria and Cap.
        /// </summary>
        void LogAdLoadDenied(AdLocation actualLocation, AdType adType, bool adAvailable,
            Dictionary<LoadCriterionType, bool> criteriaListResult, string loadRequestId);

        void LogAdImpressionRequested(AdLocation gameLocation, AdLocation actualLocation,
            AdType adType, string impressionId);

        void LogAdImpressionNetworkError(AdLocation gameLocation, AdLocation actualLocation,
            AdType adType, AdNetworkId adNetworkId, int backfillIndex,
            Exception networkException, string impressionId);

        /// <summary>
        /// Here sessionLocationOrder comes before sessionOrder and adType sits before userOrder,
        /// the reverse of LogAdImpressionAvailable, so callers should match these int arguments by
        /// name.
        /// </summary>
        void LogAdImpression(AdLocation adGameLocation, AdLocation actualLocation,
            AdNetworkId adNetworkId, int backfillIndex, int sessionLocationOrder,
            int sessionOrder, AdType adType, int userOrder, string impressionId);

        void LogAdImpressionClicked(AdLocation gameLocation, AdLocation actualLocation,
            int backfillIndex, AdType adType, AdNetworkId adNetworkId, string impressionId);

        void LogAdImpressionCompleted(AdLocation gameLocation, AdLocation actualLocation,
            AdNetworkId adNetworkId, AdType adType, bool completed, int backfillIndex, string impressionId);
    }
}
