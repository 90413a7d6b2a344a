using FendaDex;
using UnityEngine;
using UnityEngine.UI;
using Valroren.RemoteConfig;

namespace Match3
{
    /// <summary>
    /// Reward of a fully watched map video: grants a soft-currency amount between the remote
    /// config's minimum and maximum (both included) and shows it.
    /// </summary>
    public class RewardPopup : PopupBase
    {
        public const string MAP_VIDEO_REWARD_SOURCE = "kMapVideoAd";

        public Text rewardAmountText;

        public int RewardAmount { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            MapVideoAdRemoteConfig config = ValrorenEconomyRemoteConfig.GetMapVideoAdRemoteConfig();
            RewardAmount = Random.Range(config.mapVideoAdRewardAmountMin, config.mapVideoAdRewardAmountMax + 1);
            PlayerStatus.IncrementSC(RewardAmount, MAP_VIDEO_REWARD_SOURCE);
            rewardAmountText.text = RewardAmount.ToString();
        }
    }
}
