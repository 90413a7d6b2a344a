/*
 * Defines the reward kinds and a resolver contract that reports whether a reward is unlocked,
 * converts an amount to coins and claims an amount with a source label.
 */
using System;

namespace Valroren.Utils
{
    public interface IRewardTypeResolver
    {
        bool IsUnlocked();
        int ConvertToCoins(double amount);
        bool Claim(double amount, string rewardSource);
    }

    /// <summary>
    /// Members number from zero in declaration order, so COIN_SMALL is 0 and PREGAME_RAINBOW_AREA
    /// is 13; inserting a member shifts every later value.
    /// </summary>
    [Serializable]
    public enum RewardType
    {
        COIN_SMALL,
        COIN_MEDIUM,
        COIN_BIG,
        LIFE,
        INFINITE_LIVES_TIME,
        PREGAME_MORE_MOVES,
        PREGAME_STRIPES_AND_BOMB,
        PREGAME_RAINBOW,
        INGAME_RAINBOW,
        INGAME_POPSICLE,
        INGAME_STRIPED_POPSICLE,
        PREGAME_DOUBLE_LINE,
        PREGAME_DOUBLE_AREA,
        PREGAME_RAINBOW_AREA
    }
}
