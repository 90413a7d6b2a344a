namespace FendaDex.Ads.Networks
{
    using System;

    /// <summary>
    /// The interface for an incentivized ad mediator and network wrapper.
    /// Based off Unity's console manual for handling ads https://github.com/Unity-Technologies/monetization-support/blob/master/Documentation/ads_docs_cc.md
    /// </summary>
    public interface IIncentivizedAds
    {
        /// <summary>
        /// The callback gets true if a reward was given.
        /// </summary>
        void ShowAd(AdContextKey contextKey, Action<bool> callback);
        bool HasAvailableAd(AdContextKey contextKey);
        event EventHandler<AdAvailabilityChangedEventArgs> AdAvailabilityChanged;
        event EventHandler IncentivizedAdOpened;
        /// <summary>
        /// Unlike the wrapper's close event, this one carries no reward data; the reward comes
        /// through ShowAd's callback.
        /// </summary>
        event EventHandler IncentivizedAdClosed;
        event EventHandler IncentivizedAdStarted;
        event EventHandler IncentivizedAdEnded;
    }
}
