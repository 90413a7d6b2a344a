/*
 * Internal rewarded mediator: Init takes the config and the networks, Shutdown is its counterpart,
 * and AdNetworks exposes the network collection.
 */
using System.Collections.Generic;
using FendaDex.Ads.AdRewarded;
using FendaDex.Ads.Config;

namespace FendaDex.Ads.Mediation
{
	internal interface IRewardedMediator : IRewardedAds
	{
		void Init(AdTypeMediationConfig config, ICollection<IRewardedNetwork> adNetworks);
		void Shutdown();
		ICollection<IRewardedNetwork> AdNetworks { get; }
	}
}
