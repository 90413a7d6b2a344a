using Valroren.RemoteConfig;

namespace Match3
{
    /// <summary>
    /// Picks the pre-game booster to suggest after a lost level: from the new family (double
    /// area, double line, rainbow area) when the remote enableNewBoosters is on, else from the
    /// classic one (more moves, line area, rainbow). Among the family's unlocked boosters the one
    /// the player holds fewest of wins (the first on a tie); with none unlocked, the family's
    /// first.
    /// </summary>
    public class BoosterHint
    {
        public enum BoosterPossible
        {
            MOREMOVES,
            LINEAREABOOSTER,
            RAINBOW,
            DOUBLEAREABOOSTER,
            DOUBLELINEBOOSTER,
            RAINBOWAREABOOSTER
        }

        private static readonly BoosterPossible[] ClassicBoosters =
        {
            BoosterPossible.MOREMOVES, BoosterPossible.LINEAREABOOSTER, BoosterPossible.RAINBOW
        };

        private static readonly BoosterPossible[] NewBoosters =
        {
            BoosterPossible.DOUBLEAREABOOSTER, BoosterPossible.DOUBLELINEBOOSTER, BoosterPossible.RAINBOWAREABOOSTER
        };

        public BoosterPossible ChooseHint()
        {
            BoosterRemoteConfig config = ValrorenEconomyRemoteConfig.GetBoosterRemoteConfig();
            bool newBoosters = config != null && StringUtils.ToBool(config.enableNewBoosters);
            BoosterPossible[] family = newBoosters ? NewBoosters : ClassicBoosters;

            BoosterPossible hint = family[0];
            int fewest = int.MaxValue;
            foreach (BoosterPossible candidate in family)
            {
                BoosterInfo.PreGameBoosters booster = ToPreGameBooster(candidate);
                if (PlayerStatus.IsBoosterLocked(booster))
                {
                    continue;
                }

                int amount = PlayerStatus.GetPreGameBoosterAmount(booster);
                if (amount < fewest)
                {
                    fewest = amount;
                    hint = candidate;
                }
            }

            return hint;
        }

        public static BoosterInfo.PreGameBoosters ToPreGameBooster(BoosterPossible booster)
        {
            switch (booster)
            {
                case BoosterPossible.MOREMOVES:
                    return BoosterInfo.PreGameBoosters.MORE_MOVES;
                case BoosterPossible.LINEAREABOOSTER:
                    return BoosterInfo.PreGameBoosters.LINE_AREA;
                case BoosterPossible.RAINBOW:
                    return BoosterInfo.PreGameBoosters.RAINBOW;
                case BoosterPossible.DOUBLEAREABOOSTER:
                    return BoosterInfo.PreGameBoosters.DOUBLE_AREA;
                case BoosterPossible.DOUBLELINEBOOSTER:
                    return BoosterInfo.PreGameBoosters.DOUBLE_LINE;
                default:
                    return BoosterInfo.PreGameBoosters.RAINBOW_AREA;
            }
        }
    }
}
