/*
 * Public native-ad contract: check availability per location, then show by passing a prefab and a
 * parent Transform; the event tells listeners when availability changes.
 */
using System;
using FendaDex.Ads.Common;
using FendaDex.Ads.Mediation;
using UnityEngine;

namespace FendaDex.Ads.AdNative
{
    public interface INativeAds
    {
        bool HasAvailableAd(AdLocation gameLocation);
        TPNativeAd ShowAd(AdLocation gameLocation, TPNativeAd adPrefab, Transform adParent);
        event EventHandler<AdAvailabilityChangedEventArgs> AdAvailabilityChanged;
    }
}
