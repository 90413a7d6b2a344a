/*
 * Builds the ad network wrappers for the networks named in the ads config. The constructor reads
 * consent from the privacy policy once and prepares a fixed list of initializers. GetNetworks
 * handles the dummy and Vungle entries itself through TryInitNetworkWrapper, then lets each
 * initializer add its own wrappers, merging everything into one AdNetworkWrappers.
 * TryInitNetworkWrapper runs a factory only when its id is in the config, and it logs an
 * ArgumentException instead of rethrowing it, so one bad network config does not stop the rest.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using SimpleJSON;
using FendaDex.Ads.AdBanner;
using FendaDex.Ads.AdInterstitial;
using FendaDex.Ads.AdNative;
using FendaDex.Ads.AdRewarded;
using FendaDex.Ads.Config;
using FendaDex.Ads.Networks;
using FendaDex.Ads.Networks.Vungle;
using FendaDex.PrivacyPolicy;
using UnityEngine;

namespace FendaDex.Ads
{
    internal class TPAdNetworkFactory : IAdNetworkFactory
    {
        private readonly IEnumerable<IAdNetworkInitializer> networkInitializers;
        /// <summary>
        /// Copied once in the constructor; later changes to the privacy policy are not seen by this
        /// factory.
        /// </summary>
        private bool hasConsented;

        public TPAdNetworkFactory([NotNull] IPrivacyPolicy privacyPolicy)
        {
            Extensions.ThrowIfNull(privacyPolicy, "privacyPolicy");

            hasConsented = privacyPolicy.HasConsented;
            // Runs in list order after the networks built directly in GetNetworks.
            networkInitializers = new List<IAdNetworkInitializer>
                                  {
                                      new global::FendaDex.Ads.AdBanner.AdMobInitializer(),
                                      new global::FendaDex.Ads.Networks.FacebookAudience.FanInitializer(),
                                      new global::FendaDex.Ads.Networks.IS.IronSourceInitializer()
                                  };
        }
        
        public AdNetworkWrappers GetNetworks(IDictionary<AdNetworkId, AdNetworkParameters> networkSpecificConfigs)
        {
            var result = new AdNetworkWrappers();

            // A null config yields an empty set and no initializer runs.
            if (networkSpecificConfigs == null)
            {
                Extensions.Log(this, "no networks specified");
                return result;
            }

            foreach (var id in networkSpecificConfigs.Keys)
            {
                Extensions.Log(this, "required network:", id);
            }

            // The "dummy" key is checked twice, once for the rewarded and native wrappers and once
            // for the interstitial wrapper; the key alone is not enough, since a dummyAds build or
            // the editor is also required.
            TryInitNetworkWrapper(networkSpecificConfigs, "dummy",
                delegate(Dictionary<string, JSONNode> networkSpecificConfig)
                {
                    if (TPBuildInfo.GetBuildInfo().dummyAds || Application.isEditor)
                    {
                        var wrapper = new RewardedDummyWrapper();
                        wrapper.Init();
                        result.Add(wrapper);
                    
                        var adnWrapper = new NativeDummyWrapper();
                        adnWrapper.Init();
                        result.Add(adnWrapper);
                    }
                });

            TryInitNetworkWrapper(networkSpecificConfigs, "dummy",
                delegate(Dictionary<string, JSONNode> networkSpecificConfig)
                {
                    if (TPBuildInfo.GetBuildInfo().dummyAds || Application.isEditor)
                    {
                        var wrapper = new InterstitialDummyWrapper();
                        wrapper.Init();
                        result.Add(wrapper);
                    }
                });
           

            // If Init throws for a missing app id, result.Add is skipped; if only the placement
            // map is missing, Init returns normally and the wrapper is still added.
            TryInitNetworkWrapper(networkSpecificConfigs, "vungle",
                delegate(Dictionary<string, JSONNode> networkSpecificConfig)
                {
                    var wrapper = new RewardedVungleWrapper();
                    wrapper.Init(networkSpecificConfig, hasConsented);
                    result.Add(wrapper);
                });

            // AdNetworkWrappers.Concat appends the wrappers these initializers build to result.
            foreach (IAdNetworkInitializer networkInitializer in networkInitializers)
            {
                // Each initializer receives the whole config dictionary and the consent flag, not
                // a single entry.
                AdNetworkWrappers networks = networkInitializer.Initialize(networkSpecificConfigs, hasConsented);
                result.Concat(networks);
            }


            return result;
        }

        private static void TryInitNetworkWrapper(IDictionary<AdNetworkId, AdNetworkParameters> networkSpecificConfigs, string networkId,
                                                  Action<Dictionary<string, JSONNode>> factoryMethod)
        {
            try
            {
                AdNetworkParameters parameters;
                // The string id is converted to AdNetworkId for the lookup.
                if (networkSpecificConfigs.TryGetValue(networkId, out parameters))
                {
                    FenleLix.Log("[TPAdNetworkFactory] initialized " + networkId);
                    factoryMethod(parameters.SpecificInfo);
                }
            }
            catch (ArgumentException exception)
            {
                FenleLix.LogError("[TPAdNetworkFactory] " + exception.Message);
            }
        }
    }
}
