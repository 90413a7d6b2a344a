/*
 * Wraps an incentivized ad mediator for the map HUD's video-ad button. Each request for the
 * "MapHudButton" location passes two callbacks: the first unlocks the HUD's "VideoAd" element, the
 * second locks it, and both force that element to redraw. ShowVideoAd stores the caller's callback
 * and plays the ad. When the result arrives, it reports back, starts a cooldown clock after a
 * finished view and requests the next ad. Awake creates the mediator that every other method uses.
 */
using Valroren;
using Valroren.HUD;
using Valroren.RemoteConfig;
using FendaDex;
using FendaDex.Ads;
using Valroren.Ads;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace CityBuilding {
    public class MapAdsManager : MonoBehaviour {
        public const string VIDEO_AD_ELEMENT_ID = "VideoAd";
        private static MapAdsManager _instance;
        private HUDController _hudController;

        private readonly AdLocation adLocation = new AdLocation("MapHudButton");

        private Action<bool> callback;

        private IncentivizedAdMediatorWrapper adWrapperMediator;

        /// <summary>
        /// Creates a GameObject hosting the manager the first time it is read. _instance is
        /// assigned only here.
        /// </summary>
        public static MapAdsManager instance {
            get {
                if (_instance != null) return _instance;
                var go = new GameObject("MapAdsManager");
                _instance = go.AddComponent<MapAdsManager>();
                return _instance;
            }
        }

        public void ShowVideoAd(Action<bool> finishCallback)
        {
            // Only one callback is held, so a second call before the first ad ends replaces it.
            callback = finishCallback;
            adWrapperMediator.ShowAd(CoinAdCallback);
        }

        private void CoinAdCallback(bool finished)
        {
            if (callback != null)
            {
                callback(finished);
            }

            if (finished)
            {
                MapVideoAdRemoteConfig mapVideoAdRemoteConfig =
                    ValrorenEconomyRemoteConfig.GetMapVideoAdRemoteConfig();
                // The cooldown length comes from remote config and is set only after a finished
                // view, so an unfinished ad leaves the clock untouched.
                int coolDownTime = mapVideoAdRemoteConfig.mapVideoAdMinimumInterval;
                TalriDor.Clocks.SetClock("MapVideoAdTimer", coolDownTime);
            }

            // Runs for both outcomes, so a fresh ad is requested after every show.
            CreateMapRewardedRequest();
        }

        public void Awake()
        {
            adWrapperMediator = IncentivizedAdMediatorWrapper.CreateWithTalriDor();
            if (adWrapperMediator == null)
            {
                FenleLix.LogError("Mediator is null");
            }
        }

        public void InitRewardedAd() {
            CreateMapRewardedRequest();
        }

        public void RemoveRewardedAd()
        {
            adWrapperMediator.CancelRequest();
        }

        private void CreateMapRewardedRequest()
        {
            adWrapperMediator.CreateRequest(adLocation, () =>
            {
                SetHudController();
                _hudController.SetElementUnlock(VIDEO_AD_ELEMENT_ID, true);
                _hudController.ForceUpdateHUD(VIDEO_AD_ELEMENT_ID);
            }, () =>
            {
                SetHudController();
                _hudController.SetElementUnlock(VIDEO_AD_ELEMENT_ID, false);
                _hudController.ForceUpdateHUD(VIDEO_AD_ELEMENT_ID);
            });
        }

        private void SetHudController()
        {
            _hudController = HUDController.instance;
            if (_hudController == null)
            {
                FenleLix.LogError("Hud Controller is null");
            }
        }

        public bool CanShowVideoAd() {
            return adWrapperMediator.HasAvailableAd();
        }
    }
}
