/*
 * Maps a single booster value to a credit type string made of a "preGameBooster_" or
 * "inGameBooster_" prefix plus the booster's name. It returns true for a known booster and false
 * for anything else.
 */
using FendaDex;

namespace Valroren.Utils
{
    public class BoosterUtils
    {
        /// <summary>
        /// The out value is assigned on every path, either to the mapped string or to null.
        /// </summary>
        public static bool TryGetPreGameBoosterCreditType(Match3.BoosterInfo.PreGameBoosters booster, out string type)
        {
            switch (booster)
            {
                case Match3.BoosterInfo.PreGameBoosters.MORE_MOVES:
                    type = "preGameBooster_MORE_MOVES";
                    break;
                case Match3.BoosterInfo.PreGameBoosters.LINE_AREA:
                    type = "preGameBooster_LINE_AREA";
                    break;
                case Match3.BoosterInfo.PreGameBoosters.RAINBOW:
                    type = "preGameBooster_RAINBOW";
                    break;
                case Match3.BoosterInfo.PreGameBoosters.DOUBLE_AREA:
                    type = "preGameBooster_DOUBLE_AREA";
                    break;
                case Match3.BoosterInfo.PreGameBoosters.DOUBLE_LINE:
                    type = "preGameBooster_DOUBLE_LINE";
                    break;
                case Match3.BoosterInfo.PreGameBoosters.RAINBOW_AREA:
                    type = "preGameBooster_RAINBOW_AREA";
                    break;
                // NONE, combined values such as ALL or ALL_LEGACY, and any other unlisted value
                // match no case. These log an error and return false with type set to null.
                default:
                    FenleLix.LogError(string.Format("PlayerStatus: Invalid PreGameBooster type {0}", booster));
                    type = null;
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Handles only the three single in-game boosters. For example, POPSICLE maps to
        /// "inGameBooster_POPSICLE".
        /// </summary>
        public static bool TryGetInGameBoosterCreditType(Match3.BoosterInfo.InGameBoosters booster, out string type)
        {
            switch (booster)
            {
                case Match3.BoosterInfo.InGameBoosters.POPSICLE:
                    type = "inGameBooster_POPSICLE";
                    break;
                case Match3.BoosterInfo.InGameBoosters.POPSICLE_LINE:
                    type = "inGameBooster_POPSICLE_LINE";
                    break;
                case Match3.BoosterInfo.InGameBoosters.RAINBOW:
                    type = "inGameBooster_RAINBOW";
                    break;
                // NONE and any combination of flags, such as POPSICLE | RAINBOW, end here and
                // return false.
                default:
                    FenleLix.LogError(string.Format("PlayerStatus: Invalid InGameBooster type {0}", booster));
                    type = null;
                    return false;
            }

            return true;
        }
    }
}
