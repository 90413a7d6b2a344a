/*
 * Builds the AdMob wrapper set from the config stored under the network id adx. It starts the
 * AdMob SDK with the configured appId. When banner placements are configured, it adds one banner
 * wrapper that holds them. A missing config or appId yields an empty set.
 */
using System.Collections.Generic;
using FendaDex.Ads.Config;
using FendaDex.Persistence;
using FendaDex.GarroNor;
using GoogleMobileAds.Api;

namespace FendaDex.Ads.AdBanner
{
    internal class AdMobInitializer : IAdNetworkInitializer
    {
        private const string NETWORK_ID = "adx";
        private const string APP_ID_KEY = "appId";

        public AdMobInitializer()
        {
        }

        public AdNetworkWrappers Initialize(IDictionary<AdNetworkId, AdNetworkParameters> networkSpecificConfigs, bool hasConsented)
        {
            AdNetworkWrappers adMobWrapper = new AdNetworkWrappers();
            
            AdNetworkParameters adxParameters;
        
            if (!networkSpecificConfigs.TryGetValue(NETWORK_ID, out adxParameters))
            {
                this.Log("No config for this network.");
                
                return adMobWrapper;
            }
            
            // The appId is checked before MobileAds.Initialize, so this method never starts the
            // SDK without one.
            if (!adxParameters.SpecificInfo.TryGetValue(APP_ID_KEY, out SimpleJSON.JSONNode appIdNode))
            {
                this.LogError("No appId defined for this network.");
                
                return adMobWrapper;
            }
            
            string appId = appIdNode.Value;
            // The SDK is started even if no banner placements are found below.
            MobileAds.Initialize(appId);
            
            var objectSerializer = TPObjectSerializer.Instance;
        
            if (LocationPlacementIdMap.TryGetPlacementMapFromNetworkConfig(
                adxParameters.SpecificInfo,
                AdType.Banner,
                objectSerializer,
                out Dictionary<AdLocation, string> bannerPlacementIds))
            {
                // The consent flag is passed through so each banner request can choose
                // non-personalized ads.
                AdMobBannerWrapper bannerWrapper = new AdMobBannerWrapper(objectSerializer, NETWORK_ID, hasConsented);
                bannerWrapper.Init(bannerPlacementIds);
            
                adMobWrapper.Add(bannerWrapper);
            }
            
            return adMobWrapper;
        }
    }
}
