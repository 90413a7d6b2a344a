/*
 * Stands in for a real interstitial network by driving a TPDummyAd popup and raising the events a
 * network would. Init must run before ShowAd: it reuses a TPDummyAd already in the scene or
 * instantiates the Resources prefab and keeps it across scene loads. PrepareAd waits a delay, then
 * reports the location available and resolves its promise. ShowAd raises AdOpened and AdStarted,
 * marks the location unavailable, and when the popup calls back resolves the promise and then
 * raises AdEnded and AdClosed.
 */
using System;
using System.Collections.Generic;
using RSG;
using FendaDex.Ads.Common;
using FendaDex.Ads.Networks;
using UnityEngine;

namespace FendaDex.Ads.AdInterstitial
{
    internal class InterstitialDummyWrapper : IInterstitialNetwork
    {
        public const string NETWORK_ID = "dummy";

        private const float DUMMY_PREPARE_DELAY = 5.0f;
        private const float DUMMY_PREPARE_DELAY_FIRST_TIME = 2.0f;

        private const string DUMMY_PREFAB_PATH = "DummyAd";

        /// <summary>
        /// Chooses the shorter first delay; it is set only inside the delayed callback, so two
        /// PrepareAd calls made before the first completes both wait 2 seconds.
        /// </summary>
        private bool loadedFirstTimeAlready;

        private TPDummyAd dummyAd;

        public AdNetworkId NetworkId { get { return (AdNetworkId)NETWORK_ID; } }

        public event EventHandler<AdAvailabilityChangedEventArgs> AdAvailabilityChanged;

        public event EventHandler AdOpened;

        public event EventHandler AdClicked;

        public event EventHandler<AdEventArgs> AdLoadFailed;

        public event EventHandler<AdEventArgs> AdClosed;

        public event EventHandler AdStarted;

        public event EventHandler<AdEventArgs> AdEnded;

        public void Init()
        {
            dummyAd = UnityEngine.Object.FindObjectOfType<TPDummyAd>();

            if (dummyAd != null)
            {
                return;
            }

            var prefab = UnityEngine.Object.Instantiate((GameObject)Resources.Load(DUMMY_PREFAB_PATH));
            UnityEngine.Object.DontDestroyOnLoad(prefab);

            dummyAd = prefab.GetComponentInChildren<TPDummyAd>();
        }

        public HashSet<AdLocation> GetAffectedLocations(AdLocation location)
        {
            // Showing here affects no other location, so callers get an empty set.
            return new HashSet<AdLocation>();
        }

        public IPromise PrepareAd(AdLocation location)
        {
            var promise = new Promise();

            FenleLix.Log("Prepare Interstitial Dummy Ad");

            // The first call resolves after 2.0 s and later calls after 5.0 s.
            FenviZo.RunWithDelay(loadedFirstTimeAlready ? DUMMY_PREPARE_DELAY : DUMMY_PREPARE_DELAY_FIRST_TIME, () =>
            {
                loadedFirstTimeAlready = true;
                SetAvailability(location, true);
                promise.Resolve();
            });


            return promise;
        }

        public IPromise ShowAd(AdLocation location)
        {
            Promise promise = new Promise();
            FenleLix.Log("Show Dummy Ad");
            if (this.AdOpened != null)
            {
                this.AdOpened(this, EventArgs.Empty);
            }
            if (this.AdStarted != null)
            {
                this.AdStarted(this, EventArgs.Empty);
            }

            SetAvailability(location, false);

            // The popup's success flag goes unused, so the promise resolves and both end events
            // fire whether or not the ad was cut short.
            dummyAd.Show(location, (adLocation, success) =>
            {
                promise.Resolve();
                ShowCallback(adLocation);
            });

            return promise;
        }

        private void SetAvailability(AdLocation location, bool available)
        {
            // Raising only when there are subscribers keeps a null delegate from being invoked.
            if (AdAvailabilityChanged == null)
            {
                return;
            }

            AdAvailabilityChanged(this, new AdAvailabilityChangedEventArgs(location, available));
        }


        private void ShowCallback(AdLocation location)
        {
            if (AdEnded != null)
            {
                AdEnded(this, new AdEventArgs(location));
            }

            if (AdClosed != null)
            {
                AdClosed(this, new AdEventArgs(location));
            }
        }
    }
}
