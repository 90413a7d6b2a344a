using FendaDex.Ads.Mediation.Info;

namespace FendaDex.Ads.Mediation.Criteria
{
    /// <summary>
    /// Base of criterion relayed to loading.
    /// </summary>
    public interface ILoadAdCriterion
    {
        /// <summary>
        /// Gets the type of criteria.
        /// </summary>
        LoadCriterionType Type { get; }

        /// <summary>
        /// Checks if the ad can be loaded for this criteria.
        /// </summary>
        bool CanLoadAd(AdLocation location, IReadOnlyMediatorInfoState mediatorInfoState);
    }
}
