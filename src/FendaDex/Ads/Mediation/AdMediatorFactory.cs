/*
 * Builds the four ad mediators from one session and ads config and wires each one to shared
 * services. The interstitial and rewarded mediators share one AdCriteriaFactory and one
 * MediatorInfoState. Each of them still gets its own PreLoadManager with a fresh loader, queue
 * managers and availability monitor. The native mediator takes only analytics, and the banner
 * mediator takes analytics, a queue generator factory and the session. The config itself is used
 * here only to size the mediator info history.
 */
using JetBrains.Annotations;
using FendaDex.Ads.AdInterstitial;
using FendaDex.Ads.AdBanner;
using FendaDex.Ads.AdNative;
using FendaDex.Ads.AdRewarded;
using FendaDex.Ads.Config;
using FendaDex.Ads.Mediation.Criteria;
using FendaDex.Ads.Mediation.Info;
using FendaDex.Ads.Mediation.Loading;
using FendaDex.Ads.Mediation.Ordering;
using FendaDex.Ads.Networks;
using FendaDex.App;
using FendaDex.Persistence;
using FendaDex.GarroNor.Time;

namespace FendaDex.Ads.Mediation
{
    internal class AdMediatorFactory : IAdMediatorFactory
    {
        private readonly TPArguments arguments;
        private readonly IAdsAnalytics adsAnalytics;

        /// <summary>
        /// Lower bound for the info history size; larger location caps in the config raise it.
        /// </summary>
        private const int DEFAULT_INFO_MEDIATOR_AD_HISTORY_SIZE = 10;


        public AdMediatorFactory([NotNull] TPArguments arguments, [NotNull] IAdsAnalytics adsAnalytics)
        {
            arguments.ThrowIfNull(nameof(arguments));
            adsAnalytics.ThrowIfNull(nameof(adsAnalytics));

            this.arguments = arguments;
            this.adsAnalytics = adsAnalytics;
        }

        public AdMediators Create(ISession session, AdsConfig config)
        {
            AdMediators mediators = new AdMediators();
            // This factory feeds only the banner mediator; the interstitial and rewarded mediators
            // receive the separate instance made below.
            INetworkQueueGeneratorFactory networkQueueGeneratorFactory = new QueueGeneratorFactory();
            ITimeService timeService = NativeTimeService.Instance;
            ITimerFactory timerFactory = FenviZo.Instance;
            ITPObjectSerializer objectSerializer = TPObjectSerializer.Instance;
            INetworkQueueGeneratorFactory queueGeneratorFactory = new QueueGeneratorFactory();
            var adCriteriaFactory = new AdCriteriaFactory(arguments, timeService);
            // Built once and passed to both the interstitial and rewarded mediators, so both read
            // and update the same info state.
            var mediatorInfoState = CreateMediationInfoState(config, timeService, objectSerializer, session);


            // adCriteriaFactory implements both criteria factory interfaces, so the same object
            // serves both mediators.
            mediators.Interstitial = CreateInterstitialMediator(adCriteriaFactory, queueGeneratorFactory, adsAnalytics, timerFactory, mediatorInfoState, timeService);
            mediators.Rewarded = CreateRewardedMediator(adCriteriaFactory, queueGeneratorFactory, adsAnalytics, timerFactory, mediatorInfoState, timeService);
            // The native mediator is built from analytics alone and ignores the config and
            // session.
            mediators.Native = new SimpleNativeAdNetworkMediator(adsAnalytics);
            mediators.Banner = new SimpleBannerAdNetworkMediator(networkQueueGeneratorFactory, session, adsAnalytics);

            return mediators;
        }

        private static IMediatorInfoState CreateMediationInfoState(AdsConfig config, ITimeService timeService, ITPObjectSerializer objectSerializer, ISession session)
        {
            int maximumCapSize = GetMaximumCapSize(config);

            var mediatorInfoState = new MediatorInfoState(maximumCapSize, timeService, objectSerializer, session);
            return mediatorInfoState;
        }

