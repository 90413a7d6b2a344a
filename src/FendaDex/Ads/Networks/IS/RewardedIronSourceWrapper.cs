using System;
using System.Collections.Generic;

using UnityEngine;
using RSG;

using FendaDex.Ads.AdRewarded;
using FendaDex.Ads.Common;

namespace FendaDex.Ads.Networks.IS
{
	#if SUPERVERSION
	internal class RewardedIronSourceWrapper : IRewardedNetwork, INetwork
	{
		public RewardedIronSourceWrapper (String appKey)
		{
			IronSourceEvents.onRewardedVideoAdClickedEvent += RewardedVideoAdClickedEvent;
			IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
			IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
			IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
			IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
			IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
			IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
			IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
		}

		private void RewardedVideoAdClickedEvent (IronSourcePlacement placement)
		{
			this.Log ("RewardedVideoAdClickedEvent {0} {1} {2}", placement.getPlacementName (), placement.getRewardName (), placement.getRewardAmount ());
			if (this.AdClicked != null)
			{
				this.AdClicked (this, EventArgs.Empty);
			}
		}

		public event EventHandler<AdAvailabilityChangedEventArgs> AdAvailabilityChanged;
		public event EventHandler<AdEventArgs> AdEnded;
		public event EventHandler<AdEventArgs> AdRewarded;
		public event EventHandler<AdEventArgs> AdClosed;
		public event EventHandler AdStarted;
		public event EventHandler AdClicked;
		public event EventHandler AdOpened;

		public AdNetworkId NetworkId {get {return (AdNetworkId)"supersonic";}}

		public HashSet<AdLocation> GetAffectedLocations (AdLocation location)
		{
			return new HashSet<AdLocation>();
		}

		public IPromise PrepareAd (AdLocation location)
		{
			this.currentLocation = location;
			if (HasAvailableAd (location))
			{
				SetAvailability (location, true);
				return Promise.Resolved();
			}
			else
			{
				this.preparedLocations.Add (location);
				return Promise.Rejected (new InvalidOperationException("This is an auto-load network."));
			}
		}

		public IPromise ShowAd (AdLocation location)
		{
			this.Log ("ShowAd");
			if (this.ongoingAd)
			{
				this.LogError ("Can't show ad because there is an ad already showing.");
				return Promise.Rejected (new InvalidOperationException("Can't show ad because there is an ad already showing."));
			}
			if (!HasAvailableAd(location))
			{
				this.LogError ("Can't show ad because there is no ad available.");
				return Promise.Rejected (new InvalidOperationException("Can't show ad because there is no ad available."));
			}
			this.ResetFlags ();
			this.currentLocation = location;
			showingAdPromise = new Promise ();
			SetAvailability (location, false);
			IronSource.Agent.showRewardedVideo (location.Name);
			return showingAdPromise;
		}

		const float REWARD_TIMEOUT = 0.2f;

		static bool HasAvailableAd (AdLocation location)
		{
			return IronSource.Agent.isRewardedVideoAvailable ();
		}

		bool rewarded;
		bool closed;
		bool ongoingAd;
		string uniqueId;
		Promise showingAdPromise;
		AdLocation currentLocation;
		readonly HashSet<AdLocation> preparedLocations = new HashSet<AdLocation> ();

		private void RewardedVideoAdOpenedEvent ()
		{
			if (this.AdOpened != null)
			{
				this.AdOpened (this, EventArgs.Empty);
			}
			this.Log ("RewardedVideoAdOpenedEvent");
		}

		private void RewardedVideoAdClosedEvent ()
		{
			this.Log ("RewardedVideoAdClosedEvent");
			this.closed = true;
			ScheduleAdClosedEvent ();
		}

		private void RewardedVideoAvailabilityChangedEvent (bool available)
		{
			this.Log ("RewardedVideoAvailabilityChangedEvent {0}", available);
			SetAvailability (available);
		}

		private void RewardedVideoAdStartedEvent ()
		{
			if (this.AdStarted != null)
			{
				this.AdStarted (this, EventArgs.Empty);
			}
			this.Log ("RewardedVideoAdStartedEvent");
		}

		private void RewardedVideoAdEndedEvent ()
		{
			if (this.AdEnded != null)
			{
				this.AdEnded (this, new AdEventArgs(currentLocation));
			}
			this.Log ("RewardedVideoAdEndedEvent");
		}

		private void RewardedVideoAdRewardedEvent (IronSourcePlacement placement)
		{
			this.rewarded = true;
			if (this.AdRewarded != null)
			{
				this.AdRewarded (this, new AdEventArgs(currentLocation));
			}
			this.Log ("RewardedVideoAdRewardedEvent {0} {1} {2}", placement.getPlacementName (), placement.getRewardName (), placement.getRewardAmount ());
			ScheduleAdClosedEvent ();
		}

		private void RewardedVideoAdShowFailedEvent (IronSourceError error)
		{
			this.Log ("RewardedVideoAdShowFailedEvent {0} {1}", error.getCode (), error.getDescription ());
			// The show is over: its promise fails and the next ad may be shown.
			ongoingAd = false;
			if (showingAdPromise != null)
			{
				showingAdPromise.Reject (new AdNetworkException (error.getCode ().ToString (), error.getDescription ()));
				showingAdPromise = null;
			}
		}

		private void SetAvailability (bool available)
		{
			foreach (var location in this.preparedLocations)
			{
				SetAvailability (location, available);
			}
		}

		private void SetAvailability (AdLocation location, bool available)
		{
			if (this.AdAvailabilityChanged != null)
			{
				this.AdAvailabilityChanged (this, new AdAvailabilityChangedEventArgs(location, available));
			}
		}

		private void ResetFlags ()
		{
			this.ongoingAd = true;
			this.rewarded = false;
			this.closed = false;
		}

		private void ScheduleAdClosedEvent () 
		{
			FenviZo.RunWhenConditionOrTimeout (() => {
				return rewarded && closed;
			}, () => {
				if (!ongoingAd)
				{
					return;
				}
				if (showingAdPromise != null)
				{
					showingAdPromise.Resolve ();
					showingAdPromise = null;
				}
				if (this.AdClosed != null)
				{
					this.AdClosed (this, new AdEventArgs (currentLocation));
				}
				preparedLocations.Clear ();
				ongoingAd = false;
			}, REWARD_TIMEOUT);
		}
	}
	#else
	internal class RewardedIronSourceWrapper
	{
		public RewardedIronSourceWrapper (string appKey)
		{
			this.LogError ("This FendaDex version does not contain IronSource support.");
		}
	}
	#endif
}
