/*
 * Collects ad network wrappers into four lists, one per ad format: rewarded, native, interstitial
 * and banner. Callers fill an instance with the Add overloads, which pick the list by the
 * wrapper's interface type, or merge in another instance with Concat. Each format's list is then
 * read through its property.
 */
using System.Collections.Generic;
using FendaDex.Ads.AdBanner;
using FendaDex.Ads.AdInterstitial;
using FendaDex.Ads.AdNative;
using FendaDex.Ads.AdRewarded;

namespace FendaDex.Ads
{
    internal class AdNetworkWrappers
    {
        private readonly List<IRewardedNetwork> rewardedWrappers;
        private readonly List<INativeAdNetworkWrapper> nativeWrappers;
        private readonly List<IInterstitialNetwork> interstitialWrappers;
        private readonly List<IBannerAdNetworkWrapper> bannerWrappers;

        public AdNetworkWrappers()
        {
            rewardedWrappers = new List<IRewardedNetwork>();
            nativeWrappers = new List<INativeAdNetworkWrapper>();
            interstitialWrappers = new List<IInterstitialNetwork>();
            bannerWrappers = new List<IBannerAdNetworkWrapper>();
        }

        /// <summary>
        /// Rewarded and interstitial wrappers are returned as the live list typed as ICollection,
        /// so outside code can add or remove entries directly; native and banner wrappers are
        /// exposed only as IEnumerable.
        /// </summary>
        public ICollection<IRewardedNetwork> RewardedWrappers { get { return rewardedWrappers; } }
        public IEnumerable<INativeAdNetworkWrapper> NativeWrappers { get { return nativeWrappers; } }
        public ICollection<IInterstitialNetwork> InterstitialWrappers { get { return interstitialWrappers; } }
        public IEnumerable<IBannerAdNetworkWrapper> BannerWrappers { get { return bannerWrappers; } }

        /// <summary>
        /// Appends the other instance's wrappers after this one's, keeping their order; a null
        /// argument leaves everything as it is.
        /// </summary>
        public void Concat(AdNetworkWrappers wrappers)
        {
            if (wrappers == null) { return; }
            if (wrappers.RewardedWrappers != null) { rewardedWrappers.AddRange(wrappers.RewardedWrappers);}
            if (wrappers.NativeWrappers != null) { nativeWrappers.AddRange(wrappers.NativeWrappers);}
            if (wrappers.InterstitialWrappers != null) { interstitialWrappers.AddRange(wrappers.InterstitialWrappers);}
            if (wrappers.BannerWrappers != null) { bannerWrappers.AddRange(wrappers.BannerWrappers);}
        }

        /// <summary>
        /// There is no null or duplicate check here: a wrapper added twice appears twice.
        /// </summary>
        public void Add(IRewardedNetwork wrapper)
        {
            rewardedWrappers.Add(wrapper);
        }

        public void Add(INativeAdNetworkWrapper wrapper)
        {
            nativeWrappers.Add(wrapper);
        }

        public void Add(IInterstitialNetwork wrapper)
        {
            interstitialWrappers.Add(wrapper);
        }

        public void Add(IBannerAdNetworkWrapper wrapper)
        {
            bannerWrappers.Add(wrapper);
        }

    }
}
