using System.Collections.Generic;
using SimpleJSON;
using FendaDex.Ads.AdInterstitial;
using FendaDex.Ads.AdRewarded;
using FendaDex.Ads.Config;
using UnityEngine;

namespace FendaDex.Ads.Networks.IS
{
    internal class IronSourceInitializer : IAdNetworkInitializer
    {
        public const string NETWORK_ID = "supersonic";
        private const string CONFIG_APP_KEY = "appKey";

        private AdNetworkWrappers networkWrappers = new AdNetworkWrappers();

        public AdNetworkWrappers Initialize(IDictionary<AdNetworkId, AdNetworkParameters> networkSpecificConfigs, bool hasConsented)
        {
            var iiObj = Object.FindObjectOfType<IronSourceEvents>();

            if (iiObj != null && networkWrappers != null)
            {
                return networkWrappers;
            }

            networkWrappers = new AdNetworkWrappers();

            var iiGameObject = new GameObject("IronSourceObject");
            iiObj = iiGameObject.AddComponent<IronSourceEvents>();
            IronSourceConfig.Instance.setClientSideCallbacks(true);
            IronSource.Agent.setConsent(hasConsented);
            iiGameObject.AddComponent<IronSourceMonobehaviour>();

            Object.DontDestroyOnLoad(iiObj);

            AdNetworkParameters adNetConfig;
            if (!networkSpecificConfigs.TryGetValue((AdNetworkId)NETWORK_ID, out adNetConfig))
            {
                this.Log("No config for this network.");
                return networkWrappers;
            }

            this.Log("Initializing supersonic");

            JSONNode value;
            if (!adNetConfig.SpecificInfo.TryGetValue(CONFIG_APP_KEY, out value))
            {
                this.LogError("No appKey defined for this network.");
                return networkWrappers;
            }

            string appKey = value.Value;
            this.Log("Initialized with appKey: ", appKey);

            var rw = new RewardedIronSourceWrapper(appKey);
            var iw = new InterstitialIronSourceWrapper(appKey);
            
            IronSource.Agent.init(appKey, IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL);
            this.Log("Initializing IronSource Rewarded Videos with appKey {0}", appKey);

            // Without SUPERVERSION the rewarded wrapper is a placeholder with no IronSource support.
            #if SUPERVERSION
            networkWrappers.Add(rw);
            #endif
            networkWrappers.Add(iw);

            if (TPBuildInfo.GetBuildInfo().debug)
            {
                IronSource.Agent.validateIntegration();
                string adId = IronSource.Agent.getAdvertiserId();
                this.Log("AdvertiserId: {0}", adId);
            }

            return networkWrappers;

        }
    }
}
