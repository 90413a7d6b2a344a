/*
 * Per-network contract for incentivized ads, implemented by IronSourceWrapper. Each wrapper
 * reports its NetworkId, prepares and shows ads, checks its integration, and raises lifecycle and
 * availability events.
 */
namespace FendaDex.Ads.Networks.Wrappers
{
    using System;
    using UnityEngine;

    /// <summary>
    /// The interface for an incentivized ad network wrapper.
    /// </summary>
    internal interface IIncentivizedAdNetworkWrapper
    {
        string NetworkId { get; }
        void PrepareAd(AdContextKey contextKey);
        /// <summary>
        /// Returns nothing: the outcome, including whether a reward was earned, arrives through
        /// IncentivizedAdClosed.
        /// </summary>
        void ShowAd(AdContextKey contextKey);
        bool HasAvailableAd(AdContextKey contextKey);
        string CheckNetworkIntegration();
        event EventHandler<AdAvailabilityChangedEventArgs> IncentivizedAdAvailabilityChanged;
        event EventHandler IncentivizedAdOpened;
        event EventHandler<IncentivizedAdClosedEventArgs> IncentivizedAdClosed;
        event EventHandler IncentivizedAdStarted;
        event EventHandler IncentivizedAdEnded;
    }
}
