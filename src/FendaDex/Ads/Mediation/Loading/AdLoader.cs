/*
 * Loads an ad for one location by working through networks in priority order, a waterfall in which
 * later networks can start before earlier ones finish. PrepareAd checks that every network has a
 * mediation config and then hands the list to TryPrepareAd, which starts one network and recurses
 * to the next index. Each attempt runs two timers from its config: one starts the next network
 * early, the other gives up on this one. The returned promise resolves with the index of a network
 * that loaded, or rejects once the networks have failed or been aborted.
 */
namespace FendaDex.Ads.Mediation.Loading
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using RSG;
    using FendaDex.Ads.Config;
    using FendaDex.Ads.Networks;
    using FendaDex.GarroNor.Time;

    internal class AdLoader<TNetwork> : IAdLoader<TNetwork> where TNetwork : INetwork
    {
        private readonly ITimerFactory timerFactory;

        private readonly ITimeService timeService;

        public AdLoader(ITimerFactory timerFactory, ITimeService timeService)
        {
            timerFactory.ThrowIfNull(nameof(timerFactory));
            timeService.ThrowIfNull(nameof(timeService));

            this.timerFactory = timerFactory;
            this.timeService = timeService;
        }

        /// <summary>
        /// Validates up front, so a missing config rejects before any network is asked to load.
        /// </summary>
        public IPromise<int> PrepareAd(
            Dictionary<AdNetworkId, AdNetworkMediationConfig> networksConfig,
            IEnumerable<TNetwork> networkOrder,
            AdLocation location,
            NetworkLoadRequestedCallback<TNetwork> loadRequestedCallback,
            NetworkLoadCompletedCallback<TNetwork> loadCompletedCallback)
        {
            loadRequestedCallback.ThrowIfNull("cacheRequestedCallback");
            networksConfig.ThrowIfNull(nameof(networksConfig));
            loadCompletedCallback.ThrowIfNull("cacheCompletedCallback");

            var networks = networkOrder.ToList();
            var unconfiguredNetwork = networks.FirstOrDefault(network => !networksConfig.ContainsKey(network.NetworkId));
            if (unconfiguredNetwork != null)
            {
                return Promise<int>.Rejected(new ArgumentOutOfRangeException("The network {0} does not have a corresponding mediation config".FormatInvariant(unconfiguredNetwork.NetworkId)));
            }

            return this.TryPrepareAd(networksConfig, networks, location, loadRequestedCallback, loadCompletedCallback);
        }

        private IPromise<int> TryPrepareAd(
            Dictionary<AdNetworkId, AdNetworkMediationConfig> networksConfig,
            IList<TNetwork> adNetworkPriority,
            AdLocation location,
            NetworkLoadRequestedCallback<TNetwork> loadRequestedCallback,
            NetworkLoadCompletedCallback<TNetwork> loadCompletedCallback,
            int currentNetworkIndex = 0)
        {
            // Recursion ends past the last index with a rejection, which the previous attempt's
            // Catch turns into its own rejection.
            int networkCount = adNetworkPriority.Count;
            if (currentNetworkIndex >= networkCount)
            {
                return Promise<int>.Rejected(
                    new Exception("No more ad networks available for location {0} for {1} networks".FormatInvariant(location, networkCount)));
            }

            // Settled by this network's success or by the chain from later networks, whichever
            // comes first; the Pending checks keep later outcomes from settling it again.
            var chainPromise = new Promise<int>();
    
            var network = adNetworkPriority[currentNetworkIndex];
            var config = networksConfig[network.NetworkId];
            // Declared before the closures that capture them, since the closures are built before
            // the timers exist.
            ITimer abortTimer = null;
            ITimer tryNextTimer = null;
            Action rejectPending = null;
            var startLoadTime = this.timeService.UtcNow();

            // fromAborted is true when this attempt failed; the try-next timeout passes false and
            // leaves this network loading alongside the next.
            Action<bool> tryNext = fromAborted =>
            {
                // Whichever of the try-next timeout or an abort runs first starts the next
                // network; the stopped timer keeps the other call from starting it again.
                if (tryNextTimer == null || !tryNextTimer.IsActive)
                {
                    this.Log("TryNextTimer not active anymore.");
                    // Here the next network was already started; if its chain has already failed,
                    // this network's failure was the last thing the rejection waited on.
                    if (fromAborted && rejectPending != null)
                    {
                        rejectPending();
                    }

                    return;
                }

                tryNextTimer.Stop();
                this.TryPrepareAd(networksConfig, adNetworkPriority, location, loadRequestedCallback, loadCompletedCallback, currentNetworkIndex + 1)
                    .Then(networkIndex =>
                    {
                        chainPromise.Resolve(networkIndex);
                    })
                    .Catch(e =>
                    {
                        this.Log(e.Message);

                        // The chain rejects once the later networks failed and this attempt has
                        // ended; if it is still loading, its abort rejects.
                        var error = "Rejected networkId: {0}".FormatInvariant(network.NetworkId);

                        // The first attempt's rejection is the outermost, so its message reports
                        // the whole run.
                        if (currentNetworkIndex == 0)
                        {
                            this.Log(error);
                            error = "Rejected all {0} networks".FormatInvariant(networkCount);
                        }

                        rejectPending = () =>
                        {
                            if (chainPromise.CurState == PromiseState.Pending)
                            {
                                chainPromise.Reject(error);
                            }
                        };

                        // Rejects now if this attempt failed or its abort timer has already
                        // stopped; otherwise rejectPending waits for the abort path to call it.
                        if (fromAborted || !abortTimer.IsActive)
                        {
                            rejectPending();
                        }
                    });
            };

            Action tryNextTimeout = () => { tryNext(false); };

            Action tryNextByAbort = () => { tryNext(true); };

            // Reports failure at most once, since a stopped abort timer means the attempt already
            // completed or was aborted. calledByTimer tells the callback whether a timeout or an
            // error ended it.
            Action<bool> abortLoad = (bool calledByTimer) =>
            {
                if (abortTimer == null || !abortTimer.IsActive)
                {
                    this.Log("AbortTimer not active anymore.");
                    return;
                }
    
                abortTimer.Stop();
                var time = this.GetLoadTime(startLoadTime);
                loadCompletedCallback(network, currentNetworkIndex, false, time, location, calledByTimer);
                tryNextByAbort();
            };

            Action abortByError = () => { abortLoad(false); };
            Action abortFromTimer = () => { abortLoad(true); };
            // Both delays come from the network's config; e.g. try-next at 5 s and abort at 15 s
            // lets the next network start at 5 s while this one keeps loading until 15 s.
            abortTimer = this.timerFactory.CreateTimer((float)config.SecondsToAbortCache, abortFromTimer);
            tryNextTimer = this.timerFactory.CreateTimer((float)config.SecondsToTryNext, tryNextTimeout);
            // The requested callback fires before the timers start and before the network is asked
            // to load.
            loadRequestedCallback(network, currentNetworkIndex, location);
            tryNextTimer.Start();
            abortTimer.Start();
            try
            {
                // A synchronous throw from the network is handled below the same way as a rejected
                // promise.
                var promise = network.PrepareAd(location);
                promise.Then(() =>
                    {
                        // A success after the abort is ignored, since failure was already reported
                        // for this network.
                        if (!abortTimer.IsActive)
                        {
                            return;
                        }

                        if (tryNextTimer.IsActive)
                        {
                            tryNextTimer.Stop();
                        }

                        abortTimer.Stop();
                        var time = this.GetLoadTime(startLoadTime);
                        loadCompletedCallback(network, currentNetworkIndex, true, time, location, false);
                        // A later network may already have resolved the chain, in which case this
                        // success is only reported to the callback.
                        if (chainPromise.CurState == PromiseState.Pending)
                        {
                            chainPromise.Resolve(currentNetworkIndex);
                        }
                    })
                    .Catch(error =>
                    {
                        this.LogError(error.Message);
                        abortByError();
                    });
            }
            catch (Exception e)
            {
                this.LogError(e.Message);
                abortByError();
            }

            return chainPromise;
        }

        /// <summary>
        /// Elapsed time since this attempt started, passed to the completion callback.
        /// </summary>
        private TimeSpan GetLoadTime(DateTime startLoadTime)
            => this.timeService.UtcNow().Subtract(startLoadTime);
    }
}
