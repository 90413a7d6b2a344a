/*
 * Decides whether an interstitial ad may be shown at a requested location and, if so, shows it
 * through the network the preload manager picks. Init builds show and load criteria from the
 * config and hands the networks and load criteria to the preload manager. The preload manager's
 * availability events are forwarded to this class's listeners. ShowAd maps the game location to a
 * configured one and checks every show criterion before asking the network to show. When the show
 * ends, succeeded or failed, the click handler is removed, the caller's callback runs and the
 * preload manager is asked to reload that location. Init must run before HasAvailableAd or ShowAd
 * do anything, and after Shutdown both act as if no ad exists.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using FendaDex.Ads.AdInterstitial;
using FendaDex.Ads.Common;
using FendaDex.Ads.Config;
using FendaDex.Ads.Mediation.Criteria;
using FendaDex.Ads.Mediation.Info;
using FendaDex.Ads.Mediation.Loading;
using FendaDex.Ads.Networks;

namespace FendaDex.Ads.Mediation
{
    /// <summary>
    /// Mediator responsible for the management of interstitial ads.
    /// </summary>
    internal class InterstitialMediator : IInterstitialMediator
    {
        /// <summary>
        /// Fixed ad type tagged on every preload, show-record and analytics call made here.
        /// </summary>
        private const AdType AD_TYPE = AdType.Interstitial;

        public event EventHandler<AdAvailabilityChangedEventArgs> AdAvailabilityChanged;

        private readonly IPreLoadManager<IInterstitialNetwork> preLoadManager;
        private readonly IMediatorInfoState sharedMediatorInfoState;
        private readonly IInterstitialCriteriaFactory criteriaFactory;
        private readonly IAdsAnalytics analytics;

        /// <summary>
        /// Built in Init from the config; every entry is checked before each show.
        /// </summary>
        private IList<IShowAdCriterion> showAdCriteria;
        /// <summary>
        /// Holds the click handler of the current show so FinishAdRequest can remove the very
        /// delegate that was added; a later ShowAd replaces it.
        /// </summary>
        private EventHandler OnAdClicked;
        private AdTypeMediationConfig config;

        /// <summary>
        /// False before Init and after Shutdown; HasAvailableAd and ShowAd check it first.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Create instance of <see cref="InterstitialMediator" />.
        /// </summary>
        /// <param name="preLoadManager">The preload manager.</param>
        /// <param name="sharedMediatorInfoState">Show records in current state or lifetime.</param>
        /// <param name="criteriaFactory">The criteria factory to create criteria.</param>
        /// <param name="analytics">The analytics.</param>
        public InterstitialMediator
        (
            [NotNull] IPreLoadManager<IInterstitialNetwork> preLoadManager,
            [NotNull] IMediatorInfoState sharedMediatorInfoState,
            [NotNull] IInterstitialCriteriaFactory criteriaFactory,
            [NotNull] IAdsAnalytics analytics
        )
        {
            criteriaFactory.ThrowIfNull(nameof(criteriaFactory));
            preLoadManager.ThrowIfNull("loadManager");
            sharedMediatorInfoState.ThrowIfNull(nameof(sharedMediatorInfoState));
            analytics.ThrowIfNull(nameof(analytics));

            this.preLoadManager = preLoadManager;
            this.sharedMediatorInfoState = sharedMediatorInfoState;
            this.criteriaFactory = criteriaFactory;
            this.analytics = analytics;
        }

        /// <inheritdoc />
        public void Init(
            AdTypeMediationConfig config,
            ICollection<IInterstitialNetwork> adNetworks
        )
        {
            config.ThrowIfNull(nameof(config));

            this.config = config;
            showAdCriteria = criteriaFactory.CreateShowCriteria(config);
            var loadAdCriteria = criteriaFactory.CreateLoadCriteria(config);

            // Subscribed before preLoadManager.Init so availability changes raised during that
            // call already reach listeners.
            preLoadManager.AvailabilityChanged += OnAdAvailabilityChanged;
            preLoadManager.Init(AD_TYPE, config, adNetworks, loadAdCriteria);

            initialized = true;
        }

        /// <inheritdoc />
        public bool HasAvailableAd(AdLocation actualLocation)
        {
            if (!initialized)
            {
                return false;
            }

            // Only availability is asked here; show criteria are not checked, so true does not
            // promise that ShowAd will show.
            return preLoadManager.TryGetNetworkWithAvailableAd(actualLocation, out _, out _);
        }

        /// <inheritdoc />
        public void Shutdown()
        {
            // Cleared first so calls arriving while shutdown runs are turned away.
            initialized = false;

            preLoadManager.Shutdown();
            preLoadManager.AvailabilityChanged -= OnAdAvailabilityChanged;
        }

        /// <inheritdoc />
        public void ShowAd(AdLocation gameLocation, Action whenClosed)
        {
            if (!initialized)
            {
                // Not initialized: the caller's continuation still runs, so a waiting flow resumes
                // without an ad.
                whenClosed?.Invoke();
                return;
            }

            // Unconfigured locations fall back to AdLocation.Default, whose networks are then
            // used.
            AdLocation actualLocation = GetActualLocation(gameLocation);

            // Asked before the criteria so a denied impression can still record whether an ad was
            // ready.
            bool hasAvailableAd = preLoadManager.TryGetNetworkWithAvailableAd
                (actualLocation, out int backfillIndex, out IInterstitialNetwork networkSelected);
            // One id for this attempt, shared by every analytics event it produces.
            string impressionId = SyriVik.GenerateUniqueString();
            // Criteria are checked ahead of availability, so if both fail the attempt is logged as
            // denied rather than lost.
            if (!IsCriteriaSatisfied(gameLocation, actualLocation, out Dictionary<ShowCriterionType, bool> criterionListResult))
            {
                analytics.LogAdImpressionDenied
                    (gameLocation, actualLocation, AD_TYPE, hasAvailableAd, criterionListResult, impressionId);
                whenClosed?.Invoke();
                return;
            }

            if (!hasAvailableAd)
            {
                // Criteria passed but no network had an ad ready, so this counts as a lost
                // impression.
                analytics.LogAdLostImpression(gameLocation, actualLocation, AD_TYPE, impressionId);
                whenClosed?.Invoke();
                return;
            }

            // Registered before showing so a click during the show is logged.
            RegisterNetworkEvents(gameLocation, actualLocation, backfillIndex, impressionId, networkSelected);

            try
            {
                // On success the show is recorded in the shared state before completion is logged,
                // so later criteria checks see the new count; Finally runs after success or
                // failure to unwind the request.
                networkSelected.ShowAd(actualLocation)
                    .Then(() =>
                    {
                        sharedMediatorInfoState.UpdateAdShowInfo(AD_TYPE, gameLocation);
                        analytics.LogAdImpressionCompleted
                            (gameLocation, actualLocation, networkSelected.NetworkId, AD_TYPE, true, backfillIndex, impressionId);
                    })
                    .Catch(error => HandleError(gameLocation, actualLocation, networkSelected.NetworkId, backfillIndex, impressionId, error))
                    .Finally(() => FinishAdRequest(whenClosed, networkSelected, actualLocation));
            }
            catch (Exception e)
            {
                // A synchronous throw from ShowAd skips the promise chain, so the same error and
                // cleanup steps run here.
                HandleError(gameLocation, actualLocation, networkSelected.NetworkId, backfillIndex, impressionId, e);
                FinishAdRequest(whenClosed, networkSelected, actualLocation);
            }

            // Runs right after the show is started, without waiting for it to end, so the
            // impression is logged even if the ad later fails.
            LogAnalyticAdImpression(gameLocation, actualLocation, networkSelected, backfillIndex, impressionId);
        }

        /// <summary>
        /// Takes the click handler off before the caller's callback runs, then schedules a reload
        /// of the location on the network just used.
        /// </summary>
        private void FinishAdRequest(Action whenClosed, INetwork networkSelected, AdLocation actualLocation)
        {
            UnregisterNetworkEvents(networkSelected);
            whenClosed?.Invoke();
            preLoadManager.ScheduleLoadAffectedLocation(actualLocation, networkSelected);
        }

        private void HandleError(AdLocation gameLocation, AdLocation actualLocation,
            AdNetworkId adNetworkId, int backfillIndex, string impressionId, Exception error)
        {
            this.LogError(error.Message);
            analytics.LogAdImpressionNetworkError
                (gameLocation, actualLocation, AD_TYPE, adNetworkId, backfillIndex, error, impressionId);
        }

        /// <summary>
        /// The click lambda captures this attempt's locations, backfill index and id, so every
        /// click is logged against this impression.
        /// </summary>
        private void RegisterNetworkEvents
        (
            AdLocation gameLocation,
            AdLocation adLocation,
            int backfillIndex,
            string impressionId,
            INetwork networkSelected
        )
        {
            OnAdClicked = (sender, e) =>
            {
                analytics.LogAdImpressionClicked
                    (gameLocation, adLocation, backfillIndex, AD_TYPE, networkSelected.NetworkId, impressionId);
            };
            networkSelected.AdClicked += OnAdClicked;
        }

        private void UnregisterNetworkEvents(INetwork networkSelected)
        {
            networkSelected.AdClicked -= OnAdClicked;
        }

        private void LogAnalyticAdImpression
            (AdLocation gameLocation, AdLocation location, INetwork networkSelected, int backfillIndex, string impressionId)
        {
            // Counts come from the shared state: the per-game-location session count, the
            // type-wide session count (passed as adCountDaily) and the lifetime count.
            int adCountInSession = sharedMediatorInfoState.GetAdsCountInSession(AD_TYPE, gameLocation);
            int adCountDaily = sharedMediatorInfoState.GetAdsCountInSession(AD_TYPE);
            int adCountInLife = sharedMediatorInfoState.GetAdsCountInLifetime(AD_TYPE);
            analytics.LogAdImpression
            (
                gameLocation,
                location,
                networkSelected.NetworkId,
                backfillIndex,
                adCountInSession,
                adCountDaily,
                AD_TYPE,
                adCountInLife,
                impressionId
            );
        }

        /// <summary>
        /// Determines whether all show ad criteria is satisfied.
        /// </summary>
        /// <returns><c>true</c> if all show criteria can satisfied; otherwise, <c>false</c>.</returns>
        /// <param name="gameLocation">Game location.</param>
        /// <param name="actualLocation">Actual location.</param>
        /// <param name="criterionListResult">The result list of all criteria.</param>
        /// <returns><c>true</c> if all show criteria is satisfied otherwise, <c>false</c>.</returns>
        private bool IsCriteriaSatisfied
            (AdLocation gameLocation, AdLocation actualLocation, out Dictionary<ShowCriterionType, bool> criterionListResult)
        {
            // Every criterion is evaluated, with no early exit, so the result map sent to
            // analytics is complete; an empty criteria list yields true.
            criterionListResult = new Dictionary<ShowCriterionType, bool>();
            bool satisfied = true;
            foreach (IShowAdCriterion criterion in showAdCriteria)
            {
                bool canShow = false;
                try
                {
                    canShow = criterion.CanShowAd(gameLocation, actualLocation, sharedMediatorInfoState);
                }
                catch (Exception e)
                {
                    // A criterion that throws is logged and counts as failing, since canShow stays
                    // false.
                    this.LogError("Checking criterion {0} caused an exception with the following message: {1}",
                        criterion.Type, e.Message);
                }

                // Add throws if two criteria share a Type.
                criterionListResult.Add(criterion.Type, canShow);
                satisfied &= canShow;
            }

            return satisfied;
        }

        private AdLocation GetActualLocation(AdLocation gameLocation)
        {
            AdLocation actualLocation = gameLocation;
            // A location missing from LocationsConfig is shown through AdLocation.Default's setup,
            // while analytics still receive the original game location.
            if (!config.LocationsConfig.ContainsKey(gameLocation))
            {
                this.Log("No ad network configured for location {0}. Using default instead.", gameLocation.Name);
                actualLocation = AdLocation.Default;
            }

            return actualLocation;
        }

        private void OnAdAvailabilityChanged(object sender, AdAvailabilityChangedEventArgs args)
        {
            // Forwarded with the preload manager's sender unchanged.
            AdAvailabilityChanged?.Invoke(sender, args);
        }
    }
}
