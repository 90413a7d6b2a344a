/*
 * Builds load criteria and expirable show criteria for rewarded ads from one ad type's mediation
 * config.
 */
using System.Collections.Generic;
using FendaDex.Ads.Config;
using FendaDex.Ads.Mediation.Criteria;

namespace FendaDex.Ads.AdRewarded
{
	internal interface IRewardedCriteriaFactory
	{
		IList<ILoadAdCriterion> CreateLoadCriteria(AdTypeMediationConfig config);
		IList<IExpirableShowAdCriterion> CreateShowCriteria(AdTypeMediationConfig config);
	}
}
