using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FendaDex.Ads.Networks;
using FendaDex.Ads.Networks.Wrappers;

namespace FendaDex.Ads
{
    public class TPDummyWrapper : IIncentivizedAdNetworkWrapper, INativeAdNetworkWrapper
    {
        private const float DUMMY_PREPARE_DELAY            = 15f;
        /// <summary>
        /// The first rewarded PrepareAd waits 2 seconds, and every later one waits 15 seconds.
        /// </summary>
        private const float DUMMY_PREPARE_DELAY_FIRST_TIME = 2f;
        private const string NETWORK_ID                    = "Dummy";

        private const string DUMMY_PREFAB_PATH = "DummyAd";

        private TPIncentivizedDummyAd incentivizedDummyAd;

        #region Native Ads

        /// <summary>
        /// Used only by the rewarded PrepareAd: it is set once the first delay has passed.
        /// </summary>
        private bool firstTimeLoaded;
        private bool availableDummyNative;

        private NativeAdObjectWrapper nativeAd;

        /// <summary>
        /// Counts the image loads still running for each context.
        /// </summary>
        private readonly Dictionary<AdContextKey, int> nativeMutex  = new Dictionary<AdContextKey, int>();
        /// <summary>
        /// Last reported native availability for each context.
        /// </summary>
        private Dictionary<AdContextKey, bool>         availability = new Dictionary<AdContextKey, bool>();

        /// <summary>
        /// A context seen for the first time is marked unavailable, which raises the event, and
        /// loading starts. The call returns false; later calls return the stored value.
        /// </summary>
        bool INativeAdNetworkWrapper.HasAvailableAd(AdContextKey context)
        {
            if (availability.ContainsKey(context)) return availability[context];

            SetAvailability(context, false);
            ((INativeAdNetworkWrapper) this).PrepareAd(context);
            return false;
        }

        /// <summary>
        /// Every shown native ad is built on the same shared NativeAd. After showing, the context
        /// goes unavailable and its images load again.
        /// </summary>
        TPNativeAd INativeAdNetworkWrapper.ShowAd(AdContextKey context, TPNativeAd adPrefab, Transform adParent)
        {
            var dummyNative = UnityEngine.Object.Instantiate(adPrefab);
            dummyNative.Set(nativeAd, adParent);
            SetAvailability(context, false);
            ((INativeAdNetworkWrapper) this).PrepareAd(context);

            return dummyNative;
        }

        /// <summary>
        /// Calling each load method builds an enumerator for the icon, cover and AdChoices images.
        /// These three enumerators are then run as coroutines.
        /// </summary>
        void INativeAdNetworkWrapper.PrepareAd(AdContextKey context)
        {
            LoadAssetsAsync(context, new IEnumerator[]
                                     {
                                         nativeAd.AdObject.LoadIconImage(nativeAd.AdObject.IconImageURL),
                                         nativeAd.AdObject.LoadCoverImage(nativeAd.AdObject.CoverImageURL),
                                         nativeAd.AdObject.LoadAdChoicesImage(nativeAd.AdObject.AdChoicesImageURL)
                                     });
        }

        private void InitNative()
        {
            // The shared native ad is created here and loading starts for the default context.
            nativeAd = new NativeAdObjectWrapper("defaultnative");
            ((INativeAdNetworkWrapper) this).PrepareAd(AdContextKey.DefaultContext);
        }

        private void LoadAssetsAsync(AdContextKey context, params IEnumerator[] routines)
        {
            // The counter is set to the routine count before any routine starts, so no early
            // completion can see a stale value.
            nativeMutex[context] = routines.Length;

            foreach (var routine in routines)
            {
                TalriDor.CoroutineManager.StartCoroutine(LoadAssetAsync(context, routine));
            }
        }

        private IEnumerator LoadAssetAsync(AdContextKey context, IEnumerator routine)
        {
            yield return routine;

            // Only the last routine to finish brings the counter to zero. With three routines it
            // goes 3→2→1→0, so availability is set once, on the third completion.
            nativeMutex[context]--;
            if (nativeMutex[context] > 0)  yield break;

            SetAvailability(context, true);
        }

        /// <summary>
        /// Unlike the rewarded version, this raises the event on every call, even when the value is
        /// unchanged.
        /// </summary>
        private void SetAvailability(AdContextKey context, bool available)
        {
            availability[context] = available;

            NativeAdAvailabilityChanged?.Invoke(this, new AdAvailabilityChangedEventArgs(context, available));
        }

        #endregion

        #region IIncentivizedAdNetworkWrapper

