namespace FendaDex.Ads.Networks
{
    using System;
    using UnityEngine;

    /// <summary>
    /// The interface for an native ad mediator and native ad network wrapper.
    /// </summary>
    public interface INativeAds
    {
        bool HasAvailableAd(AdContextKey context);
        /// <summary>
        /// Returns null when no ad is ready.
        /// </summary>
        TPNativeAd ShowAd(AdContextKey context, TPNativeAd adPrefab, Transform adParent);
        event EventHandler<AdAvailabilityChangedEventArgs> AdAvailabilityChanged;
    }
}
