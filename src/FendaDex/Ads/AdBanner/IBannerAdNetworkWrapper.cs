/*
 * Adapts one ad network, identified by NetworkId, to banners: showing returns an RSG promise the
 * caller can chain on, and clicks arrive as an event.
 */
using System;
using RSG;
using FendaDex.Ads.Networks;

namespace FendaDex.Ads.AdBanner
{
	internal interface IBannerAdNetworkWrapper
	{
		AdNetworkId NetworkId { get; }
		IPromise ShowAd(AdLocation location, BannerPosition position);
		void HideAd();
		event EventHandler AdClicked;
	}
}
