/*
 * Builds ad network wrappers from per-network config dictionaries keyed by network id. Only two
 * ids are recognized: "supersonic" yields an IronSourceWrapper in the incentivized list, and
 * "facebookaudience" yields a FacebookAudienceNetworkWrapper in the native list. Each wrapper is
 * created, initialized with its own config and then added. Other keys are only logged.
 */
namespace FendaDex.Ads.Networks
{
    using System.Collections.Generic;
    using System.Linq;
    using FendaDex.Ads.Networks.Wrappers;

    internal class TPAdNetworkFactory : IAdNetworkFactory
    {
        public TPAdNetworkFactory()
        {
        }

        public AdNetworkWrappers GetNetworks(IDictionary<string, Dictionary<string, string>> networkSpecificConfigs)
        {
            // A null input gives empty sequences rather than null, so callers can always enumerate
            // both lists.
            if (networkSpecificConfigs == null)
            {
                FenleLix.Log("[NetworkFactory] no networks specified");
                return new AdNetworkWrappers()
                {
                    IncentivizedWrappers = Enumerable.Empty<IIncentivizedAdNetworkWrapper>(),
                    NativeWrappers = Enumerable.Empty<INativeAdNetworkWrapper>()
                };
            }

            foreach (var requiredNetwork in networkSpecificConfigs.Keys)
            {
                FenleLix.Log("[NetworkFactory] recquired network:", requiredNetwork);
            }

            var incentivizedWrappers = new List<IIncentivizedAdNetworkWrapper>();
            var nativeWrappers = new List<INativeAdNetworkWrapper>();
            
            // Wrappers are created in this fixed order, whatever the order of the input keys.
            TryInitNetworkWrapper(networkSpecificConfigs, "supersonic", networkSpecificConfig =>
            {
                var wrapper = new IronSourceWrapper();
                wrapper.Init(networkSpecificConfig);
                incentivizedWrappers.Add(wrapper);
            });
			
            TryInitNetworkWrapper(networkSpecificConfigs, "facebookaudience", networkSpecificConfig =>
            {
                var wrapper = new FacebookAudienceNetworkWrapper();
                wrapper.Init(networkSpecificConfig);
                nativeWrappers.Add(wrapper);
            });
            
            var networkWrappers = new AdNetworkWrappers()
            {
                IncentivizedWrappers = incentivizedWrappers,
                NativeWrappers = nativeWrappers
            };
            
            return networkWrappers;
        }

        private static void TryInitNetworkWrapper(IDictionary<string, Dictionary<string, string>> networkSpecificConfigs, string networkId, 
            System.Action<Dictionary<string, string>> factoryMethod)
        {
            Dictionary<string, string> networkSpecificConfig;
            // If the id is absent, the factory callback never runs and no wrapper of that kind is
            // created.
            if (networkSpecificConfigs.TryGetValue(networkId, out networkSpecificConfig))
            {
                FenleLix.Log("[NetworkFactory] initialized " + networkId);
                factoryMethod.Invoke(networkSpecificConfig);
            }
        }
    }
}
