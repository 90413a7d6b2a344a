using UnityEngine;
using System;
using FendaDex.Ads.AdNative;
using FendaDex.Ads.Config;
using FendaDex.Ads.Common;

namespace AudienceNetwork
{
    /// <summary>
    /// Type of native ad that is being loaded.
    /// </summary>
    enum NativeAdType
    {
        /// <summary>
        /// Standard Facebook native ad format.
        /// </summary>
        NativeAd = 0,

        /// <summary>
        /// Facebook banner native ad format.
        /// </summary>
        NativeBannerAd = 1 << 0,
    }
}
