/*
 * Keeps one native-ad slot per placement, keyed by AdContextKey. Each slot holds the ad object, an
 * availability flag, a count of asset loads still running, the network id, the request id used in
 * analytics and the load start time. Init reads a JSON map of placement to network id from the
 * "nativeIds" entry, registers each placement and calls PrepareAd for it. PrepareAd wires the ad
 * object's callbacks and loads it. On load, three image coroutines run in parallel, and the last
 * one to finish marks the slot available. ShowAd hands the ad to a prefab instance and empties the
 * slot, and a load failure schedules another PrepareAd.
 */
namespace FendaDex.Ads.Networks
{
    using AudienceNetwork;
    using Persistence;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// An implementation of INativeAdNetworkWrapper for Audience Network
    /// </summary>
    internal class FacebookAudienceNetworkWrapper : INativeAdNetworkWrapper
    {
        public const string NETWORK_ID = "facebookaudience";
        private const string AD_TYPE = "native";

        /// <summary>
        /// Delay passed to FenviZo.RunWithDelay before a failed placement is prepared again; the
        /// retry repeats after every failure.
        /// </summary>
        private const float RETRY_TIME = 30f;

        /// <summary>
        /// These order values only feed the analytics events.
        /// </summary>
        private const double NETWORK_ORDER = 1d;
        private const double SESSION_LOCATION_ORDER = 1d;
        private const double SESSION_ORDER = 1d;
        private const double USER_ORDER = 1d;
        private const double BACKFILL_INDEX = 1d;

        /// <summary>
        /// Starts empty so that HasAvailableAd returns false before Init; Init replaces it once
        /// nativeIds parses.
        /// </summary>
        private Dictionary<AdContextKey, NativeAdByPlacementInfo> adsByPlacement = new Dictionary<AdContextKey, NativeAdByPlacementInfo>();

        public string NetworkId { get { return NETWORK_ID; } }

        public bool HasAvailableAd(AdContextKey context)
        {
            // An ad counts as ready only when all of its assets have loaded (Available) and it has
            // not been shown yet (AdObject not null). A placement that Init did not register has
            // no ad.
            return adsByPlacement.ContainsKey(context) && adsByPlacement[context].Available
                                                       && adsByPlacement[context].AdObject != null;
        }

        public TPNativeAd ShowAd(AdContextKey context, TPNativeAd adPrefab, Transform adParent)
        {
            // Throws on a null prefab or a null parent before any availability check.
            adPrefab.ThrowIfNull(nameof(adPrefab));
            adParent.ThrowIfNull(nameof(adParent));

            // if ad not ready
            if (!HasAvailableAd(context))
            {
                // A request for a placement that is not ready is recorded as a lost impression,
                // and the caller gets null.
                var lostImpressionAnalytics = new TPAdsLostImpressionAnalytics(context.Placement);
                lostImpressionAnalytics.Submit();
                return null;
            }

            var nativeAdObject = adsByPlacement[context].AdObject;
            // The impression is logged with the network before the view is created.
            nativeAdObject.AdObject.ExternalLogImpression();
            TPAdsImpressionAnalytics impressionAnalytics = new TPAdsImpressionAnalytics(context.Placement, NETWORK_ID, NETWORK_ORDER, SESSION_LOCATION_ORDER, SESSION_ORDER, AD_TYPE, USER_ORDER, adsByPlacement[context].UniqueRequestId);
            impressionAnalytics.Submit();

            TPNativeAd view = UnityEngine.Object.Instantiate(adPrefab);
            view.Set(nativeAdObject, adParent);

            // Marking the slot unavailable and clearing AdObject makes the next PrepareAd load a
            // fresh ad; this method does not start that load itself.
            SetAvailability(context, false);
            adsByPlacement[context].AdObject = null;

            return view;
        }

        /// <summary>
        /// The placement must have been registered by Init: for an unknown key, HasAvailableAd
        /// returns false and the dictionary lookup on the next line throws KeyNotFoundException.
        /// </summary>
        public void PrepareAd(AdContextKey context)
        {
            FenleLix.Log("[FacebookAudience]: Prepare Ad - placement: ", context.Placement);

            // A placement with an ad that is loaded or still loading does not start another load.
            if (HasAvailableAd(context) || adsByPlacement[context].AdObject != null)
            {
                return;
            }

            var nativeAd = new NativeAdObjectWrapper(adsByPlacement[context].FacebookId);
            adsByPlacement[context].AdObject = nativeAd;
            // A new request id is made for each load and shared by the cache, impression and click
            // analytics of that ad.
            adsByPlacement[context].UniqueRequestId = SyriVik.GenerateUniqueString();

            nativeAd.AdObject.RegisterGameObjectForImpression(TalriDor.CoroutineManager.gameObject, new Button[0]);

            nativeAd.AdObject.NativeAdDidLoad = delegate()
            {
                this.Log($"Ad finished loading - placement: {context.Placement}");
                LoadAssetsAsync(context,
                    nativeAd.AdObject.LoadIconImage(nativeAd.AdObject.IconImageURL),
                    nativeAd.AdObject.LoadCoverImage(nativeAd.AdObject.CoverImageURL),
                    nativeAd.AdObject.LoadAdChoicesImage(nativeAd.AdObject.AdChoicesImageURL));
            };
            var adContext = context;
            // On failure, cache-failed analytics are sent and AdObject is cleared so the retried
            // PrepareAd passes its guard; the retry is then scheduled after RETRY_TIME.
            nativeAd.AdObject.NativeAdDidFailWithError = delegate(string error)
            {
                this.LogWarning($"Native ad failed to load with error: {error}");
                OnCacheFailed(adContext);
                adsByPlacement[adContext].AdObject = null;
                FenviZo.RunWithDelay(RETRY_TIME, () => { PrepareAd(adContext);});
            };
            nativeAd.AdObject.NativeAdWillLogImpression = delegate()
            {
                // nothing to do here
            };
            nativeAd.AdObject.NativeAdDidClick = delegate()
            {
                var impressionClickedAnalytics = new TPAdsImpressionClickedAnalytics(adsByPlacement[adContext].UniqueRequestId);
                impressionClickedAnalytics.Submit();
            };
            // The timer starts before LoadAd, so the time reported covers both the ad load and the
            // three asset downloads.
            StartLoadingTimer(context);

            nativeAd.AdObject.LoadAd();
        }

