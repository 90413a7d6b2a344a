/*
 * Public interstitial contract; the caller passes an action to run when the ad is closed.
 */
using System;
using FendaDex.Ads.Mediation;

namespace FendaDex.Ads.AdInterstitial
{
	public interface IInterstitialAds
	{
		void ShowAd(AdLocation location, Action whenClosed);
	}
}
