/*
 * Internal side of interstitial mediation: Init takes the config and the networks to mediate,
 * HasAvailableAd lets callers check a location before showing, Shutdown is Init's counterpart, and
 * availability changes are raised as events.
 */
using System;
using System.Collections.Generic;
using FendaDex.Ads.Common;
using FendaDex.Ads.Config;
using FendaDex.Ads.Networks;

namespace FendaDex.Ads.AdInterstitial
{
	internal interface IInterstitialMediator : IInterstitialAds
	{
		void Init(AdTypeMediationConfig config,
			ICollection<IInterstitialNetwork> adNetworks);

		bool HasAvailableAd(AdLocation actualLocation);

		void Shutdown();

		event EventHandler<AdAvailabilityChangedEventArgs> AdAvailabilityChanged;
	}
}
