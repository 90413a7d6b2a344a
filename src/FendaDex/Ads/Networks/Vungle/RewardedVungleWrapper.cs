/*
 * Adapts the Vungle SDK to the rewarded-network interface. Init reads the app id and a
 * location-to-placement map from config, sets consent, starts the SDK, subscribes to its static
 * callbacks and ensures a persistent VungleMonobehaviour exists. PrepareAd and ShowAd turn a
 * location into a placement id, call loadAd or playAd, and return promises that SDK callbacks
 * settle later. OnAdPlayableEvent settles the pending load promise and reports availability for
 * every location that shares the placement. OnAdFinishedEvent matches the finish to the location
 * remembered by ShowAd, then raises clicked, rewarded and closed in that order. Init must run
 * first, since every other method reads the placement map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using RSG;
using SimpleJSON;
using FendaDex.Ads.AdRewarded;
using FendaDex.Ads.Common;
using UnityEngine;

namespace FendaDex.Ads.Networks.Vungle
{
    internal class RewardedVungleWrapper : IRewardedNetwork
    {
        /// <summary>
        /// Key read from the network's config dictionary; if it is absent, Init throws.
        /// </summary>
        private const string APPID_CONFIG_FIELD_NAME = "appId";
        public const string NETWORK_ID = "vungle";
        private string appId;
        /// <summary>
        /// Stays null until Init finds a rewarded placement map in the config.
        /// </summary>
        private LocationPlacementIdMap locationPlacementMap;
        /// <summary>
        /// Only one load is tracked, and each PrepareAd call replaces it; FinishLoadPromise settles
        /// it and clears it.
        /// </summary>
        private Promise loadingAdPromise;
        /// <summary>
        /// Resolved and cleared by OnAdClosed when the SDK reports the ad finished.
        /// </summary>
        private Promise showingAdPromise;
        /// <summary>
        /// The finish callback reports only a placement id, so the location from the latest ShowAd
        /// is kept here to know which location ended.
        /// </summary>
        private AdLocation? showingLocation;
        private bool hasConsented;

        public RewardedVungleWrapper() { }

        public event EventHandler<AdAvailabilityChangedEventArgs> AdAvailabilityChanged;

        public event EventHandler<AdEventArgs> AdEnded;

        public event EventHandler<AdEventArgs> AdRewarded;

        public event EventHandler<AdEventArgs> AdClosed;

        public event EventHandler AdStarted;

        public event EventHandler AdClicked;

        public event EventHandler AdOpened;

        /// <summary>
        ///     Gets the network ID.
        /// </summary>
        public AdNetworkId NetworkId
        {
            // Relies on an implicit conversion from the string constant to AdNetworkId.
            get { return NETWORK_ID; }
        }

        public void Init(Dictionary<string, JSONNode> adsConfig, bool hasConsented)
        {
            this.hasConsented = hasConsented;

            JSONNode appIdJson;

            // The ArgumentException is caught and logged by
            // TPAdNetworkFactory.TryInitNetworkWrapper, so the wrapper is not added in that case.
            if (!adsConfig.TryGetValue(APPID_CONFIG_FIELD_NAME, out appIdJson))
            {
                throw new ArgumentException("ads json does not contain " + APPID_CONFIG_FIELD_NAME + " for " + NETWORK_ID + " network");
            }

            appId = appIdJson.Value;

            Dictionary<AdLocation, string> filterDictionary;
            // Without a rewarded placement map, Init returns before consent is set and before the
            // SDK is started or subscribed to, leaving the map null.
            if (!LocationPlacementIdMap.TryGetPlacementMapFromNetworkConfig(adsConfig, AdType.Rewarded, 
                FendaDex.Persistence.TPObjectSerializer.Instance, out filterDictionary))
            {
                return;
            }
            
            this.locationPlacementMap = new LocationPlacementIdMap(filterDictionary);

            // Consent is passed to the SDK before init, mapped from the flag to Accepted or
            // Denied.
            global::Vungle.Consent status = hasConsented ? global::Vungle.Consent.Accepted : global::Vungle.Consent.Denied;

            global::Vungle.updateConsentStatus(
                status, 
                "1.0"
                );
            global::Vungle.init(appId);
            // These SDK callbacks are what settle the promises and raise this wrapper's events;
            // without them PrepareAd and ShowAd would never complete.
            global::Vungle.onLogEvent += OnLogEvent;
            global::Vungle.onPlacementPreparedEvent += OnPlacementPreparedEvent;
            global::Vungle.adPlayableEvent += OnAdPlayableEvent;
            global::Vungle.onAdStartedEvent += OnAdStarted;
            global::Vungle.onAdFinishedEvent += OnAdFinishedEvent;

            // Creates the pause-forwarding object only once; DontDestroyOnLoad keeps it alive
            // across scene loads.
            var vungleExist = GameObject.FindObjectOfType<VungleMonobehaviour>();
            if (vungleExist == null)
            {
                var vungleObj = new GameObject("VungleObject");
                vungleObj.AddComponent<VungleMonobehaviour>();
                UnityEngine.GameObject.DontDestroyOnLoad(vungleObj);
            }
        }

        public HashSet<AdLocation> GetAffectedLocations(AdLocation location)
        {
            if (locationPlacementMap == null)
            {
                throw new InvalidOperationException("Initialize Vungle first to use a placement map.");
            }

            // Example: if locations A and B both map to placement P, asking for A returns {A, B},
            // the locations one load or show would affect.
            string placementId = locationPlacementMap.GetPlacementIdFromLocation(location);
            IEnumerable<AdLocation> result = locationPlacementMap.GetLocationsFromPlacementId(placementId);
            HashSet<AdLocation> locationsInDomain = new HashSet<AdLocation>(result);

            return locationsInDomain;
        }

        public IPromise PrepareAd(AdLocation location)
        {
            // An ad that is already loaded skips the SDK load; availability is re-announced and an
            // already resolved promise is returned.
            if (HasAvailableAd(location))
            {
                SetAvailability(location, true);
                return Promise.Resolved();
            }

            Extensions.Log(this, "Loading VungleAd");
            string placementId = locationPlacementMap.GetPlacementIdFromLocation(location);

            global::Vungle.loadAd(placementId);
            loadingAdPromise = new Promise();
            return loadingAdPromise;
        }

        public IPromise ShowAd(AdLocation location)
        {
            var placementId = locationPlacementMap.GetPlacementIdFromLocation(location);

            // Recorded before playAd so OnAdFinishedEvent can match the finish back to this
            // location.
            showingLocation = location;
            // The location is marked unavailable as soon as play starts, because the loaded ad is
            // used up by showing it.
            SetAvailability(location, false);
            global::Vungle.playAd(placementId);
            
            showingAdPromise = new Promise();
            return showingAdPromise;
        }

        public bool HasAvailableAd(AdLocation location)
        {
            var isAvailable = false;
            string placementId = locationPlacementMap.GetPlacementIdFromLocation(location);
            
            // Availability is asked of the SDK per placement, so locations that share a placement
            // always agree.
            isAvailable = global::Vungle.isAdvertAvailable(placementId);

            return isAvailable;
        }

        private void OnLogEvent(string message)
        {
            Extensions.Log(this, "OnLogEvent: {0}", message);
        }

        private void OnPlacementPreparedEvent(string placementId, string bidToken)
        {
            Extensions.Log(this, "OnPlacementPreparedEvent: {0} - {1}", placementId, bidToken);
        }

        private void OnAdPlayableEvent(string placementId, bool isAvailable)
        {
            Extensions.Log(this, "OnAdPlayableEvent: {0} - {1}", placementId, isAvailable);
            // The load promise is settled before availability events go out, on both true and
            // false.
            FinishLoadPromise(placementId, isAvailable);

            if (AdAvailabilityChanged != null)
            {
                IEnumerable<AdLocation> locations = locationPlacementMap.GetLocationsFromPlacementId(placementId);
                // One SDK event fans out to every location mapped to the placement.
                foreach (AdLocation location in locations)
                {
                    SetAvailability(location, isAvailable);
                }
            }
        }

        private void FinishLoadPromise(string placementId, bool isAvailable)
        {
            if (loadingAdPromise != null)
            {
                // A playable event with isAvailable false rejects the promise with a message
                // naming the placement.
                if (isAvailable)
                {
                    loadingAdPromise.Resolve();
                }
                else
                {
                    Extensions.Reject(loadingAdPromise, Extensions.FormatInvariant("Ad not available for placement {0} on Vungle", placementId));
                }
            }

            // Cleared in both cases, so a later playable event for any placement does not touch a
            // finished load.
            loadingAdPromise = null;
        }

        private void SetAvailability(AdLocation location, bool isAvailable)
        {
            AdAvailabilityChanged(this, new AdAvailabilityChangedEventArgs(location, isAvailable));
        }
        
        private void OnAdClicked()
        {
            if (AdClicked != null)
            {
                AdClicked(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The placement id is ignored; AdStarted carries no location.
        /// </summary>
        private void OnAdStarted(string placementId)
        {
            if (AdStarted != null)
            {
                AdStarted(this, EventArgs.Empty);
            }
        }

        private void OnAdEnded(AdLocation location)
        {
            if (AdEnded != null)
            {
                AdEnded(this, new AdEventArgs(location));
            }
        }

        private void OnAdRewarded(AdLocation location)
        {
            if (AdRewarded != null)
            {
                AdRewarded(this, new AdEventArgs(location));
            }
        }

        private void OnAdClosed(AdLocation location)
        {
            // The show promise is resolved before AdClosed is raised, and cleared so a second
            // close cannot resolve it again.
            if (showingAdPromise != null)
            {
                showingAdPromise.Resolve();
                showingAdPromise = null;
            }

            if (AdClosed != null)
            {
                AdClosed(this, new AdEventArgs(location));
            }
        }

        private void OnAdFinishedEvent(string placementId, object args)
        {
            var finishedLocations = locationPlacementMap.GetLocationsFromPlacementId(placementId);

            // AdLocation.Default is only used in the log message when no show was recorded.
            AdLocation showingLoc = showingLocation.GetValueOrDefault(AdLocation.Default);
            // If no show was recorded or the finished placement does not cover the recorded
            // location, the error is logged, the record is cleared, no events are raised and the
            // show promise is left as it is.
            if (!showingLocation.HasValue || !finishedLocations.Contains(showingLoc))
            {
                FenleLix.LogError(
                    Extensions.FormatInvariant("Finished location {0} that does not match the placementId {1}", showingLoc, placementId));
                showingLocation = null;
                return;
            }

            showingLocation = null;

            // The SDK passes its args as object; the cast throws InvalidCastException for any
            // other type.
            AdFinishedEventArgs finishedArgs = ((AdFinishedEventArgs)args);
            bool wasCallToActionClicked = finishedArgs.WasCallToActionClicked;
            bool isCompletedView = finishedArgs.IsCompletedView;

            // Order is clicked, then rewarded only for a completed view, then closed, which always
            // fires.
            if (wasCallToActionClicked)
            {
                OnAdClicked();
            }

            if (isCompletedView)
            {
                OnAdRewarded(showingLoc);
            }

            OnAdClosed(showingLoc);
        }
    }

    /// <summary>
    /// Vungle requires call the methods specified in this event
    /// </summary>
    public class VungleMonobehaviour : MonoBehaviour
    {
        /// <summary>
        /// Unity calls this on pause and resume; the SDK is told about both.
        /// </summary>
        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                global::Vungle.onPause();
            }
            else
            {
                global::Vungle.onResume();
            }

            // In debug builds, SDK logging is switched on at every pause change.
            if (TPBuildInfo.GetBuildInfo().debug)
            {
                global::Vungle.setLogEnable(true);
            }
        }
    }
}
