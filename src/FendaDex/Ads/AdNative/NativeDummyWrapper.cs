/*
 * Runs a test native ad without any real network. Init builds a single placeholder ad that every
 * location shares, then prepares the default location. PrepareAd starts three image loads and
 * counts them in pendingLoads. Each finished load lowers that count, and the location is reported
 * available when it reaches zero. ShowAd binds a fresh copy of the prefab to the shared ad and
 * reports the location unavailable. Init must run first, because PrepareAd and ShowAd both read
 * nativeAd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FendaDex.Ads.Common;
using UnityEngine;

namespace FendaDex.Ads.AdNative
{
    /// <summary>
    /// Test network for native ads: one placeholder ad whose three images load by coroutine; a
    /// location turns available once they are in and unavailable when its ad is shown.
    /// </summary>
    internal class NativeDummyWrapper : INativeAdNetworkWrapper
    {
        public const string NETWORK_ID = "dummy";

        private const string DUMMY_PLACEMENT_ID = "defaultnative";

        /// <summary>
        /// Image loads still pending per location; the location becomes available at zero.
        /// </summary>
        private readonly Dictionary<AdLocation, int> pendingLoads = new Dictionary<AdLocation, int>();

        private NativeAdObjectWrapper nativeAd;

        public AdNetworkId NetworkId { get { return (AdNetworkId)NETWORK_ID; } }

        public event EventHandler<AdAvailabilityChangedEventArgs> NativeAdAvailabilityChanged;

        public void Init()
        {
            nativeAd = new NativeAdObjectWrapper(DUMMY_PLACEMENT_ID);
            PrepareAd(AdLocation.Default);
        }

        /// <summary>
        /// The dummy sends no analytics.
        /// </summary>
        public void SetUp(IAdsAnalytics analytics)
        {
        }

        public TPNativeAd ShowAd(AdLocation location, TPNativeAd adPrefab, Transform adParent)
        {
            FenleLix.Log("Show Native Dummy Ad");
            // Each show makes a new instance of the prefab, and the caller receives it as the
            // return value.
            var dummyNative = UnityEngine.Object.Instantiate(adPrefab);
            dummyNative.Set(nativeAd, adParent);
            // Nothing here prepares the location again, so it stays unavailable until a later
            // PrepareAd finishes its loads.
            SetAvailability(location, false);
            return dummyNative;
        }

        public void PrepareAd(AdLocation location)
        {
            FenleLix.Log("Prepare Native Dummy Ad");
            var routines = new IEnumerator[]
            {
                nativeAd.AdObject.LoadIconImage(nativeAd.AdObject.IconImageURL),
                nativeAd.AdObject.LoadCoverImage(nativeAd.AdObject.CoverImageURL),
                nativeAd.AdObject.LoadAdChoicesImage(nativeAd.AdObject.AdChoicesImageURL)
            };

            // The count is set before any load starts, so every decrement in LoadAsset has a full
            // count to work from.
            pendingLoads[location] = routines.Length;
            foreach (var routine in routines)
            {
                TalriDor.CoroutineManager.StartCoroutine(LoadAsset(location, routine));
            }
        }

        private IEnumerator LoadAsset(AdLocation location, IEnumerator routine)
        {
            yield return routine;

            // The count runs from 3 to 2, 1 and 0. Whichever image finishes last makes the
            // location available, in any finishing order.
            pendingLoads[location]--;
            if (pendingLoads[location] == 0)
            {
                SetAvailability(location, true);
            }
        }

        private void SetAvailability(AdLocation location, bool available)
        {
            NativeAdAvailabilityChanged?.Invoke(this, new AdAvailabilityChangedEventArgs(location, available));
        }
    }
}
