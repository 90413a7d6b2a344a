/*
 * A rewarded ad object that can be shown; the callback receives a boolean result.
 */
using System;

namespace FendaDex.Ads.Mediation
{
	public interface IRewardedObject
	{
		void ShowAd(Action<bool> callback);
	}
}
