/*
 * Picks one incentivized ad network per ad context and shows its ads. RegisterNetworks stores each
 * new wrapper by id, hooks its events and asks it to load an ad for each configured context.
 * Wrappers then report availability, and SetNetworkAdAvailability keeps a map from each context to
 * the network that holds a ready ad. ShowAd reads that map, falls back to the default context when
 * needed, stores the caller's callback and records impression counters. The wrapper's closed event
 * later passes the reward flag to that callback and clears it, so only one ad can be shown at a
 * time.
 */
namespace FendaDex.Ads.Networks.Mediation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FendaDex.Ads.Networks.Wrappers;
    using FendaDex.Persistence;

    internal class SimpleIncentivizedAdNetworkMediator : IIncentivizedAdNetworkMediator, IIncentivizedAds
    {
        /// <summary>
        /// Holds every registered wrapper keyed by NetworkId. It is used to resolve the network
        /// named in an availability event and to find a replacement holder for a context.
        /// </summary>
        private Dictionary<string, IIncentivizedAdNetworkWrapper> networksById;
        /// <summary>
        /// Holds at most one wrapper per context: the one whose ad ShowAd will use. A context that
        /// is absent here has no ready ad.
        /// </summary>
        private Dictionary<AdContextKey, IIncentivizedAdNetworkWrapper> networksWithAvailableAds;

        /// <summary>
        /// Is non-null only between a successful ShowAd and the next closed event, so it also
        /// serves as the flag that an ad is on screen.
        /// </summary>
        private Action<bool> callback;

        public event EventHandler<AdAvailabilityChangedEventArgs> AdAvailabilityChanged;

        public event EventHandler IncentivizedAdClosed;

        public event EventHandler IncentivizedAdOpened;

        public event EventHandler IncentivizedAdStarted;

        public event EventHandler IncentivizedAdEnded;

        public event EventHandler<IncentivizedNetworkRegistrationArgs> NetworksRegistered;

        public SimpleIncentivizedAdNetworkMediator(ITPSession session)
        {
            this.networksById = new Dictionary<string, IIncentivizedAdNetworkWrapper>();
            this.networksWithAvailableAds = new Dictionary<AdContextKey, IIncentivizedAdNetworkWrapper>();

            // Each session start zeroes the per-session impression counters that
            // SendAdsImpressionAnalytics increments.
            session.SessionStart += ResetAdsPlayerPrefsWhenSessionStart;
        }

        public void RegisterNetworks(IEnumerable<IIncentivizedAdNetworkWrapper> adNetworks, FendaDex.Ads.Config.AdMediationConfig config)
        {
            Extensions.ThrowIfNull(adNetworks, "adNetworks");

            var preparedContexts = new HashSet<AdContextKey>();
            // With no config, or no contexts in it, this is just the default context, so every
            // network is asked to load a default ad.
            var contextsToPrepare = GetContextsToPrepare(config);
            var networksAdded = new List<IIncentivizedAdNetworkWrapper>();

            foreach (var network in adNetworks)
            {
                // A wrapper whose id is already registered, from an earlier call or earlier in
                // this one, is skipped entirely: it is not hooked again and not asked to load.
                if (this.networksById.ContainsKey(network.NetworkId))
                {
                    continue;
                }

                this.RegisterNetwork(network);
                networksAdded.Add(network);

                foreach (var context in contextsToPrepare)
                {
                    if (preparedContexts.Contains(context))
                    {
                        continue;
                    }

                    // Loads only when the network has no ready ad for the context. Ads that arrive
                    // later are picked up through the availability event hooked in
                    // RegisterNetwork.
                    PrepareAd(network, context);
                }
            }
            
            // Raised once per call, even when no new network was added, and carries only the
            // wrappers added by this call.
            this.NetworksRegistered?.Invoke(this, new IncentivizedNetworkRegistrationArgs(networksAdded));
        }

        public bool HasAvailableAd(AdContextKey contextKey)
        {
            // Example: for context "shop", with no network holding "shop" but one holding the
            // default context, this returns true, which matches what ShowAd would then show.
            return this.HasAvailableAdForSpecificContext(contextKey) ||
                this.HasAvailableAdForSpecificContext(AdContextKey.DefaultContext);
        }

        public void ShowAd(AdContextKey contextKey, Action<bool> callback)
        {
            Extensions.ThrowIfNull(callback, "callback");

            var impressionId = SyriVik.GenerateUniqueString();
            
            var placement = contextKey.Placement ?? "Default";
            // The check runs before any lookup, so a second call while an ad is open throws
            // instead of replacing the first caller's callback.
            if (this.callback != null)
            {
                throw new InvalidOperationException("Can't show ad while another ad is beign shown.");
            }

            var adContextToShow = contextKey;
            if (!this.HasAvailableAdForSpecificContext(contextKey))
            {
                if (this.HasAvailableAdForSpecificContext(AdContextKey.DefaultContext))
                {
                    FenleLix.Log($"No ad found for location {contextKey.Placement}. Using default instead.");
                    adContextToShow = AdContextKey.DefaultContext;
                }
                else
                {
                    // When neither the requested nor the default context has a ready ad, a lost
                    // impression is reported for the requested placement and the method returns
                    // without ever calling the callback.
                    var lostToReport = new TPAdsLostImpressionAnalytics(placement);
                    lostToReport.Submit();
                    return;
                }
            }

            // Stored before the network shows the ad, so a closed event raised from inside the
            // wrapper's ShowAd still finds it.
            this.callback = callback;

            var availableAdNetwork = this.networksWithAvailableAds[adContextToShow];
            availableAdNetwork.ShowAd(adContextToShow);
            // Analytics use the requested placement, not the fallback, so a default-context ad
            // shown for "shop" is counted under "shop".
            SendAdsImpressionAnalytics(contextKey, impressionId, placement, availableAdNetwork);
            // Asks the same network to load its next ad for the context it just used. The map
            // entry is not removed here; it changes only when the network reports availability.
            availableAdNetwork.PrepareAd(adContextToShow);
        }

        /// <summary>
        /// Logs each wrapper's integration report. The returned string is always empty, so the
        /// reports only reach the log.
        /// </summary>
        public string CheckNetworkIntegration()
        {
            foreach (var wrapper in this.networksById.Values)
            {
                FenleLix.Log("[AdIncentivizedMediator] checking network:", wrapper.CheckNetworkIntegration());
            }

            return string.Empty;
        }

        private bool HasAvailableAdForSpecificContext(AdContextKey contextKey)
        {
            return this.networksWithAvailableAds.ContainsKey(contextKey);
        }

        private static void SendAdsImpressionAnalytics(AdContextKey contextKey, string impressionId, string placement,
            IIncentivizedAdNetworkWrapper availableAdNetwork)
        {
            // Counters are stored as doubles in player prefs. userOrder is not reset by this
            // class, so it keeps growing across sessions, while sessionOrder and sessionLocOrder
            // restart at each session start.
            var userOrder = TPPlayerPrefs.Instance.Get<double>("userOrder", 0) + 1;
            TPPlayerPrefs.Instance.Set("userOrder", userOrder);

            var sessionOrder = TPPlayerPrefs.Instance.Get<double>("sessionOrder", 0) + 1;
            TPPlayerPrefs.Instance.Set("sessionOrder", sessionOrder);

            // Example: if the stored map has "shop" at 2 and this is the first ad at "menu" this
            // session, the map becomes shop 2, menu 1, and 1 is reported as the placement order.
            var sessionOrderLoc = TPPlayerPrefs.Instance.Get<Dictionary<string, double>>("sessionLocOrder", null) ??
                new Dictionary<string, double>();
            if (sessionOrderLoc.ContainsKey(placement))
            {
                sessionOrderLoc[placement]++;
            }
            else
            {
                sessionOrderLoc.Add(placement, 1);
            }

            TPPlayerPrefs.Instance.Set("sessionLocOrder", sessionOrderLoc);

            var adsImpressionToSubmit = new TPAdsImpressionAnalytics(
                placement, availableAdNetwork.NetworkId, 1, sessionOrderLoc[placement], sessionOrder,
                "incentivizedInterstitial", userOrder, impressionId);
            adsImpressionToSubmit.Submit();
        }

        private static void ResetAdsPlayerPrefsWhenSessionStart(object sender, EventArgs e)
        {
            TPPlayerPrefs.Instance.Set("sessionOrder", 0d);
            TPPlayerPrefs.Instance.Set("sessionLocOrder", new Dictionary<string, double>());
        }

        private static IEnumerable<AdContextKey> GetContextsToPrepare(Ads.Config.AdMediationConfig config)
        {
            if (config == null || config.ContextsConfig == null || (config.ContextsConfig.Count == 0))
            {
                FenleLix.Log(
                    $"[AdIncentivizedMediator] No contexts provided for showing ads. Using default context for all networks");
                return new List<AdContextKey> { AdContextKey.DefaultContext };
            }

            // Returns the configured context keys as they are; their values are not read here.
            return config.ContextsConfig.Keys;
        }

        private void RegisterNetwork(IIncentivizedAdNetworkWrapper network)
        {
            this.networksById.Add(network.NetworkId, network);
            // Each handler captures its own wrapper, so the event's sender is ignored and the
            // mediator receives the id of the network it subscribed to.
            network.IncentivizedAdAvailabilityChanged += (sender, e) => { OnNetworkAdAvailabilityChanged(network.NetworkId, e); };
            network.IncentivizedAdClosed += (sender, e) => { OnNetworkIncentivizedAdClosed(network.NetworkId, e); };
            network.IncentivizedAdOpened += (sender, e) => { OnNetworkIncentivizedAdOpened(network.NetworkId, e); };
            network.IncentivizedAdStarted += (sender, e) => { OnNetworkIncentivizedAdStarted(network.NetworkId, e); };
            network.IncentivizedAdEnded += (sender, e) => { OnNetworkIncentivizedAdEnded(network.NetworkId, e); };
        }

        private static void PrepareAd(IIncentivizedAdNetworkWrapper network, AdContextKey contextKey)
        {
            if (!network.HasAvailableAd(contextKey))
            {
                network.PrepareAd(contextKey);
            }
        }

        private void OnNetworkAdAvailabilityChanged(string networkId, AdAvailabilityChangedEventArgs args	)
        {
            this.SetNetworkAdAvailability(args.ContextKey, networkId, args.Available);
            // The event reports the mediator's state for the context, not the network's own flag.
            // If one network loses its ad but another takes the context over, listeners hear
            // available true.
            this.OnAdAvailabilityChanged(args.ContextKey, this.HasAvailableAdForSpecificContext(args.ContextKey));
        }

        private void SetNetworkAdAvailability(AdContextKey contextKey, string networkId, bool available)
        {
            if (available)
            {
                // The last network to report wins the context. A network reporting unavailable only
                // clears the context it holds, and another ready network then takes its place.
                this.networksWithAvailableAds[contextKey] = this.networksById[networkId];
            }
            else
            {
                IIncentivizedAdNetworkWrapper current;
                // An unavailable report from a network that does not hold the context changes
                // nothing.
                if (this.networksWithAvailableAds.TryGetValue(contextKey, out current) && current.NetworkId == networkId)
                {
                    // The replacement is the first other wrapper, in dictionary order, that
                    // reports HasAvailableAd for the context at this moment.
                    var other = this.networksById.Values.FirstOrDefault(n => n.NetworkId != networkId && n.HasAvailableAd(contextKey));
                    if (other != null)
                    {
                        this.networksWithAvailableAds[contextKey] = other;
                    }
                    else
                    {
                        this.networksWithAvailableAds.Remove(contextKey);
                    }
                }
            }
        }

        private void OnAdAvailabilityChanged(AdContextKey contextKey, bool available)
        {
            this.AdAvailabilityChanged?.Invoke(this, new AdAvailabilityChangedEventArgs(contextKey, available));
        }

        private void OnNetworkIncentivizedAdOpened(string networkId, EventArgs e)
        {
            this.IncentivizedAdOpened?.Invoke(this, e);
        }

        private void OnNetworkIncentivizedAdClosed(string networkId, IncentivizedAdClosedEventArgs e)
        {
            this.OnIncentivizedAdClosed(e.Context, e.GiveReward);
        }

        private void OnNetworkIncentivizedAdStarted(string networkId, EventArgs e)
        {
            this.IncentivizedAdStarted?.Invoke(this, e);
        }

        private void OnNetworkIncentivizedAdEnded(string networkId, EventArgs e)
        {
            this.IncentivizedAdEnded?.Invoke(this, e);
        }

        private void OnIncentivizedAdClosed(AdContextKey contextKey, bool giveReward)
        {
            try
            {
                // Listeners are told first, and then the stored callback receives the network's
                // reward flag.
                this.IncentivizedAdClosed?.Invoke(this, EventArgs.Empty);

                // A close with no stored callback, such as one not started through ShowAd, only
                // raises the event.
                if (this.callback == null)
                {
                    return;
                }

                this.callback(giveReward);
            }
            finally
            {
                // Cleared in finally, so a listener or callback that throws still leaves the
                // mediator able to show the next ad.
                this.callback = null;
            }
        }

		/// <summary>
		/// Returns the dictionary's value collection, which reflects later registrations rather
		/// than a snapshot.
		/// </summary>
		public IEnumerable<IIncentivizedAdNetworkWrapper> GetNetworks()
		{
			return this.networksById.Values;
		}
	}
}
