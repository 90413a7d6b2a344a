// Stand-in for Facebook Audience Network (AudienceNetwork): RewardedVideoAd, which loads, then shows, completes and closes on later frames.
using System;
using UnityEngine;

namespace AudienceNetwork
{
    public class RewardedVideoAd
    {
        /// <summary>Test switch: rewarded video loads fail with a no-fill error.</summary>
        public static bool SimulateLoadFailure;

        /// <summary>Test switch: loads get no answer at all (the SDK stays silent).</summary>
        public static bool SimulateNoAnswer;

        /// <summary>Test switch: showing a loaded ad fails (Show answers false and calls nothing back).</summary>
        public static bool SimulateShowFailure;

        /// <summary>Test switch: the video is closed before its end, without the reward.</summary>
        public static bool SimulateNoReward;

        public Action rewardedVideoAdDidLoad;
        public Action rewardedVideoAdDidFail;
        public Action<string> rewardedVideoAdDidFailWithError;
        public Action rewardedVideoAdWillLogImpression;
        public Action rewardedVideoAdDidClick;
        public Action rewardedVideoAdComplete;
        public Action rewardedVideoAdDidSucceed;
        public Action rewardedVideoAdWillClose;
        public Action rewardedVideoAdDidClose;

        bool loaded;
        bool disposed;

        public RewardedVideoAd(string placementId)
        {
        }

        public void Register(GameObject gameObject)
        {
        }

        public void LoadAd()
        {
            if (SimulateNoAnswer)
            {
                return;
            }
            bool fail = SimulateLoadFailure;
            Engine.Post(() =>
            {
                if (disposed)
                {
                    return;
                }
                if (fail)
                {
                    rewardedVideoAdDidFailWithError?.Invoke("No fill");
                }
                else
                {
                    loaded = true;
                    rewardedVideoAdDidLoad?.Invoke();
                }
            });
        }

        /// <summary>Shows a loaded ad; answers false (and calls nothing back) when none is loaded.</summary>
        public bool Show()
        {
            if (!loaded || disposed || SimulateShowFailure)
            {
                return false;
            }
            loaded = false;
            bool rewarded = !SimulateNoReward;
            Engine.Post(() =>
            {
                rewardedVideoAdWillLogImpression?.Invoke();
                Engine.Post(() =>
                {
                    if (rewarded)
                    {
                        rewardedVideoAdComplete?.Invoke();
                        rewardedVideoAdDidSucceed?.Invoke();
                    }
                    rewardedVideoAdWillClose?.Invoke();
                    rewardedVideoAdDidClose?.Invoke();
                });
            });
            return true;
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
