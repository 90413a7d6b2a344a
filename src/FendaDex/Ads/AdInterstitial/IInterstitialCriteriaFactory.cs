/*
 * Builds the criteria lists that gate loading and showing interstitials from one ad type's
 * mediation config; unlike the rewarded factory, these show criteria carry no expiration time.
 */
using System.Collections.Generic;
using FendaDex.Ads.Config;
using FendaDex.Ads.Mediation.Criteria;

namespace FendaDex.Ads.AdInterstitial
{
	internal interface IInterstitialCriteriaFactory
	{
		IList<ILoadAdCriterion> CreateLoadCriteria(AdTypeMediationConfig config);
		IList<IShowAdCriterion> CreateShowCriteria(AdTypeMediationConfig config);
	}
}
