/*
 * Extends the public banner API with setup from a set of network wrappers plus their mediation
 * config, and a way to read those networks back.
 */
using System.Collections.Generic;
using FendaDex.Ads.Config;
using FendaDex.Ads.Networks;

namespace FendaDex.Ads.AdBanner
{
	internal interface IBannerAdNetworkMediator : IBannerAds
	{
		void Init(IEnumerable<IBannerAdNetworkWrapper> adNetworks, AdTypeMediationConfig config);
		IEnumerable<IBannerAdNetworkWrapper> GetNetworks();
	}
}
