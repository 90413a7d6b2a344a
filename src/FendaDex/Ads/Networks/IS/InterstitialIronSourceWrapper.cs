/*
 * Adapts the IronSource interstitial SDK to IInterstitialNetwork by turning its callbacks into
 * promises and events. PrepareAd runs at most one load at a time: one loading promise is shared by
 * every location that asked, and those locations are collected in preparedLocations. The ready or
 * load-failed callback settles that promise and reports availability or failure for each collected
 * location. ShowAd allows one ad at a time, tracked by showingAdPromise, which the closed or
 * show-failed callback settles. The constructor subscribes to the SDK's static events, so each
 * instance receives every interstitial callback.
 */
using System;
using System.Collections.Generic;
using RSG;
using FendaDex.Ads;
using FendaDex.Ads.AdInterstitial;
using FendaDex.Ads.Common;

namespace FendaDex.Ads.Networks.IS
{
    internal class InterstitialIronSourceWrapper : IInterstitialNetwork
    {
        private const string CONFIG_APP_KEY = "appKey";

        private Promise loadingAdPromise;
        private Promise showingAdPromise;

        private AdLocation shownLocation;

        /// <summary>
        /// Holds the locations that asked for an ad since the last close or failed load.
        /// AdReadyEvent leaves the set as it is, so those locations stay in it after a fill.
        /// </summary>
        private readonly HashSet<AdLocation> preparedLocations;

        public InterstitialIronSourceWrapper(string appKey)
        {
            preparedLocations = new HashSet<AdLocation>();
            IronSourceEvents.onInterstitialAdClickedEvent += AdClickedEvent;
            IronSourceEvents.onInterstitialAdClosedEvent += AdClosedEvent;
            IronSourceEvents.onInterstitialAdLoadFailedEvent += AdLoadFailedEvent;
            IronSourceEvents.onInterstitialAdOpenedEvent += AdOpenedEvent;
            IronSourceEvents.onInterstitialAdReadyEvent += AdReadyEvent;
            IronSourceEvents.onInterstitialAdRewardedEvent += AdRewardedEvent;
            IronSourceEvents.onInterstitialAdShowFailedEvent += AdShowFailedEvent;
            IronSourceEvents.onInterstitialAdShowSucceededEvent += AdShowSucceededEvent;
        }

        /// <summary>
        /// This is true from ShowAd until the closed or show-failed callback clears the promise.
        /// </summary>
        private bool OngoingAd { get { return showingAdPromise != null; } }

        public AdNetworkId NetworkId { get { return (AdNetworkId)"supersonic"; } }

        public event EventHandler<AdAvailabilityChangedEventArgs> AdAvailabilityChanged;

        public event EventHandler AdOpened;
        public event EventHandler AdClicked;
        public event EventHandler<AdEventArgs> AdClosed;
        public event EventHandler AdStarted;
        public event EventHandler<AdEventArgs> AdEnded;
        public event EventHandler<AdEventArgs> AdLoadFailed;

        /// <summary>
        /// Returns the field itself whatever the argument is, because one loaded interstitial
        /// serves every collected location.
        /// </summary>
        public HashSet<AdLocation> GetAffectedLocations(AdLocation location)
        {
            return preparedLocations;
        }

        public IPromise PrepareAd(AdLocation location)
        {
            this.Log("PrepareAd");

            // Readiness does not depend on the location. If an ad is ready, this location is
            // reported available and resolved at once, and it is not added to the set.
            if (HasAvailableAd(location))
            {
                SetAvailability(location, true);
                return Promise.Resolved();
            }

            // A second request made during a load reuses the pending promise and does not call
            // loadInterstitial again. Its location is still added below.
            if (loadingAdPromise == null)
            {
                loadingAdPromise = new Promise();
                IronSource.Agent.loadInterstitial();
            }

            preparedLocations.Add(location);

            return loadingAdPromise;
        }

