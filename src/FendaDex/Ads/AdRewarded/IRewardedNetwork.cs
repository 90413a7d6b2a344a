/*
 * An INetwork that also raises an event when it grants a reward.
 */
using System;
using FendaDex.Ads.Common;
using FendaDex.Ads.Networks;

namespace FendaDex.Ads.AdRewarded
{
	internal interface IRewardedNetwork : INetwork
	{
		event EventHandler<AdEventArgs> AdRewarded;
	}
}
