/*
 * Manages rewarded ad requests: a caller asks for an ad at a game location and gets a request
 * object. That request turns ready when both a preloaded ad and the show criteria allow it, or
 * invalidated when either does not. Requests are kept one per actual location and are re-evaluated
 * on availability changes for their location, or when a timer set from criterion expiries fires.
 * When a ready request asks to be shown, the chosen network shows the ad; AdRewarded marks a
 * reward and AdClosed reports it to the caller, after which that location is scheduled for reload.
 * Init must precede requests, and Shutdown stops timers and shuts every open request down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using RSG;
using FendaDex.Ads.AdRewarded;
using FendaDex.Ads.Common;
using FendaDex.Ads.Config;
using FendaDex.Ads.Mediation.Criteria;
using FendaDex.Ads.Mediation.Info;
using FendaDex.Ads.Mediation.Loading;
using FendaDex.Ads.Networks;
using UnityEngine;

namespace FendaDex.Ads.Mediation
{
    /// <summary>
    /// Mediator for rewarded ads
    /// </summary>
    internal class RewardedMediator : IRewardedMediator
    {
        private const AdType AD_TYPE = AdType.Rewarded;
        /// <summary>
        /// Seconds until a re-check when a criterion throws.
        /// </summary>
        private const int DEFAULT_RETRY_TIME = 5;

        private readonly IPreLoadManager<IRewardedNetwork> preLoadManager;
        private readonly IMediatorInfoState sharedMediatorInfoState;
        private readonly IRewardedCriteriaFactory criteriaFactory;
        private readonly IAdsAnalytics analytics;
        private readonly ITimerFactory timerFactory;

        private AdTypeMediationConfig config;
        /// <summary>
        /// Criteria that can also say when their answer may change; their expiries set the re-check
        /// timers.
        /// </summary>
        private IList<IExpirableShowAdCriterion> showAdCriteria;

        /// <summary>
        /// One open request per actual location; a new request for a taken location shuts the old
        /// one down.
        /// </summary>
        private readonly Dictionary<AdLocation, RewardedAdRequest> requestsByLocation;
        /// <summary>
        /// Re-check timers keyed by the request's ImpressionId, at most one per request.
        /// </summary>
        private readonly Dictionary<string, ITimer> timerByRequestId;
        private readonly List<AdLocation> pendingRewardLocations;

        /// <summary>
        /// Null until Init; keyed by NetworkId so the id stored on a ready request finds its
        /// network.
        /// </summary>
        private Dictionary<AdNetworkId, IRewardedNetwork> registeredNetworks;

        private bool initialized;
        /// <summary>
        /// Set by AdRewarded, then read and reset by AdClosed, so the reward is only reported when
        /// the ad closes.
        /// </summary>
        private bool giveReward;
        /// <summary>
        /// Set for each show in ShowAdRequested and invoked by OnAdClosed; being a single field, it
        /// serves one show at a time.
        /// </summary>
        private Action<bool> postAdEndedCallback;
        /// <summary>
        /// Kept so UnregisterNetworksCallbacks can remove the exact click delegate that was added.
        /// </summary>
        private EventHandler OnAdClicked;

        /// <summary>
        /// Create instance of <see cref="RewardedMediator" />
        /// </summary>
        /// <param name="preLoadManager">The preload manager.</param>
        /// <param name="sharedMediatorInfoState">Show records in current state or lifetime.</param>
        /// <param name="criteriaFactory">The criteria factory to create criteria.</param>
        /// <param name="analytics">The analytics.</param>
        public RewardedMediator
        (
            [NotNull] IPreLoadManager<IRewardedNetwork> preLoadManager,
            [NotNull] IMediatorInfoState sharedMediatorInfoState,
            [NotNull] IRewardedCriteriaFactory criteriaFactory,
            [NotNull] IAdsAnalytics analytics,
            [NotNull] ITimerFactory timerFactory
        )
        {
            timerFactory.ThrowIfNull(nameof(timerFactory));
            criteriaFactory.ThrowIfNull(nameof(criteriaFactory));
            preLoadManager.ThrowIfNull(nameof(preLoadManager));
            sharedMediatorInfoState.ThrowIfNull(nameof(sharedMediatorInfoState));
            analytics.ThrowIfNull(nameof(analytics));

            this.preLoadManager = preLoadManager;
            this.sharedMediatorInfoState = sharedMediatorInfoState;
            this.criteriaFactory = criteriaFactory;
            this.analytics = analytics;
            this.timerFactory = timerFactory;

            requestsByLocation = new Dictionary<AdLocation, RewardedAdRequest>();
            timerByRequestId = new Dictionary<string, ITimer>();

            giveReward = false;
        }

        #region IRewardedMediator implementation

        /// <inheritdoc />
        public ICollection<IRewardedNetwork> AdNetworks => registeredNetworks?.Values;

        /// <inheritdoc />
        public void Init(
            [NotNull] AdTypeMediationConfig config,
            [NotNull] ICollection<IRewardedNetwork> adNetworks
        )
        {
            config.ThrowIfNull(nameof(config));
            adNetworks.ThrowIfNull(nameof(adNetworks));

            showAdCriteria = criteriaFactory.CreateShowCriteria(config);
            var loadAdCriteria = criteriaFactory.CreateLoadCriteria(config);
            this.config = config;
            // ToDictionary throws if two networks share a NetworkId.
            registeredNetworks = adNetworks.ToDictionary(network => network.NetworkId);

            preLoadManager.Init(AD_TYPE, config, adNetworks, loadAdCriteria);
            // Availability changes drive re-evaluation of open requests in AdAvailabilityChanged.
            preLoadManager.AvailabilityChanged += AdAvailabilityChanged;

            initialized = true;
        }

        /// <inheritdoc />
        public void Shutdown()
        {
            // Cleared first so requests made while shutdown runs get the placeholder request.
            initialized = false;

            preLoadManager.Shutdown();
            preLoadManager.AvailabilityChanged -= AdAvailabilityChanged;

            // Iterating a copy keeps the loop valid even if shutting a request down ends up
            // removing it from requestsByLocation.
            var requests = new List<RewardedAdRequest>(requestsByLocation.Values);
            foreach (RewardedAdRequest request in requests)
            {
                UnregisterCallbacks(request);
                RemoveRequestTimer(request);
                request.Shutdown();
            }

            // Timers were already stopped per request above; clearing both maps drops whatever
            // entries remain.
            timerByRequestId.Clear();
            requestsByLocation.Clear();
        }

        /// <inheritdoc />
        public IRewardedAdRequest GetRewardedAdRequest
        (
            AdLocation gameLocation,
            Action<IRewardedObject> whenReady,
            Action whenInvalidated,
            Action whenFinished
        )
        {
            if (!initialized)
            {
                // Not initialized: a shared placeholder request is returned, and none of the
                // passed callbacks are kept.
                return RewardedAdRequest.DummyAdRequest;
            }

            // Example: game locations Shop and Chest, both missing from LocationsConfig, both map
            // to AdLocation.Default, so they share one slot and a request for Chest replaces an
            // open one for Shop.
            AdLocation actualLocation = GetActualLocation(gameLocation);
            if (requestsByLocation.TryGetValue(actualLocation, out RewardedAdRequest oldRequest))
            {
                this.LogError(
                    "{0} / {1} already has a request. " +
                    "Make sure to cancel before submitting another request. Old request with {2} / {3}.",
                    gameLocation,
                    actualLocation,
                    oldRequest.GameLocation,
                    oldRequest.ActualLocation);
                // The old request is shut down but stays in the map until the new one overwrites
                // its slot below.
                oldRequest.Shutdown();
            }

            // Declaring the variable before assigning it lets the callback remove this very request.
            RewardedAdRequest request = null;
            request = new RewardedAdRequest
            (
                gameLocation,
                actualLocation,
                whenReady,
                whenInvalidated,
                () =>
                {
                    // Finishing frees the slot and unsubscribes the request before the caller's
                    // finish callback runs.
                    RemoveRequest(request);
                    whenFinished?.Invoke();
                }
            );

            requestsByLocation[actualLocation] = request;
            // Showing is driven by the request, which raises this event when the caller asks to
            // show the ready ad.
            request.ShowAdRequestedEvent += ShowAdRequested;

            // Logged before the first evaluation so the requested event precedes any available or
            // denied event for this id.
            analytics.LogAdImpressionRequested(gameLocation, request.ActualLocation, AD_TYPE, request.ImpressionId);
            ProcessRequest(request);
            return request;
        }

        #endregion

        /// <summary>
        /// Re-evaluates a request by asking for a preloaded ad and checking the criteria, re-arms
        /// the criteria timer, then moves the request to Ready or Invalidated. It runs on creation,
        /// on timer expiry and on availability changes.
        /// </summary>
        private void ProcessRequest(RewardedAdRequest request)
        {
            AdLocation actualLocation = request.ActualLocation;
            AdLocation gameLocation = request.GameLocation;

            bool hasAvailableAd = preLoadManager.TryGetNetworkWithAvailableAd
                (actualLocation, out int backfillIndex, out IRewardedNetwork networkSelected);
            bool canShowAd = IsCriteriaSatisfied
                (gameLocation, actualLocation, out Dictionary<ShowCriterionType, bool> criterionListResult, out TimeSpan? expireCriterionTime);
            // Armed before the state change, so a ready request is re-checked when a passing
            // criterion may expire and a failing one when it may pass.
            StartRequestCriterionTimer(request, expireCriterionTime);

            string impressionId = request.ImpressionId;
            // If both pass but CanChangeToReady refuses, neither branch runs and the state is left
            // as is.
            if (hasAvailableAd && canShowAd && request.CanChangeToReady())
            {
                // Counts read now go into the availability event: lifetime, type-wide session and
                // per-game-location session.
                int adCountInLife = sharedMediatorInfoState.GetAdsCountInLifetime(AD_TYPE);
                int adCountInSession = sharedMediatorInfoState.GetAdsCountInSession(AD_TYPE);
                int adCountInGameLocation = sharedMediatorInfoState.GetAdsCountInSession(AD_TYPE, request.GameLocation);

                analytics.LogAdImpressionAvailable(
                    gameLocation,
                    actualLocation,
                    networkSelected.NetworkId,
                    backfillIndex,
                    adCountInSession,
                    adCountInGameLocation,
                    adCountInLife,
                    AD_TYPE,
                    impressionId
                );
                // Stores the network id and backfill index on the request; ShowAdRequested later
                // looks the network up by that id.
                request.ChangeStateToReady(networkSelected.NetworkId, backfillIndex);
            }
            else if (!hasAvailableAd || !canShowAd)
            {
                // RequestState is compared by order; states up to Ready come before a show, so
                // denial is logged only while no show has started.
                if (request.CurrentState <= RequestState.Ready)
                {
                    analytics.LogAdImpressionDenied
                        (gameLocation, actualLocation, AD_TYPE, hasAvailableAd, criterionListResult, impressionId);
                }

                request.TryChangeStateToInvalidated();
            }
        }

        private void StartRequestCriterionTimer(RewardedAdRequest request, TimeSpan? time)
        {
            // No expiry means no re-check timer, and a request past Ready is not re-evaluated.
            if (!time.HasValue || request.CurrentState > RequestState.Ready)
            {
                return;
            }

            // Replaces any timer this request already has, so at most one runs per request.
            RemoveRequestTimer(request);
            ITimer timer = null; // Stop wrong reference captured by the lambda expression below
            // One-shot: the callback stops its own timer and re-runs ProcessRequest, which may arm
            // the next one. Example: a 1.5 s expiry becomes a 1.5f-second timer.
            timer = timerFactory.CreateTimer((float)time.Value.TotalSeconds, () =>
            {
                timer.Stop();
                ProcessRequest(request);
            });
            timerByRequestId[request.ImpressionId] = timer;
            timer.Start();
        }

        private void ShowAdRequested(object sender, ShowAdRequestedEventArgs e)
        {
            // The sender is the request that raised the event; its stored NetworkId must be in
            // registeredNetworks, or the indexer throws.
            var request = (RewardedAdRequest)sender;
            IRewardedNetwork selectedRewardedNetwork = registeredNetworks[request.NetworkId];

            // Runs from OnAdClosed: logs completion with the reward result, passes that result to
            // the caller's callback, then schedules a reload for this location.
            postAdEndedCallback = hasRewarded =>
            {
                analytics.LogAdImpressionCompleted
                (
                    request.GameLocation,
                    request.ActualLocation,
                    selectedRewardedNetwork.NetworkId,
                    AD_TYPE,
                    hasRewarded,
                    request.BackfillIndex,
                    request.ImpressionId
                );
                e.Callback.Invoke(hasRewarded);

                preLoadManager.ScheduleLoadAffectedLocation(request.ActualLocation, selectedRewardedNetwork);
            };

            // Stopped so no criteria re-check can invalidate the request while its ad is on
            // screen.
            RemoveRequestTimer(request);
            ShowAd(request, e.Callback);
        }

        private void ShowAd(RewardedAdRequest request, Action<bool> whenAdClosedCallback)
        {
            string impressionId = request.ImpressionId;
            // Counts are read before the show is recorded, so they exclude this impression.
            int adCountInSession = sharedMediatorInfoState.GetAdsCountInSession(AD_TYPE, request.GameLocation);
            int adCountDaily = sharedMediatorInfoState.GetAdsCountInSession(AD_TYPE);
            int adCountInLife = sharedMediatorInfoState.GetAdsCountInLifetime(AD_TYPE);
            analytics.LogAdImpression
            (
                request.GameLocation,
                request.ActualLocation,
                request.NetworkId,
                request.BackfillIndex,
                adCountInSession,
                adCountDaily,
                AD_TYPE,
                adCountInLife,
                impressionId
            );

            IRewardedNetwork selectedRewardedNetwork = registeredNetworks[request.NetworkId];
            // Handlers are attached before ShowAd so rewarded, closed or clicked events raised
            // during the show are not missed.
            RegisterNetworkCallbacks(request, selectedRewardedNetwork);

            try
            {
                // Resolving only records the show; the reward result reaches the caller through
                // AdClosed rather than through this promise.
                selectedRewardedNetwork.ShowAd(request.ActualLocation)
                    .Then((() => sharedMediatorInfoState.UpdateAdShowInfo(AD_TYPE, request.GameLocation)))
                    .Catch(
                        error => HandleError
                            (request.ActualLocation, whenAdClosedCallback, request, impressionId, error, selectedRewardedNetwork)
                    );
            }
            catch (System.Exception e)
            {
                // A synchronous throw from the network skips the promise chain, so the same error
                // path runs here.
                HandleError(request.ActualLocation, whenAdClosedCallback, request, impressionId, e, selectedRewardedNetwork);
            }
        }

        private void HandleError
        (
            AdLocation location,
            Action<bool> whenAdClosedCallback,
            RewardedAdRequest request,
            string impressionId,
            Exception error,
            IRewardedNetwork selectedRewardedNetwork
        )
        {
            // On error the caller is told no reward was earned. No AdClosed follows a failed show,
            // so the network handlers registered for it are removed here.
            UnregisterNetworksCallbacks(selectedRewardedNetwork);
            // The caller's callback is used directly rather than postAdEndedCallback, so no
            // completion event is logged for a failed show.
            whenAdClosedCallback(false);
            preLoadManager.ScheduleLoadAffectedLocation(request.ActualLocation, selectedRewardedNetwork);
            analytics.LogAdImpressionNetworkError(
                request.GameLocation,
                location,
                AD_TYPE,
                request.NetworkId,
                request.BackfillIndex,
                error,
                impressionId
            );
            this.LogError(error.Message);
        }

        private void RegisterNetworkCallbacks(RewardedAdRequest request, IRewardedNetwork network)
        {
            network.AdClosed += OnAdClosed;
            network.AdRewarded += OnAdRewarded;
            OnAdClicked = (sender, e) =>
            {
                analytics.LogAdImpressionClicked(
                    request.GameLocation,
                    request.ActualLocation,
                    request.BackfillIndex,
                    AD_TYPE,
                    network.NetworkId,
                    request.ImpressionId
                );
            };
            network.AdClicked += OnAdClicked;
        }

        private void RemoveRequestTimer(RewardedAdRequest request)
        {
            // Does nothing when the request has no timer.
            if (timerByRequestId.TryGetValue(request.ImpressionId, out ITimer timer))
            {
                timer.Stop();
                timerByRequestId.Remove(request.ImpressionId);
            }
        }

        private void RemoveRequest(RewardedAdRequest request)
        {
            // The slot is freed only while it still holds this request, not a newer one.
            if (requestsByLocation.TryGetValue(request.ActualLocation, out RewardedAdRequest current) && current == request)
            {
                requestsByLocation.Remove(request.ActualLocation);
            }

            // Unsubscribed even when a newer request holds the slot, since this request is
            // finished.
            UnregisterCallbacks(request);
        }

        private void UnregisterCallbacks(RewardedAdRequest request)
        {
            request.ShowAdRequestedEvent -= ShowAdRequested;
        }

        private void OnAdRewarded(object sender, AdEventArgs e)
        {
            // Only give the reward when the user has closed the ad.
            giveReward = true;
        }

        private void OnAdClosed(object sender, AdEventArgs e)
        {
            // Handlers come off first, so later events from this network go unhandled until the
            // next show registers them again.
            UnregisterNetworksCallbacks(sender as IRewardedNetwork);

            // Example: AdRewarded followed by AdClosed reports true, while AdClosed alone reports
            // false; the reset makes the next show start unrewarded.
            postAdEndedCallback(giveReward);
            giveReward = false;
        }

        private void UnregisterNetworksCallbacks(IRewardedNetwork network)
        {
            network.AdClosed -= OnAdClosed;
            network.AdRewarded -= OnAdRewarded;
            network.AdClicked -= OnAdClicked;
        }

        private void AdAvailabilityChanged(object sender, AdAvailabilityChangedEventArgs e)
        {
            // e.Location is matched against actual locations, the map's keys; locations with no
            // open request are ignored.
            if (!requestsByLocation.TryGetValue(e.Location, out RewardedAdRequest request))
            {
                return;
            }

            // Requests already past Ready are left alone.
            if (request.CurrentState > RequestState.Ready)
            {
                return;
            }

            ProcessRequest(request);
        }

        /// <summary>
        /// Determines whether all show ad criteria is satisfied.
        /// </summary>
        /// <returns><c>true</c> if all show criteria can satisfied; otherwise, <c>false</c>.</returns>
        /// <param name="gameLocation">Game location.</param>
        /// <param name="actualLocation">Actual location.</param>
        /// <param name="criterionListResult">The result list of all criteria.</param>
        /// <param name="criterionExpirationTime">If the show criterion returns false, this value indicates 
        ///                                       an earlier time should be checked again.</param>
        /// <returns><c>true</c> if all show criteria is satisfied otherwise, <c>false</c>.</returns>
        private bool IsCriteriaSatisfied
        (
            AdLocation gameLocation,
            AdLocation actualLocation,
            out Dictionary<ShowCriterionType, bool> criterionListResult,
            out TimeSpan? criterionExpirationTime
        )
        {
            criterionListResult = new Dictionary<ShowCriterionType, bool>();
            bool satisfied = true;
            // Start at the extremes so the first expiry seen replaces them; maxExpireTime stays
            // MinValue unless a failing criterion had an expiry.
            TimeSpan minExpireTime = TimeSpan.MaxValue;
            TimeSpan maxExpireTime = TimeSpan.MinValue;
            bool hasExpireTime = false;
            for (int i = 0; i < showAdCriteria.Count; ++i)
            {
                IExpirableShowAdCriterion criterion = showAdCriteria[i];
                bool canShow = false;
                TimeSpan? expireTime = null;
                try
                {
                    canShow = criterion.CanShowAd(gameLocation, actualLocation, out expireTime, sharedMediatorInfoState);
                }
                catch (Exception e)
                {
                    this.LogError("Checking criterion {0} caused an exception with the following message: {1}",
                        criterion.Type, e.Message);
                    // A throwing criterion counts as failing and asks for a re-check after
                    // DEFAULT_RETRY_TIME seconds.
                    expireTime = TimeSpan.FromSeconds(DEFAULT_RETRY_TIME);
                }

                if (expireTime.HasValue)
                {
                    hasExpireTime = true;
                    // Spans are compared through TotalMilliseconds as doubles.
                    if (expireTime.Value.TotalMilliseconds < minExpireTime.TotalMilliseconds)
                    {
                        minExpireTime = expireTime.Value;
                    }

                    if ((expireTime.Value.TotalMilliseconds > maxExpireTime.TotalMilliseconds)
                    && !canShow)
                    {
                        maxExpireTime = expireTime.Value;
                    }
                }

                // Add throws if two criteria share a Type; every criterion is evaluated so the map
                // is complete.
                criterionListResult.Add(criterion.Type, canShow);
                satisfied &= canShow;
            }

            // Left null when no timer should be armed; StartRequestCriterionTimer then returns
            // without arming one.
            criterionExpirationTime = null;
            if (hasExpireTime && (satisfied || maxExpireTime != TimeSpan.MinValue))
            {
                // When satisfied, the earliest expiry is used, since any criterion change may
                // revoke readiness. When unsatisfied, the latest expiry among failing criteria is
                // used, and none is reported if only passing criteria had expiries.
                // Example: failing at 10s and 30s with passing at 5s gives 30s; all passing at 5s
                // and 20s gives 5s.
                criterionExpirationTime = satisfied ? minExpireTime : maxExpireTime;
            }
            return satisfied;
        }

        private AdLocation GetActualLocation(AdLocation gameLocation)
        {
            AdLocation actualLocation = gameLocation;
            // Same fallback as at request time; the chosen location keys requestsByLocation and
            // the preload lookups.
            if (!config.LocationsConfig.ContainsKey(gameLocation))
            {
                this.Log
                    ("No configured location for: {0} in AdsConfig. Using default instead: {1}.",
                        gameLocation.Name, AdLocation.Default);
                actualLocation = AdLocation.Default;
            }

            return actualLocation;
        }
    }
}
