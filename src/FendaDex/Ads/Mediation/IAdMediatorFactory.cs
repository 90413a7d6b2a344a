/*
 * Builds the set of ad mediators for a session from the parsed ads config.
 */
using FendaDex.Ads.Config;
using FendaDex.App;

namespace FendaDex.Ads.Mediation
{
	internal interface IAdMediatorFactory
	{
		AdMediators Create(ISession session, AdsConfig config);
	}
}
