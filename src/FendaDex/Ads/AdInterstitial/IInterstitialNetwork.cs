/*
 * An INetwork that also reports failed interstitial loads through an event.
 */
using System;
using FendaDex.Ads.Common;
using FendaDex.Ads.Networks;

namespace FendaDex.Ads.AdInterstitial
{
	internal interface IInterstitialNetwork : INetwork
	{
		event EventHandler<AdEventArgs> AdLoadFailed;
	}
}
