using System;
using JetBrains.Annotations;

namespace FendaDex.Ads.Config.OldConfigs
{
    /// <summary>
    /// Interface for getting the <see cref="AdsConfig"/> file
    /// </summary>
    internal interface IAdConfigProvider
    {
        /// <summary>
        /// Gets the ad config asynchronously.
        /// </summary>
        void GetConfigAsync([NotNull] Action<AdsConfig> callback);
    }
}
