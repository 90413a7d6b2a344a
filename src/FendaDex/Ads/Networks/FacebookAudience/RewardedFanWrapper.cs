using System;
using System.Collections.Generic;
using AudienceNetwork;
using RSG;
using UnityEngine;

namespace FendaDex.Ads.Networks.FacebookAudience {
    using Ads.AdRewarded;
    using Ads.Common;
    using Exceptions = RSG.Exceptions;

    class RewardedFanWrapper : IRewardedNetwork {
        readonly LocationPlacementIdMap placementMap;
        readonly Dictionary<AdLocation, RewardedVideoAd> adObjects;
        readonly HashSet<AdLocation> adLoaded;
        readonly GameObject fanGameObject;

        bool shouldGiveReward;
        bool didClose;
        Promise showingAdPromise;

        public AdNetworkId NetworkId { get; private set; }

        public event EventHandler<AdAvailabilityChangedEventArgs> AdAvailabilityChanged;
        public event EventHandler<AdEventArgs> AdEnded;
        public event EventHandler<AdEventArgs> AdRewarded;

        public event EventHandler<AdEventArgs> AdClosed;
        public event EventHandler AdStarted;
        public event EventHandler AdClicked;
        public event EventHandler AdOpened;

        public RewardedFanWrapper(AdNetworkId networkId, LocationPlacementIdMap placementMap) {
            NetworkId = networkId;
            this.Log("Creating Rewarded fan wrapper.");

            this.placementMap = placementMap;
            // Sized to the number of mapped locations, as at most one ad object is kept per
            // location.
            this.adObjects = new Dictionary<AdLocation, RewardedVideoAd>(placementMap.Count);
            this.adLoaded = new HashSet<AdLocation>();
            this.fanGameObject = TalriDor.CoroutineManager.gameObject;    // Use the TalriDor's CoroutineManager GameObject to run the Ads on TalriDor
        }

        /// <summary>
        /// Returns every location that shares this location's placement id, the given one included,
        /// since they share one placement and so one ad.
        /// </summary>
        public HashSet<AdLocation> GetAffectedLocations(AdLocation location) {
            string placementId = placementMap.GetPlacementIdFromLocation(location);
            var result = new HashSet<AdLocation>(placementMap.GetLocationsFromPlacementId(placementId));
            return result;
        }

        /// <summary>
        /// A location whose ad is loaded is reported available and resolves at once; an ad still
        /// loading is dropped and a new one is loaded in its place.
        /// </summary>
        public IPromise PrepareAd(AdLocation location) {
            this.Log("Preparing ad for location: {0}", location);
            if(adLoaded.Contains(location)) {
                SetAvailability(location, true);
                this.Log("Rewarded video with location {0} already prepared.", location);
                return Promise.Resolved();
            }

            // The pending ad is disposed so its late callbacks cannot act on the new ad's location.
            RewardedVideoAd pendingAd;
            if(adObjects.TryGetValue(location, out pendingAd)) {
                pendingAd.Dispose();
            }

            // Get the Rewarded ad object for the application.
            string placementId = placementMap.GetPlacementIdFromLocation(location);
            this.Log("Fan placement: {0}", placementId);
            var ad = new RewardedVideoAd(placementId);
            adObjects[location] = ad;

            // Register the ad with the GameObject containing the FB AudienceUnity bridge.
            ad.Register(fanGameObject);

            // Set the adListener callback functions.
            // For full documentation of their operation please see FB's developer documentation at:
            // https://developers.facebook.com/docs/audience-network/ios/rewarded-videos
            // Each load gets its own promise, settled by this ad's callbacks only.
            var loadingAdPromise = new Promise();
            RegisterCallbacks(location, ad, loadingAdPromise);

            // Initiate a request to load an ad.
            ad.LoadAd();
            this.Log("Attempting to load ad.");

            return loadingAdPromise;
        }

        public IPromise ShowAd(AdLocation location) {
            this.Log("Show ad for location {0}.", location);
            if(!adLoaded.Contains(location)) {
                string errorText = "There is no ad loaded for the location " + location + ".";
                this.LogError(errorText);
                return Promise.Rejected(new InvalidOperationException(errorText));
            }

            RewardedVideoAd ad;
            if(!adObjects.TryGetValue(location, out ad)) {
                string errorText = "Ad is 'loaded' but there is no ad for the location " + location + ".";
                this.LogError(errorText);
                return Promise.Rejected(new InvalidOperationException(errorText));
            }

            // Once an ad is shown, you should destroy it. Facebook does not support re-using ad objects;
            // A new ad must be loaded for every impression.
            adObjects.Remove(location);

            // These flags are reset on every show so state from the previous impression does not
            // carry over.
            didClose = false;
            shouldGiveReward = false;

            // Availability is cleared before showing, so the game cannot request a second show of
            // the same ad.
            SetAvailability(location, false);

            // Opened and Started are raised before Show is called, so listeners see them even if
            // the SDK calls back synchronously.
            OnAdOpened();
            OnAdStarted();
            // An ad the SDK cannot show calls nothing back, so its show fails here.
            if(!ad.Show()) {
                return Promise.Rejected(new InvalidOperationException("The ad for the location " + location + " could not be shown."));
            }

            // The promise is created after Show and is resolved only by the close callback,
            // through OnAdClosed.
            showingAdPromise = new Promise();
            return showingAdPromise;
        }

