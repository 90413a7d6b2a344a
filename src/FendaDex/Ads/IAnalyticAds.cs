using System;
using System.Collections.Generic;
using FendaDex.Ads.Mediation;

namespace FendaDex.Ads
{
    /// <summary>
    /// You can send analytics data using this interface
    /// this class checks for the correct event format and
    /// sends to the analytics provider.
    /// Specify AdLocation.GLOBAL in the first location parameter,
    /// if you need to log a request for an ad type not bound to
    /// a specific location.
    /// </summary>
    interface IAnalyticAds
    {
        /// <summary>
        /// Called after the start up procedure is completed
        /// </summary>
        void LogGetAdsConfig(TimeSpan downloadTime, string jsonIdentifier, string jsonSource, string errorMsg = null);

        /// <summary>
        /// Logs the moment the request for an ad was sent to ad network adapter
        /// </summary>
        /// <param name="adLocation">The location represents the scenario in the game.</param>
        /// <param name="adNetworkId">The identification of the ad network that will be used to load the ad</param>
        /// <param name="adType">The type of ad is being loaded (banner, interstitial, rewarded, rewardedInterstitial)</param>
        /// <param name="backfillIndex">The index of networks that haven't been requested for the current scenario</param>
        /// <param name="loadRequestId">The load request identifier</param>
        void LogAdLoadRequest(AdLocation adLocation, AdNetworkId adNetworkId, AdType adType, int backfillIndex, string loadRequestId);

        /// <summary>
        /// Logs the ad preload started.
        /// </summary>
        /// <param name="adLocation">The location represents the scenario in the game.</param>
        /// <param name="adType">The type of ad is being loaded (banner, interstitial, rewarded, rewardedInterstitial)</param>
        /// <param name="loadRequestId">The load request identifier</param>
        void LogAdPreLoadStarted(AdLocation adLocation, AdType adType, string loadRequestId);

        /// <summary>
        /// Logs the moment when the load request process finished
        /// </summary>
        /// <param name="adLocation">The location represents the scenario in the game.></param>
        /// <param name="adNetworkId">The identification of the ad network that will be used to load the ad</param>
        /// <param name="adType">The type of ad is being loaded (banner, interstitial, rewarded, rewardedInterstitial)</param>
        /// <param name="loadCompleted">The loading of the ad state [true/false]</param>
        /// <param name="loadTime">The loading spent time</param>
        /// <param name="loadRequestId">The load request identifier</param>
        void LogAdLoadCompleted(AdLocation adLocation, AdNetworkId adNetworkId, AdType adType, bool loadCompleted, TimeSpan loadTime, string loadRequestId);

        /// <summary>
        /// Logs the ad impression available.
        /// </summary>
        /// <param name="adLocation">The location represents the scenario in the game.</param>
        /// <param name="adNetworkId">The identification of the ad network that will be used to load the ad</param>
        /// <param name="backfillIndex">The index of networks that haven't been requested for the current scenario</param>
        /// <param name="sessionOrder">The game session identifier</param>
        /// <param name="sessionLocationOrder">The identification of locations impression along the game session</param>
        /// <param name="adType">The type of ad is being loaded (banner, interstitial, rewarded, rewardedInterstitial)</param>
        /// <param name="impressionId">The impression identifier</param>
        /// <param name="userOrder">The identification of users' locations impression</param>
        void LogAdImpressionAvailable(AdLocation adLocation, AdNetworkId adNetworkId, int backfillIndex, int sessionOrder, int sessionLocationOrder, AdType adType, string impressionId, int userOrder);

        /// <summary>
        /// Logs the ad impression lost happening as a consequence of the criteria list evaluation
        /// </summary>
        /// <param name="adGameLocation">The location is the scenario in the game will be presented the ad</param>
        /// <param name="adLocation">The location represents the scenario in the game.</param>
        /// <param name="adType">The type of ad is being loaded (banner, interstitial, rewarded, rewardedInterstitial)</param>
        /// <param name="adAvailable">True if a preloaded ad is available</param>
        /// <param name="criteriaListResult">The result of criteria list used to evaluate if an ad can be showed on the scenario</param>
        /// <param name="impressionId">Impression identifier.</param>
        void LogAdLostImpression(AdLocation adGameLocation, AdLocation adLocation, AdType adType, bool adAvailable, Dictionary<ShowCriterionType, bool> criteriaListResult, string impressionId);

