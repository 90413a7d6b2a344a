/*
 * Abstract generic base that mediates between several ad networks of type T and the game's ad
 * locations, with subclasses supplying the network-specific calls. RegisterNetworks stores each
 * new network by id. It then merges every location's network filter into the stored per-location
 * config, re-initializes that location's queue generator and asks each configured network to
 * prepare an ad. Subclasses report loaded or lost ads through OnNetworkAdAvailabilityChanged,
 * which feeds the availability monitor read by HasAvailableAd and GetAvailableNetworkForLocation.
 * Lookups by location depend on RegisterNetworks having configured that location first. Every
 * session start resets two player-prefs entries.
 */
namespace FendaDex.Ads.Mediation
{
	using Common;
	using JetBrains.Annotations;
	using Ordering;
	using System;
	using System.Collections.Generic;
	using System.Linq;
    using App;
    using Config;
    using Info;
    using Persistence;

    internal abstract class AdNetworkMediator<T>
    {

        /// <summary>
        /// Holds one network per id. Only the first instance seen for an id is kept, and later
        /// registrations with the same id are ignored.
        /// </summary>
        protected readonly Dictionary<AdNetworkId, T> NetworksById;
        /// <summary>
        /// Holds a unique string per location and network pair, replaced each time that network is
        /// asked to prepare an ad for that location.
        /// </summary>
        private readonly Dictionary<AdLocation, Dictionary<AdNetworkId, string>> guidByLocation;
        /// <summary>
        /// Holds one queue generator per location. It is created on first registration of the
        /// location and re-initialized on later ones.
        /// </summary>
        private readonly Dictionary<AdLocation, INetworkQueueGenerator> networkQueueByLocation;
        /// <summary>
        /// Holds the merged network configs per location. Whether a location has a key here is what
        /// GetActualLocation treats as "configured".
        /// </summary>
        private readonly Dictionary<AdLocation, Dictionary<AdNetworkId, AdNetworkMediationConfig>> networksConfigsByLocation;
        private readonly IPlayerPrefs playerPrefsManager;
        private readonly INetworkQueueGeneratorFactory queueGeneratorFactory;

        protected AdNetworkMediator(ISession session, INetworkQueueGeneratorFactory queueGeneratorFactory, IPlayerPrefs playerPrefsManager)
        {
            session.ThrowIfNull("session");
            queueGeneratorFactory.ThrowIfNull("queueGeneratorFactory");
            playerPrefsManager.ThrowIfNull("playerPrefsManager");

            this.NetworksById = new Dictionary<AdNetworkId, T>();
            this.networksConfigsByLocation = new Dictionary<AdLocation, Dictionary<AdNetworkId, AdNetworkMediationConfig>>();
            this.guidByLocation = new Dictionary<AdLocation, Dictionary<AdNetworkId, string>>();
            this.networkQueueByLocation = new Dictionary<AdLocation, INetworkQueueGenerator>();
            this.queueGeneratorFactory = queueGeneratorFactory;
            this.playerPrefsManager = playerPrefsManager;

            // Subscribes the reset handler so that it runs on every session start raised by this
            // session.
            session.SessionStart += this.ResetAdsPlayerPrefsWhenSessionStart;
        }

        public event EventHandler<AdAvailabilityChangedEventArgs> AdAvailabilityChanged;
        public event EventHandler NetworksRegistered;

        /// <summary>
        /// When true, HasAvailableAd reports no ad and ValidateNotShowingAd throws.
        /// </summary>
        protected abstract bool AlreadyShowingAd { get; }

        protected abstract string AdType { get; }

        /// <summary>
        ///     Monitors and stores the amount of ads available for each location + ad network pair.
        /// </summary>
        private readonly AdNetworkAvailabilityMonitor availabilityMonitor = new AdNetworkAvailabilityMonitor();


        /// <summary>
        /// Returns the dictionary's live value collection, so networks registered later also appear
        /// in it.
        /// </summary>
        public IEnumerable<T> GetNetworks()
        {
            return this.NetworksById.Values;
        }