        void RegisterCallbacks(AdLocation location, RewardedVideoAd ad, Promise loadingAdPromise) {
            // The reward is raised before the end event, so listeners handling AdEnded can rely on
            // the reward having been granted.
            ad.rewardedVideoAdComplete = () => {
                this.Log("Video ad complete for location: {0}", location);
                OnAdRewarded(location);
                OnAdEnded(location);
            };
            ad.rewardedVideoAdDidClick = () => {
                this.Log("RewardedVideo ad clicked for location: {0}", location);
                OnAdClicked();
            };

            ad.rewardedVideoAdDidClose = () => {
                this.Log("Rewarded video ad did close.");

                // Dispose the ad after it is closed by the player.
                ad.Dispose();
                didClose = true;
                OnAdClosed(location);
            };

            ad.rewardedVideoAdDidFail = () => {
                this.Log("Rewarded video did fail without error.");
                // Called if loading fails without error.
                loadingAdPromise.Reject(new Exceptions.PromiseException("Rewarded video failed to load without error"));
                // The failed ad is dropped, so the next PrepareAd loads a new one.
                adObjects.Remove(location);
                SetAvailability(location, false);
            };

            ad.rewardedVideoAdDidFailWithError = (string error) => {
                this.Log("Rewarded video failed to load with error: {0}", error);
                // Called if loading fails with an error. The error message is included in the arguments.
                loadingAdPromise.Reject(new Exceptions.PromiseException("Rewarded video failed to load with error: " + error));
                adObjects.Remove(location);
                SetAvailability(location, false);
            };

            ad.rewardedVideoAdDidLoad = () => {
                this.Log("Rewarded video loaded for location {0}.", location);
                // Called when an ad has successfully been loaded.
                loadingAdPromise.Resolve();
                SetAvailability(location, true);
            };

            ad.rewardedVideoAdDidSucceed = () => {
                this.Log("Rewarded video did succeed.");
                // Called when the user finishes watching the ad. Note that
                // the ad may be closed later (and rewarded video ad did close called).
            };

            ad.rewardedVideoAdWillClose = () => {
                this.Log("Rewarded video will close.");
                // Called immediately before the rewarded video ad closes.
            };

            ad.rewardedVideoAdWillLogImpression = () => {
                this.Log("RewardedVideo ad logged impression.");
                // Called when the ad logs an impression, indicating that its content is visible on-screen.
            };
        }

        /// <summary>
        /// The event is raised on every call, even when the location's availability does not
        /// change.
        /// </summary>
        void SetAvailability(AdLocation location, bool available) {
            this.Log("Set ad availability for location {1}: {0}", available, location);
            if(available)
                adLoaded.Add(location);
            else
                adLoaded.Remove(location);

            OnAdAvailabilityChanged(location, available);
        }

        #region Event trigger helpers
        void OnAdAvailabilityChanged(AdLocation location, bool available) {
            if(AdAvailabilityChanged != null)
                AdAvailabilityChanged(this, new AdAvailabilityChangedEventArgs(location, available));
        }

        void OnAdOpened() {
            if(AdOpened != null)
                AdOpened(this, EventArgs.Empty);
        }

        void OnAdClicked() {
            if(AdClicked != null)
                AdClicked(this, EventArgs.Empty);
        }

        void OnAdClosed(AdLocation location) {
            // Cleared after resolving so a later close with no new show cannot settle the same
            // promise twice.
            if(showingAdPromise != null) {
                showingAdPromise.Resolve();
                showingAdPromise = null;
            }

            if(AdClosed != null)
                AdClosed(this, new AdEventArgs(location));
        }

        void OnAdStarted() {
            if(AdStarted != null)
                AdStarted(this, EventArgs.Empty);
        }

        void OnAdEnded(AdLocation location) {
            if(AdEnded != null)
                AdEnded(this, new AdEventArgs(location));
        }

        void OnAdRewarded(AdLocation location) {
            if(AdRewarded != null)
                AdRewarded(this, new AdEventArgs(location));
        }
        #endregion
    }
}
