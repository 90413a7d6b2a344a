/*
 * Maps the RewardType enum onto the game's stores. ClaimReward handles the coin and life types
 * directly and sends every other type through the two booster lookups, pre-game first. IsLocked
 * reuses those same lookups. A type that neither lookup knows is logged as an error and grants
 * nothing, and IsLocked reports it as unlocked.
 */
using System;
using FendaDex;
using Match3;
using Valroren.Utils;

namespace Valroren.SpecialEvents
{
    /// <summary>
    /// One reward of an event: a reward type and an amount. Claiming adds it to the player: coins to
    /// the soft currency, lives to the lives (INFINITE_LIVES_TIME fills them up), boosters to their
    /// stock. A booster reward is locked while the player has not unlocked that booster; it is
    /// granted all the same.
    /// </summary>
    [Serializable]
    public class SpecialEventReward
    {
        public const string REWARD_SOURCE = "kSpecialEventReward";

        public RewardType reward;
        public float amount;

        public void ClaimReward()
        {
            // The float amount is truncated toward zero before any grant: 2.9 gives 2 and -1.5
            // gives -1.
            int quantity = (int)amount;
            BoosterInfo.PreGameBoosters preGameBooster;
            BoosterInfo.InGameBoosters inGameBooster;

            switch (reward)
            {
                // All three coin sizes grant the same soft currency; only the configured amount
                // differs.
                case RewardType.COIN_SMALL:
                case RewardType.COIN_MEDIUM:
                case RewardType.COIN_BIG:
                    PlayerStatus.IncrementSC(quantity, REWARD_SOURCE);
                    break;
                case RewardType.LIFE:
                    LivesManager.instance.IncreaseLives(quantity, REWARD_SOURCE);
                    break;
                case RewardType.INFINITE_LIVES_TIME:
                    // Ignores amount and grants the gap to MAX_LIVES: with a maximum of 5 and 2
                    // current lives, it grants 3. Math.Max keeps the grant at 0 when lives already
                    // exceed the maximum.
                    LivesManager.instance.IncreaseLives(Math.Max(0, PlayerStatus.MAX_LIVES - PlayerStatus.GetCurrentLives()), REWARD_SOURCE);
                    break;
                default:
                    // The two lookup switches share no cases, so at most one of them matches a
                    // given type.
                    if (TryGetPreGameBooster(out preGameBooster))
                    {
                        PlayerStatus.UpdatePreGameBooster(preGameBooster, quantity, REWARD_SOURCE);
                    }
                    else if (TryGetInGameBooster(out inGameBooster))
                    {
                        PlayerStatus.UpdateInGameBooster(inGameBooster, quantity, REWARD_SOURCE);
                    }
                    else
                    {
                        FenleLix.LogError(string.Format("SpecialEventReward: cannot claim reward type {0}", reward));
                    }
                    break;
            }
        }

        public bool IsLocked()
        {
            BoosterInfo.PreGameBoosters preGameBooster;
            BoosterInfo.InGameBoosters inGameBooster;

            if (TryGetPreGameBooster(out preGameBooster))
            {
                return PlayerStatus.IsBoosterLocked(preGameBooster);
            }
            if (TryGetInGameBooster(out inGameBooster))
            {
                return PlayerStatus.IsBoosterLocked(inGameBooster);
            }
            // Coin and life rewards are never reported as locked.
            return false;
        }

        private bool TryGetPreGameBooster(out BoosterInfo.PreGameBoosters booster)
        {
            switch (reward)
            {
                case RewardType.PREGAME_MORE_MOVES:
                    booster = BoosterInfo.PreGameBoosters.MORE_MOVES;
                    return true;
                // The reward and booster enums name this one differently; only this switch ties
                // them together.
                case RewardType.PREGAME_STRIPES_AND_BOMB:
                    booster = BoosterInfo.PreGameBoosters.LINE_AREA;
                    return true;
                case RewardType.PREGAME_RAINBOW:
                    booster = BoosterInfo.PreGameBoosters.RAINBOW;
                    return true;
                case RewardType.PREGAME_DOUBLE_LINE:
                    booster = BoosterInfo.PreGameBoosters.DOUBLE_LINE;
                    return true;
                case RewardType.PREGAME_DOUBLE_AREA:
                    booster = BoosterInfo.PreGameBoosters.DOUBLE_AREA;
                    return true;
                case RewardType.PREGAME_RAINBOW_AREA:
                    booster = BoosterInfo.PreGameBoosters.RAINBOW_AREA;
                    return true;
                default:
                    // On failure the out value is NONE; callers must check the returned bool
                    // before using it.
                    booster = BoosterInfo.PreGameBoosters.NONE;
                    return false;
            }
        }

        private bool TryGetInGameBooster(out BoosterInfo.InGameBoosters booster)
        {
            switch (reward)
            {
                case RewardType.INGAME_POPSICLE:
                    booster = BoosterInfo.InGameBoosters.POPSICLE;
                    return true;
                case RewardType.INGAME_STRIPED_POPSICLE:
                    booster = BoosterInfo.InGameBoosters.POPSICLE_LINE;
                    return true;
                case RewardType.INGAME_RAINBOW:
                    booster = BoosterInfo.InGameBoosters.RAINBOW;
                    return true;
                default:
                    booster = BoosterInfo.InGameBoosters.NONE;
                    return false;
            }
        }
    }
}
