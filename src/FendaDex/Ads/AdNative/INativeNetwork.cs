/*
 * Declares what one native ad source provides to the mediator: a network ID, per-location show,
 * clear and prepare calls, and availability, load, impression and click events.
 */
using System;
using UnityEngine;
using FendaDex.Ads.Common;
using FendaDex.Ads.AdNative;

namespace FendaDex.Ads.AdNative
{
    /// <summary>
    /// Ad Network of Native Ads
    /// </summary>
    internal interface INativeNetwork
    {
        AdNetworkId NetworkId { get; }

        /// <summary>
        /// SimpleNativeMediator treats a null return as "no ad shown" and moves on to the next
        /// network.
        /// </summary>
        NativeAdObject ShowAd(AdLocation location, NativeAdObject nativeAdObject);
        void ClearAd(AdLocation location);

        void PrepareAd(AdLocation location);

        event EventHandler<AdAvailabilityChangedEventArgs> AdAvailabilityChanged;

        event EventHandler<NativeAdEventArgs> AdLoaded;
        event EventHandler<NativeAdEventArgs> AdLoadFailed;
        event EventHandler<NativeAdEventArgs> AdImpression;
        event EventHandler<NativeAdEventArgs> AdImpressionFailed;
        event EventHandler<NativeAdEventArgs> AdClicked;
    }
}