        public void Init(Dictionary<string, string> config)
        {
            string adUnitsJson;
            var configExists = config.TryGetValue("nativeIds", out adUnitsJson);
            // With no nativeIds set, the dictionary stays empty, and no placement is
            // registered.
            if (!configExists || adUnitsJson == null)
            {
                return;
            }

            // When the JSON does not deserialize to a map, the method returns and any earlier
            // placements stay.
            var adUnitsDictionary = TPObjectSerializer.Instance.DeserializeFromJson<Dictionary<string, string>>(adUnitsJson);
            if (adUnitsDictionary == null)
            {
                return;
            }

            // A successful Init replaces every earlier placement, including ads that were loaded
            // or still loading.
            adsByPlacement = new Dictionary<AdContextKey, NativeAdByPlacementInfo>();

            foreach (var adUnit in adUnitsDictionary)
            {
                FenleLix.Log("[FacebookAudience]: Registered placement: ", adUnit.Key);
                var context = new AdContextKey(adUnit.Key);
                adsByPlacement[context] = new NativeAdByPlacementInfo
                {
                    FacebookId = adUnit.Value,
                    Available = false,
                    LoadingMutex = 0,
                    AdObject = null
                };
                // Each placement starts loading as soon as it is registered.
                PrepareAd(context);
            }
        }

        public event EventHandler<AdAvailabilityChangedEventArgs> NativeAdAvailabilityChanged;
        private static FBNativeAdBridgeCallback onNativeAdDidLoad;

        /// <summary>
        /// Mutable per-placement state, shared by the ad callbacks and coroutines that close over
        /// the same AdContextKey.
        /// </summary>
        private class NativeAdByPlacementInfo
        {
            public NativeAdObjectWrapper AdObject;
            public bool Available;
            /// <summary>
            /// A count of unfinished asset coroutines, not a lock.
            /// </summary>
            public int LoadingMutex;
            public string FacebookId;
            public string UniqueRequestId;
            public double LoadingStartTime;
        }

        private void LoadAssetsAsync(AdContextKey context, params IEnumerator[] routines)
        {
            // Set to the number of routines, here 3, before any of them starts.
            adsByPlacement[context].LoadingMutex = routines.Length;
            foreach (var routine in routines)
            {
                TalriDor.CoroutineManager.StartCoroutine(LoadAssetAsync(context, routine));
            }
        }

        /// <summary>
        /// With three routines, the count goes 3 to 2, then 1, then 0, and only the coroutine that
        /// brings it to 0 marks the slot available and sends cache-completed analytics.
        /// </summary>
        private IEnumerator LoadAssetAsync(AdContextKey context, IEnumerator routine)
        {
            // Yielding the nested IEnumerator makes Unity run that routine to completion before
            // this coroutine goes on.
            yield return routine;
            adsByPlacement[context].LoadingMutex--;
            if (adsByPlacement[context].LoadingMutex > 0)
            {
                yield break;
            }

            SetAvailability(context, true);

            var cacheCompletedAnalytics = new TPAdsCacheCompletedAnalytics(NETWORK_ID, AD_TYPE, NETWORK_ORDER, true, GetLoadingTimer(context), adsByPlacement[context].UniqueRequestId);
            cacheCompletedAnalytics.Submit();
        }

        private void StartLoadingTimer(AdContextKey context)
        {
            adsByPlacement[context].LoadingStartTime = Time.time;
        }

        /// <summary>
        /// Returns seconds since StartLoadingTimer and resets the start to 0. For example, a start
        /// at 12.0 and a Time.time of 14.5 gives 2.5.
        /// </summary>
        private double GetLoadingTimer(AdContextKey context)
        {
            var loadingTime = Time.time - adsByPlacement[context].LoadingStartTime;
            adsByPlacement[context].LoadingStartTime = 0;
            return loadingTime;
        }

        /// <summary>
        /// The event is raised on every call, even when the flag does not change.
        /// </summary>
        private void SetAvailability(AdContextKey context, bool available)
        {
            FenleLix.Log("[FacebookAudience]: set availability: ", available);
            adsByPlacement[context].Available = available;
            NativeAdAvailabilityChanged?.Invoke(this, new AdAvailabilityChangedEventArgs(context, available));
        }

        /// <summary>
        /// Records the failure with the elapsed load time and the request id of the failed load.
        /// </summary>
        private void OnCacheFailed(AdContextKey context)
        {
            var cacheCompletedAnalytics = new TPAdsCacheCompletedAnalytics(NETWORK_ID, AD_TYPE, NETWORK_ORDER, false, GetLoadingTimer(context), adsByPlacement[context].UniqueRequestId);
            cacheCompletedAnalytics.Submit();
        }
    }
}
