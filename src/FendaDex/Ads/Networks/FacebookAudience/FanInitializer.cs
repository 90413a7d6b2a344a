/*
 * Builds the Facebook Audience Network wrappers from the config stored under facebookaudience.
 * Native and rewarded wrappers are created independently, each only when its own placement map is
 * present. The returned collection may therefore hold none, one or both of them.
 */
using System.Collections.Generic;
using SimpleJSON;
using FendaDex.Ads.AdNative;
using FendaDex.Ads.Config;
using FendaDex.Persistence;
using FendaDex.GarroNor;

namespace FendaDex.Ads.Networks.FacebookAudience
{
    internal class FanInitializer : IAdNetworkInitializer
    {
        public const string NETWORK_ID = "facebookaudience";

        public FanInitializer()
        {
        }

        public AdNetworkWrappers Initialize(IDictionary<AdNetworkId, AdNetworkParameters> networkSpecificConfigs, bool hasConsented)
        {
            AdNetworkWrappers wrapper = new AdNetworkWrappers();

            // A missing network entry returns an empty collection rather than failing.
            if (!networkSpecificConfigs.TryGetValue(NETWORK_ID, out AdNetworkParameters adParameters))
            {
                this.Log("No config for this network.");
                
                return wrapper;
            }

            this.Log("Initializing facebookaudience");

            // A missing native map does not stop the rewarded lookup below.
            if (TryGetPlacementMap(adParameters.SpecificInfo, AdType.Native, out LocationPlacementIdMap nativeMap))
            {
                NativeFanWrapper nativeFanWrapper = new NativeFanWrapper(NETWORK_ID, nativeMap);
                wrapper.Add(nativeFanWrapper);
            }

            if (TryGetPlacementMap(adParameters.SpecificInfo, AdType.Rewarded, out LocationPlacementIdMap rewardedMap))
            {
                RewardedFanWrapper rewardedFanWrapper = new RewardedFanWrapper(NETWORK_ID, rewardedMap);
                
                wrapper.Add(rewardedFanWrapper);
            }
            
            return wrapper;
        }

        /// <summary>
        /// Reads the placement ids for one ad type and wraps them in a LocationPlacementIdMap; on
        /// failure it logs the type and sets the out value to null.
        /// </summary>
        private bool TryGetPlacementMap(
            Dictionary<string, JSONNode> config,
            AdType networkType,
            out LocationPlacementIdMap placementMap)
        {
            // Uses the shared serializer instance to parse the placement ids for the requested
            // type.
            if (LocationPlacementIdMap.TryGetPlacementMapFromNetworkConfig(config, networkType, TPObjectSerializer.Instance, out Dictionary<AdLocation, string> rewardedIdsByLocation))
            {
                placementMap = new LocationPlacementIdMap(rewardedIdsByLocation);
                return true;
            }

            this.Log("No network configurations for the network type: {0}", networkType);

            placementMap = null;
            return false;
        }
    }
}
