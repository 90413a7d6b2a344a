/*
 * Keeps one queue generator per location, built in Init from that location's network filter, and
 * caches the most recent network order produced for each location.
 */
namespace FendaDex.Ads.Mediation.Ordering
{
    using System;
    using System.Collections.Generic;
    using Config;

    internal class NetworkQueueManager : INetworkQueueManager
    {
        private readonly INetworkQueueGeneratorFactory networkQueueFactory;
        private readonly Dictionary<AdLocation, INetworkQueueGenerator> generatorsByLocation = new Dictionary<AdLocation, INetworkQueueGenerator>();
        private readonly Dictionary<AdLocation, IList<AdNetworkId>> queueByLocation = new Dictionary<AdLocation, IList<AdNetworkId>>();

        public NetworkQueueManager(INetworkQueueGeneratorFactory networkQueueFactory)
        {
            Extensions.ThrowIfNull(networkQueueFactory, "queueFactory");

            this.networkQueueFactory = networkQueueFactory;
        }

        /// <summary>
        /// Uses Dictionary.Add, so calling Init again with a location that is already present
        /// throws ArgumentException.
        /// </summary>
        public void Init(IDictionary<AdLocation, AdLocationMediationConfig> locationConfig)
        {
            Extensions.ThrowIfNull(locationConfig, "config");

            foreach (var pair in locationConfig)
            {
                var networkQueueGenerator = this.networkQueueFactory.Create();
                Dictionary<AdNetworkId, AdNetworkMediationConfig> networkFilter = pair.Value.NetworkFilter;

                networkQueueGenerator.Init(networkFilter);
                this.generatorsByLocation.Add(pair.Key, networkQueueGenerator);
            }
        }

        public IList<AdNetworkId> GetNewQueue(AdLocation location)
        {
            INetworkQueueGenerator generator;
            if (!this.generatorsByLocation.TryGetValue(location, out generator))
            {
                // Locations that were not passed to Init have no generator and are rejected.
                throw new ArgumentException("no QueueGenerator for location {0}".FormatInvariant(location));
            }

            List<AdNetworkId> newQueue = generator.GetOrder();
            // Each call asks the generator for a fresh order and replaces the cached one.
            this.queueByLocation[location] = newQueue;

            return newQueue;
        }

        public IList<AdNetworkId> GetCurrentQueue(AdLocation location)
        {
            // Returns the cached queue, or builds one on first request for the location.
            return !this.queueByLocation.ContainsKey(location) 
                ? this.GetNewQueue(location) 
                : this.queueByLocation[location];
        }
    }
}
