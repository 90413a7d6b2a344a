/*
 * An app component that owns the rewarded, native, interstitial and banner mediators and exposes
 * them to the game. Initialize asks the config provider for the ads config asynchronously. The
 * callback creates the mediators, builds the network wrappers, removes from each location's
 * network filter any network that has no wrapper, and then hands the wrappers to each mediator
 * whose ad type appears in the config. Initialized turns true only after that callback, and the
 * four properties return null before it. Shutdown stops the rewarded and interstitial mediators
 * and resets the flag.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using FendaDex.Ads.AdBanner;
using FendaDex.Ads.AdInterstitial;
using FendaDex.Ads.AdNative;
using FendaDex.Ads.AdRewarded;
using FendaDex.Ads.Config;
using FendaDex.Ads.Config.Json;
using FendaDex.Ads.Config.Json.Parse;
using FendaDex.Ads.Config.Json.Validation;
using FendaDex.Ads.Config.OldConfigs;
using FendaDex.Ads.Config.OldConfigs.Json;
using FendaDex.Ads.Mediation;
using FendaDex.App;
using FendaDex.PrivacyPolicy;

namespace FendaDex.Ads
{
    public class TPAds : ITPAppComponent, ITPAds
    {
        private readonly IAdConfigProvider configProvider;
        private readonly IAdNetworkFactory networkFactory;
        private readonly IAdMediatorFactory mediatorFactory;
        private readonly ISession sessionManager;

        private IRewardedMediator rewardedMediator;
        private INativeAdNetworkMediator nativeMediator;
        private IInterstitialMediator interstitialMediator;
        private IBannerAdNetworkMediator bannerMediator;
        /// <summary>
        /// Set only at the end of InitializeMediators and cleared by Shutdown.
        /// </summary>
        private bool initialized;

        internal TPAds(IAdConfigProvider configProvider,
                       IAdNetworkFactory networkFactory,
                       [NotNull] IAdMediatorFactory mediatorFactory,
                       [NotNull] ISession sessionManager)
        {
            Extensions.ThrowIfNull(sessionManager, "sessionManager");
            Extensions.ThrowIfNull(mediatorFactory, "mediatorFactory");
            Extensions.ThrowIfNull(configProvider, "configProvider");
            Extensions.ThrowIfNull(networkFactory, "networkFactory");

            this.configProvider = configProvider;
            this.networkFactory = networkFactory;
            this.mediatorFactory = mediatorFactory;
            this.sessionManager = sessionManager;
        }

        /// <summary>
        /// Each of these properties is null until the config callback has run.
        /// </summary>
        public IRewardedAds Rewarded
        {
            get { return rewardedMediator; }
        }

        public INativeAds Native
        {
            get { return nativeMediator; }
        }

        public IInterstitialAds Interstitial
        {
            get { return interstitialMediator; }
        }

        public IBannerAds Banner
        {
            get { return bannerMediator; }
        }
        
        void ITPAppComponent.Initialize()
        {
            // Returns at once; the mediators and the Initialized flag wait for the callback.
            configProvider.GetConfigAsync(InitializeMediators);
        }

        void ITPAppComponent.Shutdown()
        {
            // The mediators do not exist until the config callback has run.
            if (rewardedMediator != null)
            {
                rewardedMediator.Shutdown();
                interstitialMediator.Shutdown();
            }
            // A relaunch then waits for the new mediators before the game asks for them.
            initialized = false;
        }

        /// <summary>
        /// This component ignores pause, resume, focus and persist notifications.
        /// </summary>
        void ITPAppComponent.NotifyAppPause()
        {
        }

        void ITPAppComponent.NotifyAppResume()
        {
        }

        void ITPAppComponent.NotifyGotFocus()
        {
        }

        void ITPAppComponent.NotifyLostFocus()
        {
        }

        void ITPAppComponent.ForcePersist()
        {
        }

        bool ITPAppComponent.Initialized()
        {
            return initialized;
        }

        private void InitializeMediators(AdsConfig config)
        {
            FenleLix.Log("Creating mediators");

            // Mediators are created even for a null config; InitializeNetworks then returns early,
            // so they get no networks, but initialized is still set.
            AdMediators mediators = mediatorFactory.Create(sessionManager, config);

            interstitialMediator = mediators.Interstitial;
            bannerMediator = mediators.Banner;
            nativeMediator = mediators.Native;
            rewardedMediator = mediators.Rewarded;

            InitializeNetworks(config);

            initialized = true;
        }

        private void InitializeNetworks(AdsConfig config)
        {
            if (config == null)
            {
                return;
            }

            if (FenleLix.IsDebug)
            {
                // In debug builds, the parsed config text is passed to
                // FenleLixUI.SetAdsParsedConfig.
                FenleLixUI.SetAdsParsedConfig(config.ToString());
            }

            AdNetworkWrappers networks = networkFactory.GetNetworks(config.NetworkParameters);
            // Trimming runs before the mediators are initialized, so rewarded and interstitial
            // filters name only networks with a built wrapper.
            TrimNetworksFromConfigs(config, networks);

            // Each mediator is initialized only if its ad type has a mediation entry; native and
            // banner filters are not trimmed.
            if (config.MediationConfigs.ContainsKey(AdType.Rewarded))
            {
                AdTypeMediationConfig mediationConfig = config.MediationConfigs[AdType.Rewarded];
                rewardedMediator.Init(mediationConfig, networks.RewardedWrappers);
            }

            if (config.MediationConfigs.ContainsKey(AdType.Native))
            {
                nativeMediator.RegisterNetworks(networks.NativeWrappers, config.MediationConfigs[AdType.Native]);
            }

            if (config.MediationConfigs.ContainsKey(AdType.Interstitial))
            {
                AdTypeMediationConfig mediationConfig = config.MediationConfigs[AdType.Interstitial];
                interstitialMediator.Init(mediationConfig, networks.InterstitialWrappers);
            }
            
            if (config.MediationConfigs.ContainsKey(AdType.Banner))
            {
                bannerMediator.Init(networks.BannerWrappers, config.MediationConfigs[AdType.Banner]);
            }
        }

        private void TrimNetworksFromConfigs(AdsConfig config, AdNetworkWrappers networks)
        {
            if (config.MediationConfigs.ContainsKey(AdType.Rewarded))
            {
                Trim(config.MediationConfigs[AdType.Rewarded], networks.RewardedWrappers);
            }

            if (config.MediationConfigs.ContainsKey(AdType.Interstitial))
            {
                Trim(config.MediationConfigs[AdType.Interstitial], networks.InterstitialWrappers);
            }
        }

        /// <summary>
        /// Edits the config in place. Example: wrappers exist for vungle and X, and a location
        /// filter holds {vungle, Y}, so Y is removed and vungle is kept.
        /// </summary>
        private void Trim<TNetwork>(AdTypeMediationConfig mediationConfig, ICollection<TNetwork> networks)
            where TNetwork : global::FendaDex.Ads.Networks.INetwork
        {
            var availableNetworks = new HashSet<AdNetworkId>();

            foreach (TNetwork network in networks)
            {
                availableNetworks.Add(network.NetworkId);
            }

            foreach (AdLocationMediationConfig locationConfig in mediationConfig.LocationsConfig.Values)
            {
                // The keys are copied to a list first, because removing from the dictionary while
                // enumerating it would throw.
                List<AdNetworkId> requriedNetworks = locationConfig.NetworkFilter.Keys.ToList();

                foreach (AdNetworkId requriedNetwork in requriedNetworks)
                {
                    if (!availableNetworks.Contains(requriedNetwork))
                    {
                        locationConfig.NetworkFilter.Remove(requriedNetwork);
                    }
                }
            }
        }
    }
}
