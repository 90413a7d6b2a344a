/*
 * Declares a contract for fetching ad configuration asynchronously, delivering the resulting
 * AdConfig to a callback instead of returning it.
 */
namespace FendaDex.Ads.Config
{
    using System;

    // own copy of Unity's IAdConfigProvider
    // https://github.com/Unity-Technologies/monetization-support/blob/master/Packages/com.unity.ads/Runtime/Ads/Services/IAdConfigProvider.cs
    internal interface IAdConfigProvider
    {
        void GetConfigAsync(Action<AdConfig> callback);
    }
}
