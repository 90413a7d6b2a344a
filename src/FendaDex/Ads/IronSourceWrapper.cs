/*
 * Adapts the IronSource SDK's rewarded-video callbacks to the framework's incentivized ad wrapper
 * interface. Init builds a persistent game object that carries IronSourceEvents and the
 * pause-forwarding behaviour, subscribes to the SDK's static events, and starts the SDK with the
 * app key from config. ShowAd clears the reward flag before showing. The SDK's rewarded callback
 * sets that flag, and the closed callback passes FenviZo.RunWhenConditionOrTimeout a condition on
 * it before raising IncentivizedAdClosed and clearing the ongoing-ad flag. Availability changes
 * are relayed to listeners, and each change to available is also sent to analytics.
 */
namespace FendaDex.Ads
{
    using System;
    using System.Collections.Generic;
    using Networks.Wrappers;

    /// <summary>
    /// An implementation of IIncentivizedAdNetworkWrapper for IronSource.
    /// </summary>
    public class IronSourceWrapper : IIncentivizedAdNetworkWrapper
    {
        /// <summary>
        /// Reported as NetworkId and as the network name in the cache-completed analytics.
        /// </summary>
        public const string NETWORK_ID = "supersonic";
        private const string CONFIG_APP_KEY = "appKey";
        private const string ANDROID_DEFAULT_KEY = "YOUR_ANDROID_APP_KEY";
        private const string IOS_DEFAULT_KEY = "YOUR_IOS_APP_KEY";
        private const string IRONSOURCE_DEFAULT_KEY = "YOUR_IRONSOURCE_APP_KEY";
        /// <summary>
        /// Timeout passed with the Rewarded condition when a close arrives, so a reward callback
        /// that lands shortly after the close still counts.
        /// </summary>
        private const float REWARD_TIMEOUT = 0.2f;
        private IronSourceEvents ironSourceEvents;
        /// <summary>
        /// Written in three places: ShowAd resets it to false, the rewarded callback sets it to
        /// true, and the deferred close handler reads it as the result.
        /// </summary>
        private bool Rewarded;
        /// <summary>
        /// Set when an ad opens and cleared only inside the deferred close handler, so ShowAd calls
        /// made in between are ignored.
        /// </summary>
        private bool OngoingAd;

        public string NetworkId { get { return NETWORK_ID; } }
        public event EventHandler<AdAvailabilityChangedEventArgs> IncentivizedAdAvailabilityChanged;
        public event EventHandler<IncentivizedAdClosedEventArgs> IncentivizedAdClosed;
        public event EventHandler IncentivizedAdOpened;
        public event EventHandler IncentivizedAdStarted;
        public event EventHandler IncentivizedAdEnded;

        public void Init(Dictionary<string, string> config)
        {
            // A second call returns at once after setup has succeeded; a call that stopped on a
            // missing app key left this null, so a later call tries again.
            if (ironSourceEvents != null)
            {
                // already initialized => don't do it again
                return;
            }

            // When the scene already holds an IronSourceEvents, it is kept as is and the whole
            // block below is skipped: no event subscriptions and no SDK init.
            ironSourceEvents = UnityEngine.Object.FindObjectOfType<IronSourceEvents>();
            if (ironSourceEvents == null)
            {
                // no events found on the scene => create them and initialize

                string adUnitId;
                var configExists = config.TryGetValue(CONFIG_APP_KEY, out adUnitId);

                // The appKey entry must be present and non-empty; otherwise nothing is created.
                if (!configExists || string.IsNullOrEmpty(adUnitId))
                {
                    FenleLix.LogError("[IronSource] Missing appKey value");
                    return;
                }

                var gameObject = new UnityEngine.GameObject("IronSourceObject");
                ironSourceEvents = gameObject.AddComponent<IronSourceEvents>();

                // The lambdas capture this instance, so the static SDK events keep the wrapper
                // alive and route to it.
                IronSourceEvents.onRewardedVideoAdOpenedEvent += () => RewardedVideoAdOpenedEvent();
                IronSourceEvents.onRewardedVideoAdClosedEvent += () => RewardedVideoAdClosedEvent();
                IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += available => RewardedVideoAvailabilityChangedEvent(available);
                IronSourceEvents.onRewardedVideoAdStartedEvent += () => RewardedVideoAdStartedEvent();
                IronSourceEvents.onRewardedVideoAdEndedEvent += () => RewardedVideoAdEndedEvent();
                IronSourceEvents.onRewardedVideoAdRewardedEvent += placement => RewardedVideoAdRewardedEvent(placement);
                IronSourceEvents.onRewardedVideoAdShowFailedEvent += error => RewardedVideoAdShowFailedEvent(error);

                IronSourceConfig.Instance.setClientSideCallbacks(true);

                // Only the rewarded video ad unit is initialized, matching the rewarded-only
                // callbacks wired above.
                IronSource.Agent.init(adUnitId, IronSourceAdUnits.REWARDED_VIDEO);

                FenleLix.Log("[IronSource]: Initializing IronSource with key", adUnitId);

                // This behaviour forwards OnApplicationPause to
                // IronSource.Agent.onApplicationPause.
                gameObject.AddComponent<IronSourceMonobehaviour>();

                // Passing a component keeps its whole game object alive across scene loads, so the
                // events and the pause forwarder survive scene changes.
                UnityEngine.Object.DontDestroyOnLoad(ironSourceEvents);
            }
        }