        public IPromise ShowAd(AdLocation location)
        {
            this.Log("ShowAd");
            if (OngoingAd)
            {
                this.LogError("Can't show ad because there is an ad already showing.");
                return Promise.Rejected(new InvalidOperationException("Can't show ad because there is an ad already showing."));
            }

            if (!HasAvailableAd(location))
            {
                this.LogError("Can't show ad because there is no ad available.");
                return Promise.Rejected
                    (new InvalidOperationException("Can't show ad because there is no ad available."));
            }

            // This is stored before showInterstitial so the closed and show-failed callbacks can
            // report which location was shown.
            shownLocation = location;
            showingAdPromise = new Promise();
            // The loaded ad is consumed by this show, so the location is reported unavailable
            // first.
            SetAvailability(location, false);
            IronSource.Agent.showInterstitial(location.Name);
            return showingAdPromise;
        }

        private void AdClickedEvent()
        {
            this.Log("Ad Clicked");
            if (AdClicked != null)
            {
                AdClicked(this, EventArgs.Empty);
            }
        }
        private void AdClosedEvent()
        {
            this.Log("AdClosedEvent");

            // Listeners get AdEnded, then AdClosed, and only then is the show promise resolved.
            // Clearing the set afterwards makes the next PrepareAd start a fresh collection.
            if (AdEnded != null)
            {
                AdEnded(this, new AdEventArgs(shownLocation));
            }

            if (AdClosed != null)
            {
                AdClosed(this, new AdEventArgs(shownLocation));
            }

            if (showingAdPromise != null)
            {
                showingAdPromise.Resolve();
                showingAdPromise = null;
            }

            preparedLocations.Clear();
        }
		
		private void AdLoadFailedEvent(IronSourceError error)
		{
			string errorInfo = "AdLoadFailedEvent {0} {1}".FormatInvariant(error.getCode(), error.getDescription());
			this.Log(errorInfo);

		    // Clearing the promise after rejecting it lets the next PrepareAd start a new load.
		    if (loadingAdPromise != null)
		    {
		        loadingAdPromise.Reject(errorInfo);
		        loadingAdPromise = null;
		    }

            if (AdLoadFailed != null)
            {
                // Each waiting location gets its own AdLoadFailed event before the set is emptied.
                foreach (var loc in preparedLocations)
                {
                    AdLoadFailed(this, new AdEventArgs(loc));
                }
            }

		    preparedLocations.Clear();
		}
		
		private void AdOpenedEvent()
		{
			this.Log("AdOpenedEvent");
			if (AdOpened != null)
			{
				AdOpened(this, EventArgs.Empty);
			}

			if (AdStarted != null)
			{
				AdStarted(this, EventArgs.Empty);
			}
		}

		private void AdReadyEvent()
		{
			this.Log("AdReadyEvent");
            if (loadingAdPromise != null)
            {
                loadingAdPromise.Resolve();
                loadingAdPromise = null;
            }

            // Reports the fill as available for every collected location.
            SetAvailability(true);
		}
		
		private void AdRewardedEvent()
		{
			this.LogWarning("AdRewardedEvent");
		}
		
		private void AdShowFailedEvent(IronSourceError error)
		{
			this.LogError("AdShowFailedEvent {0} {1}", error.getCode(), error.getDescription());
            // A failed show raises AdClosed but not AdEnded. It rejects with the SDK's error code
            // and description and leaves preparedLocations as it is.
            if (AdClosed != null)
            {
                AdClosed(this, new AdEventArgs(shownLocation));
            }

            if (showingAdPromise != null)
            {
                showingAdPromise.Reject(new AdNetworkException(error.getCode().ToString(), error.getDescription()));
                showingAdPromise = null;
            }
		}

        private void AdShowSucceededEvent()
        {
            this.Log("AdShowSucceededEvent");
        }

        /// <summary>
        /// The location is ignored because the SDK reports a single readiness flag for all
        /// interstitials.
        /// </summary>
        private static bool HasAvailableAd(AdLocation location)
        {
            return IronSource.Agent.isInterstitialReady();
        }

        private void SetAvailability(bool available)
        {
            foreach (var location in preparedLocations)
            {
                SetAvailability(location, available);
            }
        }

        private void SetAvailability(AdLocation location, bool available)
        {
            if (AdAvailabilityChanged != null)
            {
                AdAvailabilityChanged(this, new AdAvailabilityChangedEventArgs(location, available));
            }
        }
    }
}
