/*
 * Like IShowAdCriterion, but the check also outputs a nullable expirationTime; the rewarded
 * criteria factory builds these.
 */
using System;
using FendaDex.Ads.Mediation.Info;

namespace FendaDex.Ads.Mediation.Criteria
{
	public interface IExpirableShowAdCriterion
	{
		ShowCriterionType Type { get; }
		bool CanShowAd(AdLocation gameLocation, AdLocation actualLocation, out TimeSpan? expirationTime, IReadOnlyMediatorInfoState mediatorInfoState);
	}
}
