/*
 * Routes native ad requests across registered networks, filtered per location by the mediation
 * config. RegisterNetworks must run first. It stores each network by ID, subscribes to its events,
 * builds a per-location filter of allowed networks, and asks each allowed network to prepare an
 * ad. Every public entry point resolves its location through GetActualLocation, so locations
 * without a filter entry resolve to AdLocation.Default. ShowAd records which network served each
 * location so that ClearAd can reach it. The event handlers update the availability monitor and
 * report loads, impressions and clicks to the analytics service.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using FendaDex.Ads.AdNative;
using FendaDex.Ads.Common;
using FendaDex.Ads.Config;

namespace FendaDex.Ads.Mediation
{
    /// <summary>
    /// Mediator for Native Ads
    /// Note that this class handles Native Ads, placements and configs for this ad type sepparately.
    /// So it is not polymorphic with the <see cref="SimpleMediator"/>
    /// </summary>
    class SimpleNativeMediator : INativeMediator
    {
        /* Constants */
        const AdType AD_TYPE = AdType.Native;
        /// <summary>
        /// These fixed order and backfill values are reported with every native impression and
        /// click event, because the mediator keeps no per-session or per-user counters.
        /// </summary>
        const int SESSION_LOCATION_ORDER = 1;
        const int SESSION_ORDER = 1;
        const int USER_ORDER = 1;
        const int BACKFILL_INDEX = 1;

        /* Private Members */

        private readonly Dictionary<AdNetworkId, INativeNetwork> networksById;
        /// <summary>
        /// Maps each location to the networks allowed to serve it, with their config. A location
        /// with an empty map lets no network serve it. If even AdLocation.Default has no entry,
        /// ShowAd tries every registered network.
        /// </summary>
        private readonly Dictionary<AdLocation, Dictionary<AdNetworkId, AdNetworkMediationConfig>> networksConfigsByLocation;
        private Dictionary<AdNetworkId, AdTypeMediationConfig> configsByNetworkID;
        /// <summary>
        /// Holds the last network that returned an ad for each resolved location, and ClearAd reads
        /// it. A later successful show overwrites the entry, and nothing here removes entries.
        /// </summary>
        private readonly Dictionary<AdLocation, INativeNetwork> showingNetworkByLocation;

        /// <summary>
        /// Tracks availability per network and resolved location. OnNetworkAdAvailabilityChanged
        /// feeds it and HasAvailableAd queries it.
        /// </summary>
        private readonly AdNetworkAvailabilityMonitor availabilityMonitor;

        private readonly IAdsAnalytics adsAnalytics;

        public SimpleNativeMediator(IAdsAnalytics adsAnalytics)
        {
            networksConfigsByLocation = new Dictionary<AdLocation, Dictionary<AdNetworkId, AdNetworkMediationConfig>>();
            availabilityMonitor = new AdNetworkAvailabilityMonitor();
            networksById = new Dictionary<AdNetworkId, INativeNetwork>();
            showingNetworkByLocation = new Dictionary<AdLocation, INativeNetwork>();
            this.adsAnalytics = adsAnalytics;
        }

        /* Events */

        public event EventHandler<AdAvailabilityChangedEventArgs> AdAvailabilityChanged;

        /* INativeMediator */

        public bool HasAvailableAd(AdLocation gameLocation)
        {
            // Resolving first makes a query for an unconfigured location look under Default, the
            // same key that availability events for that location were stored under.
            var location = GetActualLocation(gameLocation);
            return availabilityMonitor.HasAvailableAd(location);
        }

        /// <summary>
        /// Tries to show the Ad in the given location
        /// </summary>
        /// <param name="gameLocation">Location</param>
        /// <returns>Displayed Native Ad object</returns>
        public NativeAdObject ShowAd(AdLocation gameLocation, NativeAdObject adObject, Transform adParent)
        {
            // Networks are tried in the order networksById enumerates them. The first one that is
            // allowed for the location and returns a non-null ad wins.
            foreach (var network in networksById.Values)
            {
                var location = GetActualLocation(gameLocation);
                // A network is skipped only when the location has a filter that does not list it.
                // With no filter entry, every network is eligible.
                if (networksConfigsByLocation.TryGetValue(location, out Dictionary<AdNetworkId, AdNetworkMediationConfig> locationFilter)
                    && !locationFilter.ContainsKey(network.NetworkId))
                    continue;
                var nativeAdObject = network.ShowAd(location, adObject);
                // Every network asked to show is then asked to prepare another ad for the
                // location, whether or not it returned one.
                network.PrepareAd(location);

                if (nativeAdObject == null)
                    continue;

                // Recording the serving network here is what lets ClearAd send the clear to the
                // right network later.
                showingNetworkByLocation[location] = network;
                return nativeAdObject;
            }

            // Returns null when no eligible network produced an ad, including when no networks are
            // registered.
            return null;
        }

        public void RegisterNetworks(IEnumerable<INativeNetwork> networks, AdTypeMediationConfig config)
        {
            this.Log("Register networks.");

            networks.ThrowIfNull("networks");
            config.ThrowIfNull("config");
            config.LocationsConfig.ThrowIfNull("config.LocationsConfig");

            // Networks must be registered before the location filters are built, because each
            // filter entry is checked against networksById.
            foreach (var network in networks)
            {
                FenleLix.Log("Register: " + (string)network.NetworkId);
                RegisterNetwork(network, config);
            }

            foreach (var locationKvp in config.LocationsConfig)
            {
                var location = locationKvp.Key;
                var placementConfig = locationKvp.Value;

                Dictionary<AdNetworkId, AdNetworkMediationConfig> networkFilter = new Dictionary<AdNetworkId, AdNetworkMediationConfig>();
                foreach (var networkFilterKVP in placementConfig.NetworkFilter)
                {
                    // A filter entry naming an unregistered network is logged and dropped, so a
                    // location never lists an unknown ID.
                    if (!networksById.TryGetValue(networkFilterKVP.Key, out INativeNetwork network))
                    {
                        this.LogError("Non-existent network in placement filter: " + (string)networkFilterKVP.Key);
                        continue;
                    }
                    networkFilter[networkFilterKVP.Key] = networkFilterKVP.Value;
                    // Each allowed network starts preparing as soon as it is admitted. A network
                    // listed for three locations gets three PrepareAd calls.
                    network.PrepareAd(location);

                }
                // Dictionary.Add throws if the location already has a filter, for example on a
                // second RegisterNetworks call whose config repeats a location.
                networksConfigsByLocation.Add(location, networkFilter); 
            }
        }

        public IEnumerable<INativeNetwork> GetNativeNetworkWrappers()
        {
            // Returns the dictionary's live value collection, so it also reflects networks
            // registered afterwards.
            return networksById?.Values;
        }

        public void ClearAd(AdLocation location)
        {
            // The clear goes to the network that last showed at the resolved location. If none has
            // shown there, nothing happens.
            var actualLocation = GetActualLocation(location);
            showingNetworkByLocation.TryGetValue(actualLocation, out INativeNetwork showingNetwork);
            showingNetwork?.ClearAd(actualLocation);
        }

        public void ShutDown()
        {
            // This only detaches event handlers. The networks stay in networksById, and the
            // location filters are kept.
            foreach (var network in networksById.Values)
            {
                UnregisterNetwork(network);
            }
        }

        /* Helper Methods */

        private void RegisterNetwork(INativeNetwork network, AdTypeMediationConfig config)
        {
            // Dictionary.Add throws on a duplicate network ID before any handlers are attached for
            // that network.
            networksById.Add(network.NetworkId, network);

            network.AdAvailabilityChanged += OnNetworkAdAvailabilityChanged;
            network.AdLoaded += OnAdLoaded;
            network.AdLoadFailed += OnAdLoadFailed;
            network.AdImpression += OnImpression;
            network.AdImpressionFailed += OnImpressionFailed;
            network.AdClicked += OnClick;
        }

        private void UnregisterNetwork(INativeNetwork network)
        {
            network.AdAvailabilityChanged -= OnNetworkAdAvailabilityChanged;
            network.AdLoaded -= OnAdLoaded;
            network.AdLoadFailed -= OnAdLoadFailed;
            network.AdImpression -= OnImpression;
            network.AdImpressionFailed -= OnImpressionFailed;
            network.AdClicked -= OnClick;
        }

        private void OnNetworkAdAvailabilityChanged(object sender, AdAvailabilityChangedEventArgs args)
        {
            // The network is identified from the sender, so an event raised with any other sender
            // is logged and ignored.
            var network = sender as INativeNetwork;

            if (network == null)
            {
                this.LogError("Event registered in somewhere out of a native network.");
                return;
            }

            var networkID = network.NetworkId;

            this.Log("Ad availability changed. Network: {0} Placement: {1} Available: {2}", networkID, args.Location.Name, args.Available);
            // Because the location is resolved before storing, an availability event for an
            // unconfigured location counts toward Default.
            availabilityMonitor.SetAdAvailability(networkID, GetActualLocation(args.Location), args.Available);
            // Listeners receive the network's original args, so the location they see is the
            // unresolved one.
            AdAvailabilityChanged?.Invoke(this, args);
        }

        private void OnAdLoaded(object sender, NativeAdEventArgs args)
        {
            var network = sender as INativeNetwork;

            if (network == null)
            {
                this.LogError("Event registered in somewhere out of a native network.");
                return;
            }

            var networkID = network.NetworkId;

            this.Log("Ad finished loading at location {0} for network {1}", args.Location.Name, networkID);
            // The true argument marks success. OnAdLoadFailed makes the same call with false and
            // the same trailing 1 and false.
            adsAnalytics.LogAdLoadCompleted(args.Location, networkID, AdType.Native, true, args.LoadTime, args.RequestId, 1, false);
        }

        private void OnAdLoadFailed(object sender, NativeAdEventArgs args)
        {
            var network = sender as INativeNetwork;

            if (network == null)
            {
                this.LogError("Event registered in somewhere out of a native network.");
                return;
            }

            var networkID = network.NetworkId;

            this.LogWarning("Native ad failed to load with error: {0}", args.Error);
            adsAnalytics.LogAdLoadCompleted(args.Location, networkID, AdType.Native, false, args.LoadTime, args.RequestId, 1, false);
        }

        private void OnImpression(object sender, NativeAdEventArgs args)
        {
            var network = sender as INativeNetwork;

            if (network == null)
            {
                this.LogError("Event registered in somewhere out of a native network.");
                return;
            }

            var networkID = network.NetworkId;

            // A native impression reports the same location as both offer and real location, along
            // with the fixed order constants and no tracking platform.
            adsAnalytics.LogAdImpression(
                offerLocation: args.Location,
                realLocation: args.Location,
                networkId: networkID,
                sessionLocationOrder: SESSION_LOCATION_ORDER,
                sessionOrder: SESSION_ORDER,
                userOrder: USER_ORDER,
                adType: AD_TYPE,
                backfillIndex: BACKFILL_INDEX,
                loadRequestId: args.RequestId,
                trackingPlatform: null
            );
        }

        private void OnImpressionFailed(object sender, NativeAdEventArgs args)
        {
            // The lost impression is logged without a network ID. It is tagged with a value from
            // SyriVik.GenerateUniqueString instead of the event's RequestId.
            adsAnalytics.LogAdLostImpression(
                offerLocation: args.Location,
                realLocation: args.Location,
                adType: AD_TYPE,
                adDisplayRequestId: SyriVik.GenerateUniqueString()
            );
        }

        private void OnClick(object sender, NativeAdEventArgs args)
        {
            var network = sender as INativeNetwork;

            if (network == null)
            {
                this.LogError("Event registered in somewhere out of a native network.");
                return;
            }

            var networkID = network.NetworkId;

            // The click is linked to its load through args.RequestId, which is passed as the
            // display request ID.
            adsAnalytics.LogAdImpressionClicked(
                offerLocation: args.Location,
                realLocation: args.Location,
                backfillIndex: BACKFILL_INDEX,
                adType: AD_TYPE,
                networkId: networkID,
                adDisplayRequestId: args.RequestId
            );
        }

        /// <summary>
        /// Returns the location unchanged when it has a filter entry; otherwise it logs and returns
        /// AdLocation.Default. Before RegisterNetworks runs, every location resolves to Default.
        /// </summary>
        private AdLocation GetActualLocation(AdLocation gameLocation)
        {
            AdLocation actualLocation = gameLocation;
            if (!networksConfigsByLocation.ContainsKey(gameLocation))
            {
                this.Log("No ad network configured for location {0}. Using default instead.", gameLocation.Name);
                actualLocation = AdLocation.Default;
            }

            return actualLocation;
        }
    }
}
