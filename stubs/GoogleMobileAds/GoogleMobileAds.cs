// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): MobileAds, AdRequest and banners that load on the next frame.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>Test switch: banner loads fail with a no-fill error.</summary>
        public static bool SimulateLoadFailure;

        /// <summary>
        /// Empty in this stub; the SDK initializes itself here.
        /// </summary>
        public static void Initialize(string appId)
        {
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();

        AdSize()
        {
        }
    }

    public enum AdPosition
    {
        Top,
        Bottom,
    }

    /// <summary>Extras such as "npa" (non-personalised ads) change nothing for a stand-in fill.</summary>
    public class AdRequest
    {
        public class Builder
        {
            public Builder AddExtra(string key, string value)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class BannerView
    {
        bool destroyed;

        /// <summary>
        /// All three arguments are ignored and no view is made, unlike the SDK, which places a
        /// banner of that size and position for the ad unit.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request)
        {
            bool fail = MobileAds.SimulateLoadFailure;
            Engine.Post(() =>
            {
                if (destroyed)
                {
                    return;
                }
                if (fail)
                {
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
                }
                else
                {
                    OnAdLoaded?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>
        /// Empty in this stub; the SDK hides the banner.
        /// </summary>
        public void Hide()
        {
        }

        public void Destroy()
        {
            destroyed = true;
        }
    }
}
