/*
 * One rule that can refuse an impression, judged from the game and actual locations plus read-only
 * mediator state.
 */
using FendaDex.Ads.Mediation.Info;

namespace FendaDex.Ads.Mediation.Criteria
{
	public interface IShowAdCriterion
	{
		ShowCriterionType Type { get; }
		bool CanShowAd(AdLocation gameLocation, AdLocation actualLocation, IReadOnlyMediatorInfoState mediatorInfoState);
	}
}
