/*
 * Loads, caches and shows one Audience Network native ad per ad location, and reports load,
 * impression and click events to ads analytics. The constructor registers every location from the
 * placement map and starts a load for each one. A load creates a fresh ad and request id. On
 * success it waits for the icon, cover and AdChoices images, then marks the location available and
 * raises NativeAdAvailabilityChanged. On failure it logs and schedules PrepareAd again after
 * RETRY_TIME. ShowAd consumes the cached ad and clears it, so callers call PrepareAd again to
 * refill the location.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FendaDex.Ads.AdNative;
using FendaDex.Ads.Common;
using UnityEngine;
using static System.FormattableString;
using AUDIENCE = global::AudienceNetwork.NativeAd;
using UI = UnityEngine.UI;

namespace FendaDex.Ads.AdNative
{
    class NativeFanWrapper : INativeAdNetworkWrapper
    {
        const AdType AD_TYPE = AdType.Native;
        /// <summary>
        /// Delay passed to FenviZo.RunWithDelay before a failed location is loaded again; retries
        /// repeat with no limit.
        /// </summary>
        const float RETRY_TIME = 30;
        /// <summary>
        /// Order values reported unchanged with every impression event.
        /// </summary>
        const int SESSION_LOCATION_ORDER = 1;
        const int SESSION_ORDER = 1;
        const int USER_ORDER = 1;
        // The only network of the native waterfall: 0-based, as every other caller passes it.
        const int BACKFILL_INDEX = 0;

        readonly LocationPlacementIdMap placementMap;
        /// <summary>
        /// Filled once in the constructor. HasAvailableAd checks for the key, while the private
        /// helpers index it directly.
        /// </summary>
        readonly Dictionary<AdLocation, NativeAdByLocationInfo> adsByLocation;

        /// <summary>
        /// Starts as a default AdsAnalytics instance. SetUp replaces it, but events raised before
        /// SetUp is called go to the default instance.
        /// </summary>
        IAdsAnalytics adsAnalytics;

        public NativeFanWrapper(AdNetworkId networkId, LocationPlacementIdMap placementMap)
        {
            NetworkId = networkId;
            adsAnalytics = new AdsAnalytics(SyriVik.Instance);
            adsByLocation = new Dictionary<AdLocation, NativeAdByLocationInfo>();

            this.placementMap = placementMap;

            foreach (var curLocation in placementMap.GetAllLocations())
            {
                this.Log("Registered location: {0}", curLocation);
                adsByLocation[curLocation] = new NativeAdByLocationInfo
                {
                    Available = false,
                    LoadingMutex = 0,
                    AdObject = null,
                };

                PrepareAd(curLocation);
            }
        }

        public AdNetworkId NetworkId { get; private set; }

        public event EventHandler<AdAvailabilityChangedEventArgs> NativeAdAvailabilityChanged;

        public bool HasAvailableAd(AdLocation location)
        {
            // Needs both the flag and a live ad object; an unregistered location is reported as
            // unavailable, not as an error.
            return adsByLocation.ContainsKey(location)
                && adsByLocation[location].Available
                && adsByLocation[location].AdObject != null;
        }

        public TPNativeAd ShowAd(AdLocation location, TPNativeAd adPrefab, Transform adParent)
        {
            Extensions.ThrowIfNull(adPrefab, nameof(adPrefab));
            Extensions.ThrowIfNull(adParent, nameof(adParent));

            // A show request with nothing cached is logged as a lost impression under a fresh
            // unique id rather than the location's request id, and returns null.
            if (!HasAvailableAd(location))
            {
                adsAnalytics.LogAdLostImpression(location, location,
                    AD_TYPE, SyriVik.GenerateUniqueString());
                return null;
            }

            var adObject = adsByLocation[location].AdObject;
            adObject.AdObject.ExternalLogImpression();
            adsAnalytics.LogAdImpression(location, location, NetworkId,
                BACKFILL_INDEX, SESSION_LOCATION_ORDER, SESSION_ORDER, AD_TYPE,
                USER_ORDER, GetRequestId(location));

            var loadedNativeAdPrefab = UnityEngine.Object.Instantiate(adPrefab);
            loadedNativeAdPrefab.Set(adObject, adParent);

            // Clearing the flag and the ad object makes the next PrepareAd call build a new ad
            // instead of returning early; ShowAd does not start that reload itself.
            SetAvailability(location, false);
            adsByLocation[location].AdObject = null;

            return loadedNativeAdPrefab;
        }

        public void PrepareAd(AdLocation location)
        {
            this.Log("Prepare Ad - location: {0}", location.Name);

            // Only a completed load returns early. A location that is still loading gets a new ad
            // object and request id in place of the earlier ones.
            if (HasAvailableAd(location))
            {
                return;
            }

            // An unknown location throws ArgumentException here, before its record is touched.
            var nativeAd = new NativeAdObjectWrapper(placementMap.GetPlacementIdFromLocation(location));
            adsByLocation[location].AdObject = nativeAd;
            adsByLocation[location].UniqueRequestId = SyriVik.GenerateUniqueString();

            nativeAd.AdObject.RegisterGameObjectForImpression(TalriDor.CoroutineManager.gameObject,
                new UI.Button[] { });

            // A finished load does not make the location available yet: the three images are
            // fetched first, and only the last one to finish sets the flag.
            nativeAd.AdObject.NativeAdDidLoad = () =>
            {
                this.Log("Ad finished loading - location: {0}", location.Name);
                LoadAssetsAsync(location, nativeAd.AdObject.LoadIconImage(nativeAd.AdObject.IconImageURL),
                     nativeAd.AdObject.LoadCoverImage(nativeAd.AdObject.CoverImageURL),
                        nativeAd.AdObject.LoadAdChoicesImage(nativeAd.AdObject.AdChoicesImageURL));
            };
            // Reports the failed load with the time elapsed since StartLoadingTimer, then retries;
            // the retry restarts the timer and the request id.
            nativeAd.AdObject.NativeAdDidFailWithError = (error) =>
            {
                this.LogWarning("Native ad failed to load with error: {0}", error);
                OnCacheFailed(location);

                FenviZo.RunWithDelay(RETRY_TIME, () =>
                {
                    PrepareAd(location);
                });
            };
            nativeAd.AdObject.NativeAdWillLogImpression = () =>
            {
            };
            // Reads the location's request id at click time, which a later PrepareAd may already
            // have replaced.
            nativeAd.AdObject.NativeAdDidClick = () =>
            {
                adsAnalytics.LogAdImpressionClicked(location, location, BACKFILL_INDEX,
                    AD_TYPE, NetworkId, GetRequestId(location));
            };

            // The timer starts before LoadAd so the reported duration covers the whole network
            // request.
            StartLoadingTimer(location);
            nativeAd.AdObject.LoadAd();
        }

        public void SetUp(IAdsAnalytics analytics)
        {
            adsAnalytics = analytics;
        }

        void LoadAssetsAsync(AdLocation location, params IEnumerator[] routines)
        {
            // The counter is set before any coroutine starts, and each coroutine decrements it
            // when its routine completes. For example, three routines take it 3, 2, 1, 0, and only
            // the step that reaches 0 sets availability.
            adsByLocation[location].LoadingMutex = routines.Length;

            foreach (var routine in routines)
            {
                TalriDor.CoroutineManager.StartCoroutine(LoadAssetAsync(location, routine));
            }
        }

        IEnumerator LoadAssetAsync(AdLocation location, IEnumerator routine)
        {
            // Yielding the inner enumerator makes Unity run it as a nested coroutine and resume
            // here after it finishes.
            yield return routine;

            adsByLocation[location].LoadingMutex--;

            if (adsByLocation[location].LoadingMutex > 0) { yield break; }

            SetAvailability(location, true);

            adsAnalytics.LogAdLoadCompleted(location, NetworkId, AD_TYPE, true,
                GetLoadingTimer(location), GetRequestId(location),
                BACKFILL_INDEX, false);
        }

        void StartLoadingTimer(AdLocation location)
        {
            adsByLocation[location].LoadingStartTime = DateTime.Now;
        }

        TimeSpan GetLoadingTimer(AdLocation location)
        {
            var timer = GetLoadTime(location);
            // Resetting to DateTime.MinValue marks the timer as consumed; reading it again before
            // StartLoadingTimer would give a very large span.
            adsByLocation[location].LoadingStartTime = DateTime.MinValue;
            return timer;
        }

        TimeSpan GetLoadTime(AdLocation location)
        {
            return DateTime.Now - adsByLocation[location].LoadingStartTime;
        }

        void SetAvailability(AdLocation location, bool available)
        {
            this.Log("set availability: {0}", available);
            adsByLocation[location].Available = available;
            // The event fires on every call, even when the value does not change.
            NativeAdAvailabilityChanged?.Invoke(this, new AdAvailabilityChangedEventArgs(location, available));
        }

        void OnCacheFailed(AdLocation location)
        {
            // Uses GetLoadTime, which leaves the start time in place; the retry's
            // StartLoadingTimer overwrites it.
            adsAnalytics.LogAdLoadCompleted(location, NetworkId, AD_TYPE, false, GetLoadTime(location),
                GetRequestId(location), BACKFILL_INDEX, false);
        }

        string GetRequestId(AdLocation location)
        {
            return adsByLocation[location].UniqueRequestId;
        }

        /// <summary>
        /// Mutable per-location state: the cached ad, its availability flag, the number of image
        /// loads still pending, the current request id and the load start time.
        /// </summary>
        class NativeAdByLocationInfo
        {
            public NativeAdObjectWrapper AdObject;
            public bool Available;
            public int LoadingMutex;
            public string UniqueRequestId;
            public DateTime LoadingStartTime;
        }
    }
}
