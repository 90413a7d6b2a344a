/*
 * Show criterion that allows ads only once more than the configured number of milliseconds has
 * passed since the session started, for every location alike. For example, with 60000 a check at
 * exactly 60000 ms fails and one at 60001 ms passes.
 */
namespace FendaDex.Ads.Mediation.Criteria
{
    using Info;
    using JetBrains.Annotations;

    internal class TimeToFirstAdCriterion : IShowAdCriterion
    {
        /// <summary>
        /// Minimum amount of milliseconds the player will have to wait until he can see the first ad.
        /// </summary>
        private double millisecondsToFirstAd;

        /// <summary>
        /// The value is not validated. With zero or a negative value, any positive elapsed time
        /// passes.
        /// </summary>
        public TimeToFirstAdCriterion(double millisecondsToFirstAd)
        {
            this.millisecondsToFirstAd = millisecondsToFirstAd;
        }

        public ShowCriterionType Type
        {
            get
            {
                return ShowCriterionType.TimeToFirstAd;
            }
        }

        public double MillisecondsToFirstAd
        {
            get
            {
                return this.millisecondsToFirstAd;
            }
        }

        public bool CanShowAd(
            AdLocation gameLocation,
            AdLocation actualLocation,
            [NotNull] IReadOnlyMediatorInfoState mediatorInfoState)
        {
            mediatorInfoState.ThrowIfNull("mediatorInfoState");

            return mediatorInfoState.GetTimeSinceSessionStarted().TotalMilliseconds >
                   this.millisecondsToFirstAd;
        }
    }
}
