using System;
using System.Collections.Generic;
using RSG;
using FendaDex.Ads.Common;
using UnityEngine;

namespace FendaDex.Ads.AdRewarded
{
    /// <summary>
    /// Test network that shows no real rewarded ads: it reports ready after a delay and shows the
    /// TPDummyAd countdown screen; watching to the end of the countdown earns the reward.
    /// </summary>
    internal class RewardedDummyWrapper : IRewardedNetwork
    {
        public const string NETWORK_ID = "dummy";

        /// <summary>
        /// The first prepare waits 2 s and every later one waits 15 s.
        /// </summary>
        private const float DUMMY_PREPARE_DELAY = 15.0f;
        private const float DUMMY_PREPARE_DELAY_FIRST_TIME = 2.0f;

        private const string DUMMY_PREFAB_PATH = "DummyAd";

        private bool loadedFirstTimeAlready;

        private TPDummyAd dummyAd;

        public AdNetworkId NetworkId { get { return (AdNetworkId)NETWORK_ID; } }

        public event EventHandler<AdAvailabilityChangedEventArgs> AdAvailabilityChanged;

        public event EventHandler AdOpened;

        public event EventHandler AdStarted;

        public event EventHandler AdClicked;

        public event EventHandler<AdEventArgs> AdEnded;

        public event EventHandler<AdEventArgs> AdClosed;

        public event EventHandler<AdEventArgs> AdRewarded;

        /// <summary>
        /// Reuses a TPDummyAd already in the scene, else loads the prefab and keeps it across
        /// scene loads.
        /// </summary>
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
            return new HashSet<AdLocation>();
        }

        public IPromise PrepareAd(AdLocation location)
        {
            var promise = new Promise();

            FenleLix.Log("Prepare Rewarded Dummy Ad");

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
            var promise = new Promise();
            FenleLix.Log("Show Rewarded Dummy Ad");

            AdOpened?.Invoke(this, EventArgs.Empty);
            AdStarted?.Invoke(this, EventArgs.Empty);

            // The location stays unavailable until a later PrepareAd completes.
            SetAvailability(location, false);

            dummyAd.Show(location, (adLocation, success) =>
            {
                // The reward comes before the close, as the mediator pays on close.
                if (success)
                {
                    AdRewarded?.Invoke(this, new AdEventArgs(adLocation));
                }

                promise.Resolve();
                AdEnded?.Invoke(this, new AdEventArgs(adLocation));
                AdClosed?.Invoke(this, new AdEventArgs(adLocation));
            });

            return promise;
        }

        private void SetAvailability(AdLocation location, bool available)
        {
            AdAvailabilityChanged?.Invoke(this, new AdAvailabilityChangedEventArgs(location, available));
        }
    }
}
