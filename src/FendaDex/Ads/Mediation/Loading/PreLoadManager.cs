/*
 * Preloads ads of one ad type per location, using a pair of timers for each location. Init stores
 * the config, indexes the networks by id and subscribes to their availability events. It then sets
 * up the queue managers and starts a first-load timer for every location in priority order. When a
 * timer fires, PreLoadLocation checks every load criterion. If they pass, it hands a freshly
 * ordered network list to the loader; if not, it starts that location's cut-off timer to try again
 * later. Init must run before the other public methods, and Shutdown unsubscribes the networks and
 * stops all running timers.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using FendaDex.Ads.Common;
using FendaDex.Ads.Config;
using FendaDex.Ads.Mediation.Criteria;
using FendaDex.Ads.Mediation.Info;
using FendaDex.Ads.Mediation.Loading;
using FendaDex.Ads.Mediation.Ordering;
using FendaDex.Ads.Networks;

namespace FendaDex.Ads.Mediation.Loading
{
    internal class PreLoadManager<TNetwork> : IPreLoadManager<TNetwork>
        where TNetwork : INetwork
    {
        private readonly ILocationQueueManager locationQueueManager;

        private readonly IAdLoader<TNetwork> adLoader;

        private readonly IAdNetworkAvailabilityMonitor availabilityMonitor;

        private readonly INetworkQueueManager networkQueueManager;

        private readonly ITimerFactory timerFactory;

        private readonly IMediatorInfoState mediatorInfoState;

        /// <summary>
        /// Null until Init; CanLoadAdFromLocation dereferences it with the null-forgiving operator.
        /// </summary>
        private IList<ILoadAdCriterion>? loadCriteria;

        private AdType adType;

        private AdTypeMediationConfig? cachedConfig;

        private IAdsAnalytics? analytics;

        /// <summary>
        /// Keyed by NetworkId. Every id returned by the network queue manager must be a key here,
        /// or the indexers in TryGetNetworkWithAvailableAd and GetOrderedNetworks throw
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<AdNetworkId, TNetwork>? adNetworksById;

        /// <summary>
        /// Started once per location at Init; fires after the location's TimeToFirstLoad seconds.
        /// </summary>
        private Dictionary<AdLocation, ITimer>? firstLoadTimers;

        /// <summary>
        /// Created for every location but not started at Init; used to retry loading after
        /// LoadCutOffTimer seconds.
        /// </summary>
        private Dictionary<AdLocation, ITimer>? loadCutOffTimers;

        public PreLoadManager(
            [NotNull] ILocationQueueManager locationQueueManager,
            [NotNull] IAdLoader<TNetwork> adLoader,
            [NotNull] IAdNetworkAvailabilityMonitor availabilityMonitor,
            [NotNull] INetworkQueueManager networkQueueManager,
            [NotNull] IAdsAnalytics analytics,
            [NotNull] ITimerFactory timerFactory,
            [NotNull] IMediatorInfoState mediatorInfoState)
        {
            // All dependencies are checked before any field is assigned, so a null argument leaves
            // no half-built instance.
            mediatorInfoState.ThrowIfNull(nameof(mediatorInfoState));
            analytics.ThrowIfNull(nameof(analytics));
            networkQueueManager.ThrowIfNull(nameof(networkQueueManager));
            availabilityMonitor.ThrowIfNull(nameof(availabilityMonitor));
            adLoader.ThrowIfNull(nameof(adLoader));
            locationQueueManager.ThrowIfNull(nameof(locationQueueManager));
            timerFactory.ThrowIfNull(nameof(timerFactory));

            this.locationQueueManager = locationQueueManager;
            this.adLoader = adLoader;
            this.availabilityMonitor = availabilityMonitor;
            this.networkQueueManager = networkQueueManager;
            this.analytics = analytics;
            this.timerFactory = timerFactory;
            this.mediatorInfoState = mediatorInfoState;
        }

        public event EventHandler<AdAvailabilityChangedEventArgs>? AvailabilityChanged;

        public void Init(
            AdType adType,
            AdTypeMediationConfig config,
            ICollection<TNetwork> adNetworks,
            IList<ILoadAdCriterion> loadCriteria)
        {
            loadCriteria.ThrowIfNull(nameof(loadCriteria));
            config.ThrowIfNull(nameof(config));
            adNetworks.ThrowIfNull(nameof(adNetworks));

            this.loadCriteria = loadCriteria;
            this.adType = adType;
            cachedConfig = config;
            // ToDictionary throws ArgumentException if two networks share a NetworkId.
            adNetworksById = adNetworks.ToDictionary(network => network.NetworkId);

            // Subscribing before any timer starts means availability changes from the very first
            // loads reach the monitor.
            RegisterNetworksCallbacks(adNetworksById.Values);

            locationQueueManager.Init(config.LocationsConfig);
            networkQueueManager.Init(config.LocationsConfig);

            // Must come after the location queue manager is initialised, because it reads the
            // location priority list to create the timers.
            SchedulePreLoadAllLocations();
        }

        public void Shutdown()
        {
            if (adNetworksById != null)
            {
                UnregisterNetworksCallbacks(adNetworksById.Values);
            }

            // The load timers stop too, so none fires into the cleared fields below.
            foreach (var timers in new[] { firstLoadTimers, loadCutOffTimers })
            {
                // Falls back to an empty sequence when Shutdown runs before Init, while both timer
                // dictionaries are still null.
                foreach (var timer in timers?.Values ?? Enumerable.Empty<ITimer>())
                {
                    if (timer.IsActive)
                    {
                        timer.Stop();
                    }
                }
            }

            analytics = null;
            adNetworksById = null;
        }

        /// <summary>
        /// Walks the current queue in order and picks the first network whose ad is available,
        /// reporting its position as backfillIndex. For example, with queue [A, B, C] and only C
        /// available, it returns C with backfillIndex 2. If none is available, it returns false
        /// with backfillIndex 0 and a default network.
        /// </summary>
        public bool TryGetNetworkWithAvailableAd(AdLocation location, out int backfillIndex, out TNetwork selectedNetwork)
        {
            selectedNetwork = default!;
            backfillIndex = 0;

            var orderedNetworks = networkQueueManager.GetCurrentQueue(location);

            var success = false;

            for (var i = 0; i < orderedNetworks.Count; i++)
            {
                var networkId = orderedNetworks[i];
                if (!availabilityMonitor.HasAvailableAd(location, networkId))
                {
                    continue;
                }

                selectedNetwork = adNetworksById![networkId];
                backfillIndex = i;
                success = true;

                break;
            }

            return success;
        }

        /// <summary>
        /// Starts cut-off timers for the shown location and every location the network reports as
        /// affected, so they reload after their cut-off delay.
        /// </summary>
        public void ScheduleLoadAffectedLocation(AdLocation location, INetwork selectedNetwork)
        {
            var affectedLocations = selectedNetwork.GetAffectedLocations(location);
            // The set removes duplicates and guarantees that the location itself is included even
            // when the network doesn't report it.
            var updatedLocations = new HashSet<AdLocation>(affectedLocations)
            {
                location
            };

            var locationPriority = locationQueueManager.GetLocationPriority();

            foreach (var loadLocation in locationPriority)
            {
                // Skips a location if its timer is already running, so the countdown isn't
                // restarted, or if it isn't affected, or if it already holds an ad. The indexer
                // throws if the location wasn't in the priority list when the timers were created.
                if (loadCutOffTimers![loadLocation].IsActive || !updatedLocations.Contains(loadLocation) || availabilityMonitor.HasAvailableAd(loadLocation))
                {
                    continue;
                }

                loadCutOffTimers[loadLocation].Start();
            }
        }

        private void SchedulePreLoadAllLocations()
        {
            var locationPriority = locationQueueManager.GetLocationPriority();
            firstLoadTimers = new Dictionary<AdLocation, ITimer>(locationPriority.Count);
            loadCutOffTimers = new Dictionary<AdLocation, ITimer>(locationPriority.Count);

            for (var i = 0; i < locationPriority.Count; i++)
            {
                var location = locationPriority[i];
                // Each location in the priority list must have an entry in LocationsConfig;
                // otherwise the indexer throws.
                var locationConfig = cachedConfig!.LocationsConfig[location];

                var cutOffSeconds = (float)locationConfig.LoadCutOffTimer;
                loadCutOffTimers[location] = SetUpLoadTimer(location, cutOffSeconds);

                var preLoadSeconds = (float)locationConfig.TimeToFirstLoad;
                firstLoadTimers[location] = SetUpLoadTimer(location, preLoadSeconds);

                // Only the first-load timers start here; the cut-off timers stay idle until a
                // denial, a loader failure or a shown ad starts them.
                firstLoadTimers[location].Start();
            }
        }

        /// <summary>
        /// Creates a timer whose callback stops it and then preloads the location.
        /// </summary>
        private ITimer SetUpLoadTimer(AdLocation location, float timerSeconds)
        {
            // The variable is declared before CreateTimer so the callback can capture it and stop
            // its own timer.
            ITimer? timer = null;
            timer = timerFactory.CreateTimer(timerSeconds, () =>
            {
                // Stopping before PreLoadLocation lets that call, or a later one, start the same
                // timer again as a fresh countdown.
                timer!.Stop();
                PreLoadLocation(location);
            });

            return timer;
        }

        private void RegisterNetworksCallbacks(IEnumerable<TNetwork> adNetworks)
        {
            foreach (var adNetwork in adNetworks)
            {
                adNetwork.AdAvailabilityChanged += OnNetworkAdAvailabilityChanged;
            }
        }

        private void UnregisterNetworksCallbacks(IEnumerable<TNetwork> registeredNetworks)
        {
            foreach (var adNetwork in registeredNetworks)
            {
                adNetwork.AdAvailabilityChanged -= OnNetworkAdAvailabilityChanged;
            }
        }

        private void PreLoadLocation(AdLocation location)
        {
            // One id links every analytics event of this attempt: denial, preload start,
            // per-network requests and completions.
            var requestId = SyriVik.GenerateUniqueString();

            if (CanLoadAdFromLocation(location, out var checkResult))
            {
                var orderedNetworks = GetOrderedNetworks(location);

                PrepareAd(location, orderedNetworks, requestId);
            }
            else
            {
                analytics!.LogAdLoadDenied(
                    location,
                    adType,
                    availabilityMonitor.HasAvailableAd(location),
                    checkResult,
                    requestId);

                // The denied location retries after its cut-off delay.
                loadCutOffTimers![location].Start();
            }
        }

        private void PrepareAd(AdLocation location, IEnumerable<TNetwork> orderedNetworks, string loadRequestId)
        {
            analytics!.LogAdPreLoadStarted(location, adType, loadRequestId);

            // Both callbacks capture loadRequestId, so the loader's per-network events are logged
            // under this attempt's id.
            NetworkLoadRequestedCallback<TNetwork> networkLoadStarted = (network, backfillIndex, loadedLocation) =>
            {
                analytics!.LogAdLoadRequest(loadedLocation, network.NetworkId, adType, backfillIndex, loadRequestId);
            };
            NetworkLoadCompletedCallback<TNetwork> networkLoadFinished = (network, index, success, loadTime, loadedLocation, aborted) =>
            {
                analytics!.LogAdLoadCompleted(loadedLocation, network.NetworkId, adType, success, loadTime, loadRequestId, index, aborted);
            };

            var locationConfig = cachedConfig!.LocationsConfig[location];

            // If the loader fails, the error is logged and the cut-off timer starts only when it
            // isn't already running, so a pending retry isn't reset.
            adLoader
                .PrepareAd(locationConfig.NetworkFilter, orderedNetworks, location, networkLoadStarted, networkLoadFinished)
                .Catch(e =>
                {
                    this.LogError(e.Message);

                    if (!loadCutOffTimers![location].IsActive)
                    {
                        loadCutOffTimers[location].Start();
                    }
                });
        }

        /// <summary>
        /// Evaluates every criterion without stopping early, so criteriaResult records each one for
        /// the denial log. A criterion that throws counts as false. For example, if X returns true
        /// and Y throws, the result is false with {X: true, Y: false}. Criteria sharing a Type
        /// overwrite each other's entry.
        /// </summary>
        private bool CanLoadAdFromLocation(AdLocation location, out Dictionary<LoadCriterionType, bool> criteriaResult)
        {
            var result = true;
            criteriaResult = new Dictionary<LoadCriterionType, bool>();

            for (var i = 0; i < loadCriteria!.Count; i++)
            {
                var loadCriterion = loadCriteria[i];
                var criterionResult = false;

                try
                {
                    criterionResult = loadCriterion.CanLoadAd(location, mediatorInfoState);
                }
                catch (Exception e)
                {
                    this.LogError("Checking criterion {0} caused an exception with the following message: {1}", loadCriterion.Type, e.Message);

                    var locationConfig = cachedConfig!.LocationsConfig[location];

                    var loadCutOffTimerValue = (float)locationConfig.LoadCutOffTimer;
                    // Replaces the location's cut-off timer with a fresh, unstarted one;
                    // PreLoadLocation starts it when the check ends in denial.
                    loadCutOffTimers![location] = SetUpLoadTimer(location, loadCutOffTimerValue);
                }

                result &= criterionResult;
                criteriaResult[loadCriteria[i].Type] = criterionResult;
            }

            return result;
        }

        private IEnumerable<TNetwork> GetOrderedNetworks(AdLocation location)
        {
            // Loading asks GetNewQueue for the order, while TryGetNetworkWithAvailableAd reads
            // GetCurrentQueue.
            var orderedNetworks = networkQueueManager.GetNewQueue(location);

            var adNetworks = new List<TNetwork>(orderedNetworks.Count);

            for (var i = 0; i < orderedNetworks.Count; i++)
            {
                var adNetworkId = orderedNetworks[i];
                adNetworks.Add(adNetworksById![adNetworkId]);
            }

            return adNetworks;
        }

        private void OnNetworkAdAvailabilityChanged(object senderNetwork, AdAvailabilityChangedEventArgs args)
        {
            // The cast throws InvalidCastException if the sender isn't a TNetwork.
            var adNetwork = (TNetwork)senderNetwork;
            var network = adNetwork.NetworkId;

            // The monitor is updated before the event is re-raised, so subscribers that query
            // availability see the new state.
            availabilityMonitor.SetAdAvailability(network, args.Location, args.Available);
            AvailabilityChanged?.Invoke(this, args);
        }
    }
}