        /// <summary>
        /// The rewarded view comes first, then native setup, which starts loading images for the
        /// default context.
        /// </summary>
        public void Init()
        {
            InitIncentivized();
            InitNative();
        }

        private void InitIncentivized()
        {
            // An existing view in the scene is reused. Otherwise one is instantiated from the
            // "DummyAd" resource and kept across scene loads.
            incentivizedDummyAd = UnityEngine.Object.FindObjectOfType<TPIncentivizedDummyAd>();
            if (incentivizedDummyAd != null)
                return;

            var dummyGameObject = UnityEngine.Object.Instantiate((GameObject) Resources.Load(DUMMY_PREFAB_PATH));
            UnityEngine.Object.DontDestroyOnLoad(dummyGameObject);
            incentivizedDummyAd = dummyGameObject.GetComponentInChildren<TPIncentivizedDummyAd>();
        }

        void IIncentivizedAdNetworkWrapper.ShowAd(AdContextKey contextKey)
        {
            FenleLix.Log("Show Dummy Ad");
            // With no prepared ad the call returns silently and no events fire.
            if (ThisIncentivized.HasAvailableAd(contextKey) == false)
                return;

            // Availability is removed before showing, so a second ShowAd does nothing until
            // PrepareAd runs again.
            SetIncentivizedAdAvailability(contextKey, false);

            // Opened fires, then Started. Ended and Closed follow later from the view's callback.
            IncentivizedAdOpened?.Invoke(this, EventArgs.Empty);
            IncentivizedAdStarted?.Invoke(this, EventArgs.Empty);

            incentivizedDummyAd.Show(contextKey, IncentivizedAdShowCallback);
        }

        bool IIncentivizedAdNetworkWrapper.HasAvailableAd(AdContextKey contextKey)
        {
            FenleLix.Log("Has Available Dummy Ad");
            return incentivizedAdAvailableContexts.Contains(contextKey);
        }

        void IIncentivizedAdNetworkWrapper.PrepareAd(AdContextKey contextKey)
        {
            FenleLix.Log("Prepare Dummy Ad");
            // The delay is chosen when PrepareAd is called, and the flag is set only when the
            // delay fires. So two calls made before the first one fires both wait 2 seconds.
            FenviZo.RunWithDelay(firstTimeLoaded ? DUMMY_PREPARE_DELAY : DUMMY_PREPARE_DELAY_FIRST_TIME, () =>
                                                                                                        {
                                                                                                            firstTimeLoaded = true;
                                                                                                            SetIncentivizedAdAvailability(contextKey, true);
                                                                                                        });
        }

        public event EventHandler<AdAvailabilityChangedEventArgs>
            IncentivizedAdAvailabilityChanged;

        public event EventHandler<IncentivizedAdClosedEventArgs>
            IncentivizedAdClosed;

        public event EventHandler IncentivizedAdOpened;

        public event EventHandler IncentivizedAdStarted;

        public event EventHandler IncentivizedAdEnded;

        public string NetworkId
        {
            get { return NETWORK_ID; }
        }

        private IIncentivizedAdNetworkWrapper ThisIncentivized
        {
            get { return this; }
        }

        private INativeAdNetworkWrapper ThisNative
        {
            get { return this; }
        }

        public event EventHandler<AdAvailabilityChangedEventArgs>
            NativeAdAvailabilityChanged;

        /// <summary>
        /// Holds the contexts that have a prepared rewarded ad. Membership is what HasAvailableAd
        /// reports.
        /// </summary>
        private readonly HashSet<AdContextKey> incentivizedAdAvailableContexts = new HashSet<AdContextKey>();

        private void SetIncentivizedAdAvailability(AdContextKey contextKey, bool available)
        {
            // HashSet Add and Remove return whether the set changed. The event fires only on a
            // real change, so a repeated prepare for a context that is already available stays
            // silent.
            var hasChanged = available
                ? incentivizedAdAvailableContexts.Add(contextKey)
                : incentivizedAdAvailableContexts.Remove(contextKey);
            if (hasChanged)
                IncentivizedAdAvailabilityChanged?.Invoke(this, new AdAvailabilityChangedEventArgs(contextKey, available));
        }

        /// <summary>
        /// Ended fires before Closed. Closed carries the view's success flag as the reward
        /// decision.
        /// </summary>
        private void IncentivizedAdShowCallback(AdContextKey context, bool success)
        {
            IncentivizedAdEnded?.Invoke(this, EventArgs.Empty);
            IncentivizedAdClosed?.Invoke(this, new IncentivizedAdClosedEventArgs(context, success));
        }

        string IIncentivizedAdNetworkWrapper.CheckNetworkIntegration()
        {
            return "It Works!";
        }

        #endregion
    }
}
