namespace FendaDex.Ads.Networks
{
    using System;
    using UnityEngine;

    /// <summary>
    /// The interface for an native ad network wrapper.
    /// </summary>
    internal interface INativeAdNetworkWrapper
    {
        string NetworkId { get; }
        bool HasAvailableAd(AdContextKey context);
        /// <summary>
        /// Returns the new view, or null if no ad was ready. Each loaded ad can be shown only once.
        /// </summary>
        TPNativeAd ShowAd(AdContextKey context, TPNativeAd adPrefab, Transform adParent);
        /// <summary>
        /// Does nothing if an ad is already ready for the context.
        /// </summary>
        void PrepareAd(AdContextKey context);
        event EventHandler<AdAvailabilityChangedEventArgs> NativeAdAvailabilityChanged;
    }
}
