/*
 * Rewarded ads are requested rather than shown directly; the request hands an IRewardedObject to
 * whenValid, and the invalidation and finish callbacks are optional.
 */
using System;
using FendaDex.Ads.Mediation;

namespace FendaDex.Ads.AdRewarded
{
	public interface IRewardedAds
	{
		IRewardedAdRequest GetRewardedAdRequest(AdLocation gameLocation, Action<IRewardedObject> whenValid,
			Action whenInvalidated = null, Action whenFinished = null);
	}
}
