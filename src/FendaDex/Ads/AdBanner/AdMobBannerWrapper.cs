/*
 * Shows one AdMob banner at a time for an ad location and reports the outcome through a promise.
 * Init supplies the location-to-placement map that ShowAd reads, so Init must run first. ShowAd
 * creates the banner view, attaches handlers and starts loading. The load handlers later resolve
 * or reject the returned promise on the Unity main thread. The currentBannerView field is the
 * shared state: ShowAd refuses to run while it is set, and HideAd or a load failure destroys the
 * banner and clears the field, so the next ShowAd can run.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using RSG;
using GoogleMobileAds.Api;
using FendaDex.Persistence;
using FendaDex.GarroNor.Thread;
using UnityEngine;

namespace FendaDex.Ads.AdBanner
{
    internal class AdMobBannerWrapper : IBannerAdNetworkWrapper
    {
        /// <summary>
        /// Set by ShowAd and cleared by HideAd or a load failure; while it is set, a second ShowAd
        /// throws.
        /// </summary>
        private BannerView currentBannerView;
        private readonly AdSize defaultAdSize;
        private readonly ITPObjectSerializer objectSerializer;
        /// <summary>
        /// When false, each request carries the npa=1 extra, which asks AdMob for non-personalized
        /// ads.
        /// </summary>
        private readonly bool hasConsented;
        private LocationPlacementIdMap screenPlacementMap;
        public event EventHandler AdClicked;
        public AdNetworkId NetworkId { get; private set; }

        public AdMobBannerWrapper(ITPObjectSerializer objectSerializer, string networkId, bool hasConsented)
        {
            objectSerializer.ThrowIfNull("objectSerializer");
            this.objectSerializer = objectSerializer;
            this.hasConsented = hasConsented;
            NetworkId = networkId;
            // Every banner this wrapper creates uses this size.
            defaultAdSize = AdSize.SmartBanner;
        }
        
        public void Init(Dictionary<AdLocation, string> placementIds)
        {
            // Replaces any earlier map; ShowAd looks up placement ids here.
            screenPlacementMap = new LocationPlacementIdMap(placementIds);
        }

        [NotNull]
        public IPromise ShowAd(AdLocation location, BannerPosition position)
        {
            if (currentBannerView != null)
                throw new InvalidOperationException("Already showing ad");

            Promise showBannerPromise = new Promise();

            this.Log("Preparing ad for location: {0}", location);
        
            string placementId = screenPlacementMap.GetPlacementIdFromLocation(location);
            // The position is converted before the banner view exists, so an unsupported position
            // throws without leaving a banner in currentBannerView.
            AdPosition adPosition = ConvertPosition(position);
        
            currentBannerView = new BannerView(placementId, defaultAdSize, adPosition);            
            // Handlers are attached before LoadAd so the loaded or failed event is not missed; the
            // lambdas capture this call's location and promise.
            RegisterCallbacks(currentBannerView, location, showBannerPromise);
            
            AdRequest request;
            if (!hasConsented)
            {
                request = new AdRequest.Builder().AddExtra("npa", "1").Build();
            }
            else
            {
                request = new AdRequest.Builder().Build();
            }
            
            currentBannerView.LoadAd(request);

            // The promise is still pending here; it settles only when a load callback runs on the
            // main thread.
            return showBannerPromise;
        }

        public void HideAd()
        {
            if (currentBannerView == null)
                throw new InvalidOperationException("No banner is currently being shown");
        
            currentBannerView.Hide();
            // Clearing the field after hiding lets ShowAd be called again.
            DestroyCurrentBanner();
        }

        private void DestroyCurrentBanner()
        {
            currentBannerView.Destroy();
            currentBannerView = null;
        }

        public string CheckNetworkIntegration()
        {
            return string.Empty;
        }

        private void RegisterCallbacks(BannerView bannerView, AdLocation location, IPendingPromise showBannerPromise)
        {
            bannerView.OnAdClosed += CurrentBannerViewOnOnAdClosed;
            bannerView.OnAdFailedToLoad += (sender, args) => CurrentBannerViewOnOnAdFailedToLoad(location, args, showBannerPromise);
            bannerView.OnAdLoaded += (sender, args) => CurrentBannerViewOnOnAdLoaded(location, args, showBannerPromise);
            bannerView.OnAdOpening += CurrentBannerViewOnOnAdOpening;
        }

        /// <summary>
        /// The banner's opening event is what this wrapper reports as a click.
        /// </summary>
        private void CurrentBannerViewOnOnAdOpening(object sender, EventArgs e)
        {
            // The work is queued onto the Unity main thread, so AdClicked subscribers run there.
            TPSingleton<UnityMainThread>.Instance.QueueEvent(() =>
            {
                this.Log("On ad clicked");
                OnAdClicked();
            });
        }

        private void CurrentBannerViewOnOnAdLoaded(AdLocation location, EventArgs e, IPendingPromise showBannerPromise)
        {
            TPSingleton<UnityMainThread>.Instance.QueueEvent(() =>
            {
                this.Log("Showing ad for location: {0}", location);
                showBannerPromise.Resolve();
            });
        }

        private void CurrentBannerViewOnOnAdFailedToLoad(AdLocation location, AdFailedToLoadEventArgs e,
            IRejectable showBannerPromise)
        {
            TPSingleton<UnityMainThread>.Instance.QueueEvent(() =>
            {
                this.LogWarning("Ad failed to load. {0}", e.Message);
                showBannerPromise.Reject(new Exception(e.Message));
                // The promise is rejected first, then the current banner is destroyed and cleared
                // so a new ShowAd is allowed after a failure.
                DestroyCurrentBanner();
            });
        }

        private void CurrentBannerViewOnOnAdClosed(object sender, EventArgs e)
        {
            TPSingleton<UnityMainThread>.Instance.QueueEvent(() =>
            {
                this.Log("On ad closed");
            });
        }
        
        private void OnAdClicked()
        {
            // With no subscribers, nothing is raised.
            if (AdClicked != null)
            {
                AdClicked.Invoke(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Only BOTTOM and TOP map to AdMob positions; any other value throws ArgumentException.
        /// </summary>
        private static AdPosition ConvertPosition(BannerPosition position)
        {
            switch (position)
            {
                case BannerPosition.BOTTOM:
                    return AdPosition.Bottom;
                case BannerPosition.TOP:
                    return AdPosition.Top;
                default:
                    throw new ArgumentException("Position not supported " + position);
            }
        }
    }
}
