using System;
using System.Globalization;
using FendaDex;
using Match3;

namespace ModularBundle
{
    /// <summary>
    /// The conditions that make a bundle offer show, each a trigger id with a whole-number value:
    ///   sclessthan N        the player has less than N soft currency;
    ///   daysout N           N days or more have passed since the app last went to the background;
    ///   consecutiveloses N  the player has played the current level N times or more without winning;
    ///   boosterslessthan N  the player holds less than N boosters in all (pre-game and in-game).
    /// </summary>
    public static class ModularBundleTriggers
    {
        public const string SC_LESS_THAN = "sclessthan";
        public const string DAYS_OUT = "daysout";
        public const string CONSECUTIVE_LOSES = "consecutiveloses";
        public const string BOOSTERS_LESS_THAN = "boosterslessthan";

        private static readonly BoosterInfo.PreGameBoosters[] PRE_GAME_BOOSTERS =
        {
            BoosterInfo.PreGameBoosters.MORE_MOVES,
            BoosterInfo.PreGameBoosters.LINE_AREA,
            BoosterInfo.PreGameBoosters.RAINBOW,
            BoosterInfo.PreGameBoosters.DOUBLE_LINE,
            BoosterInfo.PreGameBoosters.DOUBLE_AREA,
            BoosterInfo.PreGameBoosters.RAINBOW_AREA
        };

        private static readonly BoosterInfo.InGameBoosters[] IN_GAME_BOOSTERS =
        {
            BoosterInfo.InGameBoosters.POPSICLE,
            BoosterInfo.InGameBoosters.POPSICLE_LINE,
            BoosterInfo.InGameBoosters.RAINBOW
        };

        /// <summary>
        /// Whether the trigger holds now. The id and value come back trimmed (the id in lower case).
        /// An unknown id or a value that is not a whole number does not hold.
        /// </summary>
        public static bool ValidateTrigger(ref string triggerId, ref string value)
        {
            triggerId = (triggerId ?? string.Empty).Trim().ToLowerInvariant();
            value = (value ?? string.Empty).Trim();

            int amount;
            if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out amount))
            {
                FenleLix.LogError(string.Format("ModularBundleTriggers: invalid value '{0}' for trigger {1}", value, triggerId));
                return false;
            }

            switch (triggerId)
            {
                case SC_LESS_THAN:
                    return PlayerStatus.GetCurrentSC() < amount;
                case DAYS_OUT:
                    return GetDaysOut() >= amount;
                case CONSECUTIVE_LOSES:
                    return PlayerStatus.GetNumberOfTimesOnActualLevel() >= amount;
                case BOOSTERS_LESS_THAN:
                    return GetTotalBoosters() < amount;
                default:
                    FenleLix.LogError(string.Format("ModularBundleTriggers: unknown trigger '{0}'", triggerId));
                    return false;
            }
        }

        /// <summary>
        /// Whole days since the app last went to the background (0 when it never did).
        /// </summary>
        public static int GetDaysOut()
        {
            DateTime lastPause = PlayerStatus.GetLastApplicationPauseDate();
            if (lastPause == DateTime.MinValue)
            {
                return 0;
            }
            return Math.Max(0, (int)(DateTime.Now - lastPause).TotalDays);
        }

        public static int GetTotalBoosters()
        {
            int total = 0;
            foreach (BoosterInfo.PreGameBoosters booster in PRE_GAME_BOOSTERS)
            {
                total += PlayerStatus.GetPreGameBoosterAmount(booster);
            }
            foreach (BoosterInfo.InGameBoosters booster in IN_GAME_BOOSTERS)
            {
                total += PlayerStatus.GetInGameBoosterAmount(booster);
            }
            return total;
        }
    }
}
