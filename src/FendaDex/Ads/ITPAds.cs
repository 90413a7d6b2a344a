/*
 * Single entry point that exposes one public API for each ad format: rewarded, native,
 * interstitial and banner.
 */
using FendaDex.Ads.AdBanner;
using FendaDex.Ads.AdInterstitial;
using FendaDex.Ads.AdNative;
using FendaDex.Ads.AdRewarded;

namespace FendaDex.Ads
{
    public interface ITPAds
    {
        IRewardedAds Rewarded { get; }
        INativeAds Native { get; }
        IInterstitialAds Interstitial { get; }
        IBannerAds Banner { get; }
    }
}
