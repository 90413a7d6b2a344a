namespace FendaDex.Ads.Mediation.Info
{
    /// <summary>
    /// Represents the state of the mediator at any specific point, for example,
    /// how many times the ads have been shown in X time.
    /// </summary>
    internal interface IMediatorInfoState : IReadOnlyMediatorInfoState
    {
        /// <summary>
        /// Updates the ad show info.
        /// </summary>
        void UpdateAdShowInfo(AdType adType, AdLocation location);
    }
}
