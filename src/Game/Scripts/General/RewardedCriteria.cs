/*
 * Decides per ad location whether a rewarded ad may be loaded and shown. Both interface methods go
 * through IsRewardedCriteriaSatisfied, so a location is loaded only when it could also be shown.
 * The show check also reports how long until the map button's timer runs out. "MapHudButton" needs
 * map ads not to be disabled by remote config, a chapter above 0 and an elapsed timer. "PostBonus"
 * depends on the current Match3 level and the remote reward percentages. Every other location is
 * allowed.
 */
using System;
using Match3;
using Valroren.RemoteConfig;
using FendaDex;
using FendaDex.Ads;
using FendaDex.Ads.Mediation;
using FendaDex.Ads.Mediation.Criteria;
using FendaDex.Ads.Mediation.Info;
using UnityEngine;

namespace Game.Scripts.General
{
    class RewardedCriteria : ILoadAdCriterion, IExpirableShowAdCriterion
    {

        /// <summary>
        /// Key of the real-world clock in TalriDor.Clocks that holds the map ad button back.
        /// </summary>
        public const string MAP_AD_TIMER_KEY = "MapVideoAdTimer";

        /// <summary>
        /// Both explicit interface members report GameCriteria.
        /// </summary>
        LoadCriterionType ILoadAdCriterion.Type => LoadCriterionType.GameCriteria;
        ShowCriterionType IExpirableShowAdCriterion.Type => ShowCriterionType.GameCriteria;

        public bool CanShowAd(AdLocation gameLocation, AdLocation actualLocation, out TimeSpan? expirationTime,
            IReadOnlyMediatorInfoState mediatorInfoState)
        {
            // Only gameLocation is used; actualLocation and the mediator state are ignored.
            return IsRewardedCriteriaSatisfied(gameLocation, out expirationTime);
        }

        public bool CanLoadAd(AdLocation location, IReadOnlyMediatorInfoState mediatorInfoState)
        {
            return IsRewardedCriteriaSatisfied(location, out _);
        }

        private bool IsRewardedCriteriaSatisfied(AdLocation location, out TimeSpan? expirationTime)
        {
            expirationTime = null;

            switch (location.Name)
            {
                case "MapHudButton":
                {
                    return IsMapAdButtonEnabled(out expirationTime);
                }
                case "PostBonus":
                {
                    return !IsDoubleRewardPostBonusDisabled();
                }
                default: return true;
            }
        }

        private bool IsMapAdButtonEnabled(out TimeSpan? expirationTime)
        {
            AdsRemoteConfig cfg = ValrorenEconomyRemoteConfig.GetAdsRemoteConfig();
            expirationTime = null;
            // A missing config leaves map ads allowed. EnableMapAds is a string that
            // StringUtils.ToBool turns into a flag.
            if (cfg != null && !StringUtils.ToBool(cfg.EnableMapAds))
            {
                return false;
            }

            // Short-circuits: at chapter 0 the timer is not read, and expirationTime stays null.
            return HasFinishedInitialChapter() && HasFinishedMapAdButtonTimer(out expirationTime);
        }

        private bool HasFinishedMapAdButtonTimer(out TimeSpan? expirationTime)
        {
            TPClockInfo clock = TalriDor.Clocks.GetClock(MAP_AD_TIMER_KEY);

            bool finished;
            expirationTime = null;
            // With no clock registered under the key, the timer counts as finished.
            if (clock == null)
            {
                finished = true;
            }
            else
            {
                TimeSpan remainingTime = clock.RemainingTime;
                finished = remainingTime.TotalSeconds <= 0;
                if (!finished)
                {
                    // Reports the remaining time. For example, 90 seconds left gives 00:01:30.
                    expirationTime = TimeSpan.FromSeconds(clock.RemainingTime.TotalSeconds);
                }
            }

            return finished;
        }

        private bool HasFinishedInitialChapter()
        {
            int playerChapter = PlayerStatus.GetCurrentChapter();
            return playerChapter > 0;
        }

        private bool IsDoubleRewardPostBonusDisabled()
        {
            AdsRemoteConfig adsConfig = ValrorenEconomyRemoteConfig.GetAdsRemoteConfig();

            // With no Match3Controller, as outside a level, the bonus counts as disabled, so
            // PostBonus neither loads nor shows.
            if (Match3Controller.instance == null)
            {
                return true;
            }
            // Hard levels use the hard-level flag and percentage; other levels use the end-game
            // double reward settings. For example, a flag that reads true with a percentage of
            // "50" enables the ad, while "0" or a null percentage disables it.
            if (Match3Controller.instance.stageConfig.IsHardLevel())
            {
                return !StringUtils.ToBool(adsConfig.EnableHardLevelIncreaseReward)
                       || adsConfig.HardLevelRewardBonusPercentage == null
                       || double.Parse(adsConfig.HardLevelRewardBonusPercentage) <= 0;
            }
            else
            {
                return !StringUtils.ToBool(adsConfig.EnableEngGameDoubleRewardAds)
                       || adsConfig.RewardBonusPercentage == null
                       || double.Parse(adsConfig.RewardBonusPercentage) <= 0;
            }
        }
    }
}