        /// <summary>
        /// May be called repeatedly: networks are deduplicated by id and location configs
        /// accumulate. For example, a first call with filter {A} for location L and a second with
        /// {B} leaves L configured with {A, B}. Networks must be added before the filters are
        /// merged, because filter entries naming an unknown network are dropped.
        /// </summary>
        public void RegisterNetworks(IEnumerable<T> adNetworks, AdTypeMediationConfig config)
        {
            Extensions.Log(this, "Registering networks: n = " + adNetworks.Count());
            adNetworks.ThrowIfNull("adNetworks");
            config.ThrowIfNull("config");
            config.LocationsConfig.ThrowIfNull("config.LocationsConfig");

            this.AddNewNetworks(adNetworks);

            foreach (var pair in config.LocationsConfig)
            {
                AdLocation currentLocation = pair.Key;
                AdLocationMediationConfig locationMediationConfig = pair.Value;

                Dictionary<AdNetworkId, AdNetworkMediationConfig> currentLocationNetworks = this.UnionLocationConfigs(currentLocation, locationMediationConfig);

                // The generator is initialized with the whole merged set for the location, not
                // only this call's filter.
                this.InitLocationQueue(currentLocation, currentLocationNetworks);
                this.PrepareAd(currentLocationNetworks, currentLocation);
            }

            // Raised once per call, after every listed location has been processed.
            if (this.NetworksRegistered != null)
            {
                this.NetworksRegistered(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Resolves the location with GetActualLocation, which maps unconfigured locations to the
        /// default.
        /// </summary>
        public bool HasAvailableAd(AdLocation location)
        {
            // Another ad on screen makes every location report no ad, whatever the monitor holds.
            if (this.AlreadyShowingAd)
            {
				Extensions.LogError(this, "Ad not available for location {0} because another ad is being shown.", location.Name);
            }

            return !this.AlreadyShowingAd && this.availabilityMonitor.HasAvailableAd(this.GetActualLocation(location));
        }
		
		/// <summary>
		/// Expects a location already resolved by GetActualLocation. An unconfigured location does
		/// nothing.
		/// </summary>
		protected void PrepareAd(AdLocation actualLocation)
        {
            Dictionary<AdNetworkId, AdNetworkMediationConfig> currentLocationNetworks;
            if (this.networksConfigsByLocation.TryGetValue(actualLocation, out currentLocationNetworks))
            {
                this.PrepareAd(currentLocationNetworks, actualLocation);
            }
        }

        protected void ValidateNotShowingAd()
        {
            if (this.AlreadyShowingAd)
            {
                throw new InvalidOperationException("Can't show ad while another ad is being shown.");
            }
        }

        /// <summary>
        /// Called once per new network id, right after the network is stored in NetworksById.
        /// </summary>
        protected abstract void RegisterNetwork(T network);

        protected abstract AdNetworkId GetNetworkId(T network);

        protected abstract void PrepareNetworkAd(T network, AdLocation location);

        /// <summary>
        /// The monitor is updated before the event is raised, so handlers that query HasAvailableAd
        /// see the new state.
        /// </summary>
        protected void OnNetworkAdAvailabilityChanged(AdNetworkId networkId, AdLocation location, bool available)
        {
            this.availabilityMonitor.SetAdAvailability(networkId, location, available);
            if (this.AdAvailabilityChanged != null)
            {
                this.AdAvailabilityChanged(this, new AdAvailabilityChangedEventArgs(location, available));
            }
        }

        /// <summary>
        /// If <paramref name="gameLocation"/> is not configured, will use the default
        /// </summary>
        protected AdLocation GetActualLocation(AdLocation gameLocation)
        {
            AdLocation actualLocation = gameLocation;
            // A location counts as configured even if its stored network config is empty.
            if (!this.networksConfigsByLocation.ContainsKey(actualLocation))
            {
                Extensions.Log(this, "No ad network configured for location {0}. Using default instead.", gameLocation.Name);
                actualLocation = AdLocation.Default;
            }

            return actualLocation;
        }

        /// <summary>
        /// Networks are tried in the order the location's generator returns on this call, and the
        /// first with an available ad wins. For example, order [B, A] with only A loaded returns A.
        /// If none has an ad, default(T) is returned, which is null for reference types.
        /// </summary>
        protected T GetAvailableNetworkForLocation(AdLocation actualLocation)
        {
            IEnumerable<AdNetworkId> adNetworkIds = this.GetNetworkPriorityForLocation(actualLocation);

            foreach (var networkId in adNetworkIds)
            {
                if (!this.availabilityMonitor.HasAvailableAd(actualLocation, networkId))
                {
                    continue;
                }

                // The queue generator is only initialized with ids taken from the merged config,
                // and those ids were all checked against NetworksById.
                T network = this.NetworksById[networkId];
                Extensions.Log(this, "Found available network with id {0} for placement {1}", this.GetNetworkId(network), actualLocation);

                return network;
            }

            Extensions.Log(this, "No available network was found for placement {0}", actualLocation);

            return default(T);
        }

        /// <summary>
        /// Goes through the networks' list, initializing and registering those that weren't already.
        /// </summary>
        private void AddNewNetworks(IEnumerable<T> adNetworks)
        {
            // The network is stored before the subclass RegisterNetwork call runs.
            foreach (T network in adNetworks)
            {
                AdNetworkId networkId = this.GetNetworkId(network);

                // network already registered
                if (this.NetworksById.ContainsKey(networkId))
                {
                    continue;
                }

                this.NetworksById.Add(networkId, network);
                this.RegisterNetwork(network);

                Extensions.Log(this, "Registering networkId: {0}", networkId);
            }
        }

		/// <summary>
		/// Every configured network for the location is asked to prepare, not only the first in
		/// priority.
		/// </summary>
		private void PrepareAd(Dictionary<AdNetworkId, AdNetworkMediationConfig> currentLocationNetworks, AdLocation currentLocation)
        {
            // prepares the ads for this location
            foreach (AdNetworkId networkId in currentLocationNetworks.Keys)
            {
                T currentNetwork = this.NetworksById[networkId];
                this.PrepareAd(currentNetwork, currentLocation);
            }
        }

        private void PrepareAd(T network, AdLocation location)
        {
            AdNetworkId networkId = this.GetNetworkId(network);

            // A pair whose ad is already available is left alone, so its unique id is kept and no
            // second load is started.
            if (this.availabilityMonitor.HasAvailableAd(location, networkId))
            {
                return;
            }

            Extensions.Log(this, "Preparing Ad for {0} ad network with location {1}", networkId, location);
            // A fresh id replaces any earlier one for this pair before the subclass is asked to
            // load.
            this.GenerateUniqueId(location, networkId);
            this.PrepareNetworkAd(network, location);
        }

        /// <summary>
        /// Returns the empty string when no id was ever generated for the pair. As a side effect it
        /// creates the location's inner map.
        /// </summary>
        private string GetUniqueId(AdLocation location, AdNetworkId networkId)
        {
            var guidByNetworkId = this.EnsureGuidByNetworkId(location);
            string uniqueId;

            return !guidByNetworkId.TryGetValue(networkId, out uniqueId) ? string.Empty : uniqueId;
        }

        private void GenerateUniqueId(AdLocation location, AdNetworkId networkId)
        {
            var guidByNetworkId = this.EnsureGuidByNetworkId(location);
            guidByNetworkId[networkId] = SyriVik.GenerateUniqueString();
        }

        private Dictionary<AdNetworkId, string> EnsureGuidByNetworkId(AdLocation location)
        {
            // Creates the location's inner map on first access, so the indexer below finds it.
            this.guidByLocation.Ensure(location, () => new Dictionary<AdNetworkId, string>());
            
            return this.guidByLocation[location];
        }

        private Dictionary<AdNetworkId, AdNetworkMediationConfig> UnionLocationConfigs(AdLocation location, AdLocationMediationConfig locationMediationConfig)
        {
            // The location gets its entry before the filter is checked. If none of the filter's
            // networks is known, it still stays configured, with an empty set.
            var result = this.networksConfigsByLocation.Ensure(location, () => new Dictionary<AdNetworkId, AdNetworkMediationConfig>());
            
            locationMediationConfig.ThrowIfNull("locationMediationConfig");
            locationMediationConfig.NetworkFilter.ThrowIfNull("locationMediationConfig.NetworkFilter");

            foreach (var networkFilter in locationMediationConfig.NetworkFilter)
            {
                AdNetworkId networkId = networkFilter.Key;
                networkId.Id.ThrowIfNullOrEmpty("networkFilter.Key");

                T network;
                if (!this.NetworksById.TryGetValue(networkFilter.Key, out network))
                {
                    // An unknown network id is logged and skipped rather than thrown. A known id
                    // overwrites any config stored earlier for the same id.
                    Extensions.LogError(this, "Non-existent network in placement filter: " + (string)networkFilter.Key);
                }
                else
                {
                    result[networkFilter.Key] = networkFilter.Value;
                }
            }

            return result;
        }

        private void ResetAdsPlayerPrefsWhenSessionStart(object sender, EventArgs e)
        {
            this.playerPrefsManager.Set("sessionOrder", 0d);
            this.playerPrefsManager.Set("sessionLocOrder", new Dictionary<string, double>());
        }

        private void InitLocationQueue(AdLocation location, IDictionary<AdNetworkId, AdNetworkMediationConfig> currentLocationNetworks)
        {
            Extensions.Log(this, "Init location queue for: " + location.Name);

            // The factory is only called the first time a location is seen. Later registrations
            // re-initialize the same generator.
            INetworkQueueGenerator orderGenerator = this.networkQueueByLocation.Ensure(location, () => this.queueGeneratorFactory.Create());
            orderGenerator.Init(currentLocationNetworks);
        }

        /// <summary>
        /// Returns the Network's priority for the given location
        /// </summary>
        private IEnumerable<AdNetworkId> GetNetworkPriorityForLocation(AdLocation actualLocation)
        {
            // The indexer requires that the location was registered; callers pass locations
            // resolved by GetActualLocation.
            var generator = this.networkQueueByLocation[actualLocation];
            var priority = generator.GetOrder();

            return priority;
        }
	}
}