        /// <summary>
        /// Unlike the interstitial mediator, the rewarded mediator also takes the timer factory
        /// directly.
        /// </summary>
        private static IRewardedMediator CreateRewardedMediator(IRewardedCriteriaFactory criteriaFactory, INetworkQueueGeneratorFactory networkQueueGeneratorFactory, IAdsAnalytics adsAnalytics,
            ITimerFactory timerFactory, IMediatorInfoState mediationInfoState, ITimeService timeService)
        {
            var adLoader = new AdLoader<IRewardedNetwork>(timerFactory, timeService);
            var preLoadManager = CreatePreLoadManager(networkQueueGeneratorFactory, adLoader, adsAnalytics, timerFactory, mediationInfoState);

            var rewardedMediator = new RewardedMediator(preLoadManager, mediationInfoState, criteriaFactory, adsAnalytics, timerFactory);

            return rewardedMediator;
        }

        private static IInterstitialMediator CreateInterstitialMediator(IInterstitialCriteriaFactory criteriaFactory, INetworkQueueGeneratorFactory networkQueueGeneratorFactory, IAdsAnalytics adsAnalytics,
            ITimerFactory timerFactory, IMediatorInfoState mediationInfoState, ITimeService timeService)
        {
            var adLoader = new AdLoader<IInterstitialNetwork>(timerFactory, timeService);
            var preLoadManager = CreatePreLoadManager(networkQueueGeneratorFactory, adLoader, adsAnalytics, timerFactory, mediationInfoState);

            var interstitialMediator = new InterstitialMediator(preLoadManager, mediationInfoState, criteriaFactory, adsAnalytics);

            return interstitialMediator;
        }

        /// <summary>
        /// Called once per ad type, so interstitial and rewarded never share queue managers, a
        /// location queue manager or an availability monitor.
        /// </summary>
        private static PreLoadManager<T> CreatePreLoadManager<T>(INetworkQueueGeneratorFactory networkQueueGeneratorFactory, IAdLoader<T> adLoader, IAdsAnalytics adsAnalytics, ITimerFactory timerFactory,
            IMediatorInfoState mediatorInfoState) where T : INetwork
        {
            var networksQueueManager = new NetworkQueueManager(networkQueueGeneratorFactory);
            var locationQueueManager = new LocationQueueManager();
            var networkAvailabilityMonitor = new AdNetworkAvailabilityMonitor();

            var preLoadManager = new PreLoadManager<T>(locationQueueManager, adLoader, networkAvailabilityMonitor, networksQueueManager, adsAnalytics, timerFactory, mediatorInfoState);

            return preLoadManager;
        }

        /// <summary>
        /// Returns the largest cap amount among all locations of all ad types, never below the
        /// default of 10. Caps of 3 and 25 give 25. Caps of 3 and 5, no caps at all, or a null
        /// config or MediationConfigs give 10.
        /// </summary>
        private static int GetMaximumCapSize(AdsConfig config)
        {
            int maximumCapSize = DEFAULT_INFO_MEDIATOR_AD_HISTORY_SIZE;
            if (config == null || config.MediationConfigs == null)
            {
                return maximumCapSize;
            }

            foreach (AdTypeMediationConfig mediationConfig in config.MediationConfigs.Values)
            {
                // Ad types without location settings contribute nothing.
                if (mediationConfig.LocationsConfig == null)
                {
                    continue;
                }

                foreach (var locationConfig in mediationConfig.LocationsConfig.Values)
                {
                    // Locations without a cap are skipped rather than counted as zero.
                    if (!locationConfig.Cap.HasValue)
                    {
                        continue;
                    }

                    if (locationConfig.Cap.Value.Amount > maximumCapSize)
                    {
                        maximumCapSize = locationConfig.Cap.Value.Amount;
                    }
                }
            }

            return maximumCapSize;
        }
    }

    /// <summary>
    /// Plain holder for the mediators that Create fills in; each property is set once there.
    /// </summary>
    internal class AdMediators
    {
        public IInterstitialMediator Interstitial { get; set; }
        public IRewardedMediator Rewarded { get; set; }

        public INativeAdNetworkMediator Native { get; set; }
        public IBannerAdNetworkMediator Banner { get; set; }
    }
}
