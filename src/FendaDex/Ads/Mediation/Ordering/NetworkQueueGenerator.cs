using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using FendaDex.Ads.Config;
using FendaDex.GarroNor;

namespace FendaDex.Ads.Mediation.Ordering
{
    /// <summary>
    /// Receives map containing the weights for each ad network and returns an ordered list of ad networks 
    /// to be requested, one by one, until a valid ad is received.
    /// </summary>
    internal class NetworkQueueGenerator : INetworkQueueGenerator
    {
        private const string ERROR_INVALID_NETWORK_PATTERN = "Invalid network config. The network {0} must have either positive weight (is was {1}) or " +
                                                             "non-negative backfill (it was {2}).";

        private List<AdNetworkId> backfill;
        private WeightedRandom<AdNetworkId> networkWeightedRandom;
        
        public NetworkQueueGenerator()
        {
        }

        /// <summary>
        /// Validate runs before anything is built, so a bad config throws and leaves the previous
        /// weighted random and backfill list in place.
        /// </summary>
        public void Init(IDictionary<AdNetworkId, AdNetworkMediationConfig> configsByAdNetwork)
        {
            Validate(configsByAdNetwork);
            
            var weightsByKey = configsByAdNetwork.ToDictionary(pair => pair.Key, pair => pair.Value.Weight);
            
            // Every network goes into the lottery, including those with zero weight; a zero weight
            // only means it can never be drawn.
            networkWeightedRandom = new WeightedRandom<AdNetworkId>(weightsByKey);
            backfill = GenerateBackfillList(configsByAdNetwork);
        }
        
        private static void Validate(IDictionary<AdNetworkId, AdNetworkMediationConfig> weightsByAdNetwork)
        {
            weightsByAdNetwork.ThrowIfNull("weightsByAdNetwork");
            
            foreach (var pair in weightsByAdNetwork)
            {
                var adNetwork = pair.Key;
                var mediationConfig = pair.Value;

                // A network must be reachable one way or the other: either drawable by weight or
                // listed in backfill. Weight zero or below with a negative backfill is rejected.
                if (mediationConfig.Weight <= 0 && mediationConfig.Backfill < 0)
                {
                    string error = ERROR_INVALID_NETWORK_PATTERN.FormatInvariant(adNetwork, mediationConfig.Weight, mediationConfig.Backfill);
                    
                    throw new ArgumentException(error, "weightsByAdNetwork");
                }
            }
        }

        [NotNull]
        public List<AdNetworkId> GetOrder()
        {
            // The drawn network always goes first. The rest follow in backfill order, with the
            // drawn one skipped so it is never requested twice.
            string selectedAdNetwork = LotteryAdNetwork();
            
            var orderedList = new List<AdNetworkId>();

            // If no network is drawn, for example when all weights are zero, the queue is just the
            // backfill list.
            if (!string.IsNullOrEmpty(selectedAdNetwork))
            {
                orderedList.Add(selectedAdNetwork);
            }

            IEnumerable<AdNetworkId> otherNetworks = from adNetworkId in backfill
                                                     where !adNetworkId.Id.EqualsOrdinal(selectedAdNetwork)
                                                     select adNetworkId;
            orderedList.AddRange(otherNetworks);
            
            return orderedList;
        }

        private string LotteryAdNetwork()
        {
            // Set seed to -1 for random seed value (from time)
            return networkWeightedRandom.GetItem();
        }

        [NotNull]
        private static List<AdNetworkId> GenerateBackfillList([NotNull] IDictionary<AdNetworkId, AdNetworkMediationConfig> probabilityConfigs)
        {
            // Networks with a negative backfill are left out of the fallback list and can only
            // appear as the drawn first network. Zero counts as a valid rank, and the lowest rank
            // comes first.
            List<AdNetworkId> backfillList = (from backfillWeight in probabilityConfigs
                                              where backfillWeight.Value.Backfill >= 0
                                              orderby backfillWeight.Value.Backfill
                                              select backfillWeight.Key).ToList();
            return backfillList;
        }
    }
}
