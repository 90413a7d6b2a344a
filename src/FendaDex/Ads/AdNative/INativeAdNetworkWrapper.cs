/*
 * Adapts one network to native ads: SetUp hands it the analytics sink, PrepareAd asks it to load
 * for a location, and ShowAd builds the ad from a prefab under a parent Transform and returns the
 * shown TPNativeAd.
 */
using System;
using FendaDex.Ads.Common;
using FendaDex.Ads.Networks;
using UnityEngine;

namespace FendaDex.Ads.AdNative
{
    internal interface INativeAdNetworkWrapper
    {
        AdNetworkId NetworkId { get; }
        TPNativeAd ShowAd(AdLocation location, TPNativeAd adPrefab, Transform adParent);
        void PrepareAd(AdLocation location);
        void SetUp(IAdsAnalytics analytics);
        
        event EventHandler<AdAvailabilityChangedEventArgs> NativeAdAvailabilityChanged;
    }
}
