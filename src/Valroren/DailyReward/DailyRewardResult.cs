/*
 * Holds the reward pack won and the reward packs missed.
 */
using System.Collections.Generic;
using Valroren.Utils;
namespace Valroren.DailyReward
{
    public class DailyRewardResult
    {
        public RewardPack wonRewardPack;
        public List<RewardPack> missedRewardPacks;
    }
}