        /// <summary>
        /// The adapter denied an attempt to show an ad, it might happen because some invalid request format.
        /// </summary>
        /// <param name="adLocation">The location represents the scenario in the game.</param>
        /// <param name="adType">The type of ad is being loaded (banner, interstitial, rewarded, rewardedInterstitial)</param>
        /// <param name="adAvailable">True if a preloaded ad is available</param>
        /// <param name="criteriaListResult">The result of criteria list used to evaluate if an ad can be showed on the scenario</param>
        /// <param name="impressionId">Impression identifier.</param>
        void LogAdImpressionDenied(AdLocation adLocation, AdType adType, bool adAvailable, Dictionary<ShowCriterionType, bool> criteriaListResult, string impressionId);

        /// <summary>
        /// Logs the ad impression requested.
        /// </summary>
        /// <param name="adGameLocation">The location is the scenario in the game will be presented the ad</param>
        /// <param name="adLocation">The location represents the scenario in the game.</param>
        /// <param name="adType">The type of ad is being loaded (banner, interstitial, rewarded, rewardedInterstitial)</param>
        /// <param name="impressionId">Impression identifier.</param>
        void LogAdImpressionRequested(AdLocation adGameLocation, AdLocation adLocation, AdType adType, string impressionId);

        /// <summary>
        /// Logs the ad impression network error.
        /// </summary>
        /// <param name="adLocation">The location represents the scenario in the game.</param>
        /// <param name="adType">The type of ad is being loaded (banner, interstitial, rewarded, rewardedInterstitial)</param>
        /// <param name="networkException">The network exception that was thrown by the ad network</param>
        /// <param name="impressionId">Impression identifier.</param>
        void LogAdImpressionNetworkError(AdLocation adLocation, AdType adType, Exception networkException, string impressionId);

        /// <summary>
        /// Logs the moment when an ad is shown
        /// </summary>
        /// <param name="adLocation">The location represents the scenario in the game</param>
        /// <param name="adNetworkId">The identification of the ad network that will be used to load the ad</param>
        /// <param name="backfillIndex">The index of networks that haven't been requested for the current scenario</param>
        /// <param name="sessionLocationOrder">The identification of users' locations events</param>
        /// <param name="sessionOrder">The game session identifier</param>
        /// <param name="adType">The type of ad is being loaded (banner, interstitial, rewarded, rewardedInterstitial)</param>
        /// <param name="userOrder">The identification of users' locations events.</param>
        /// <param name="adGameLocation">The location is the scenario in the game will be presented the ad</param>
        /// <param name="impressionId">The impression identifier</param>
        void LogAdImpression(AdLocation adLocation, AdNetworkId adNetworkId, int backfillIndex, int sessionLocationOrder, int sessionOrder, AdType adType, int userOrder, string impressionId, AdLocation? adGameLocation = null);

        /// <summary>
        /// Logs the moment when the ad was clicked.
        /// </summary>
        /// <param name="adLocation">The location represents the scenario in the game.</param>
        /// <param name="adType">The type of ad is being loaded (banner, interstitial, rewarded, rewardedInterstitial)</param>
        /// <param name="impressionId">Impression identifier.</param>
        /// <param name="adNetworkId">The identification of the ad network that will be used to load the ad</param>
        void LogAdImpressionClicked(AdLocation adLocation, AdType adType, AdNetworkId adNetworkId, string impressionId);

        /// <summary>
        /// Logs the moment when the ad was completed
        /// </summary>
        /// <param name="completed">The watching the ad state [true/false]</param>
        /// <param name="impressionId">Impression identifier.</param>
        void LogAdImpressionCompleted(bool completed, string impressionId);
    }
}