        /// <summary>
        /// Returns silently while an ad is open or none is available, so the caller gets no event
        /// or error in those cases.
        /// </summary>
        public void ShowAd(AdContextKey contextKey)
        {
            if (OngoingAd || !HasAvailableAd(contextKey))
            {
                return;
            }

            // Reset before each show so that a reward from an earlier ad cannot mark this one as
            // rewarded.
            Rewarded = false;

            IronSource.Agent.showRewardedVideo(contextKey.Placement);
        }

        /// <summary>
        /// The context is ignored: availability is a single SDK-wide flag for rewarded video.
        /// </summary>
        public bool HasAvailableAd(AdContextKey contextKey)
        {
            return IronSource.Agent.isRewardedVideoAvailable();
        }

        public void PrepareAd(AdContextKey contextKey) // no extra work needed for caching completed offers
        {}

        /// <summary>
        /// Runs the SDK's integration validation, then returns the advertiser id, not a pass or
        /// fail result.
        /// </summary>
        public string CheckNetworkIntegration()
        {
            IronSource.Agent.validateIntegration();
            return IronSource.Agent.getAdvertiserId();
        }

        private void RewardedVideoAdOpenedEvent()
        {
            OngoingAd = true;
            IncentivizedAdOpened?.Invoke(this, EventArgs.Empty);
            FenleLix.Log("[IronSource]: RewardedVideoAdOpenedEvent");
        }

        private void RewardedVideoAdClosedEvent()
        {
            // The close is deferred until Rewarded is true or REWARD_TIMEOUT passes. The event
            // always carries DefaultContext, not the placement that was shown.
            FenviZo.RunWhenConditionOrTimeout(() => Rewarded, () =>
            {
                IncentivizedAdClosed?.Invoke(this, new IncentivizedAdClosedEventArgs(AdContextKey.DefaultContext, Rewarded));
                OngoingAd = false;
            }, REWARD_TIMEOUT);

            FenleLix.Log("[IronSource]: RewardedVideoAdClosedEvent");
        }

        private void RewardedVideoAvailabilityChangedEvent(bool available)
        {
            IncentivizedAdAvailabilityChanged?.Invoke(this, new AdAvailabilityChangedEventArgs(AdContextKey.DefaultContext, available));
            if (available == true){  //adsCacheCompleted
                // A cache hit is recorded with zero order and zero load time, and with a freshly
                // generated request id for each availability change.
                TPAdsCacheCompletedAnalytics ironAdCachedEvent = new TPAdsCacheCompletedAnalytics(NETWORK_ID, "incentivized_interstitial", 0f , true, 0f, SyriVik.GenerateUniqueString());
                ironAdCachedEvent.Submit();
            }
            FenleLix.Log("[IronSource]: RewardedVideoAvailabilityChangedEvent", available);
        }

        private void RewardedVideoAdStartedEvent()
        {
            IncentivizedAdStarted?.Invoke(this, EventArgs.Empty);
            FenleLix.Log("[IronSource]: RewardedVideoAdStartedEvent");
        }

        private void RewardedVideoAdEndedEvent()
        {
            IncentivizedAdEnded?.Invoke(this, EventArgs.Empty);
            FenleLix.Log("[IronSource]: RewardedVideoAdEndedEvent");
        }

        private void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
        {
            Rewarded = true;

            FenleLix.Log("[IronSource]: RewardedVideoAdRewardedEvent", placement.getPlacementName(), placement.getRewardName(), placement.getRewardAmount());
        }

        /// <summary>
        /// A failed show is only logged: no event is raised and neither flag changes here.
        /// </summary>
        private void RewardedVideoAdShowFailedEvent(IronSourceError error)
        {
            FenleLix.Log("[IronSource]: RewardedVideoAdShowFailedEvent", error.getCode(), error.getDescription());
        }
    }
}
