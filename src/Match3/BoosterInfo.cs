/*
 * Keeps the set of active pre-game boosters as bit flags and defines flag enums for the pre-game,
 * in-game and end-game boosters. TogglePreGameBooster turns bits on or off.
 */
using System;

namespace Match3
{
    // A boosters information.
    public class BoosterInfo
    {
        [Flags]
        public enum PreGameBoosters
        {
            NONE            = 0,
            MORE_MOVES      = 1,
            LINE_AREA       = 1 << 1,
            RAINBOW         = 1 << 2,

            DOUBLE_LINE     = 1 << 3,
            DOUBLE_AREA     = 1 << 4,
            RAINBOW_AREA    = 1 << 5,

            /// <summary>
            /// ALL_LEGACY is 7 (bits 0 to 2) and ALL is 56 (bits 3 to 5), so the two groups never
            /// overlap.
            /// </summary>
            ALL_LEGACY      = MORE_MOVES | LINE_AREA | RAINBOW,
            ALL = DOUBLE_LINE | DOUBLE_AREA | RAINBOW_AREA
        }

        [Flags]
        public enum EndGameBoosters
        {
            /// <summary>
            /// AREA is zero, so it has no bit of its own: a combined value with no bits set reads
            /// as AREA.
            /// </summary>
            AREA            = 0,
            LINE_COLUMN     = 1,

            POPSICLE        = 1 << 1,
            POPSICLE_LINE   = 1 << 2,
            RAINBOW         = 1 << 3
        }

        [Flags]
        public enum InGameBoosters
        {
            NONE            = 0,
            POPSICLE        = 1,
            POPSICLE_LINE   = 1 << 1,
            RAINBOW         = 1 << 2
        }

        // current active booster
        public PreGameBoosters activePreGameBoosters;

        // toggle a pregame booster
        public void TogglePreGameBooster(PreGameBoosters booster, bool status)
        {
            // if it's suppose to be active then make it active
            if (status)
            {
                // OR sets the given bits. Passing a combination such as ALL turns on all three
                // newer boosters at once.
                activePreGameBoosters |= booster;
                
            }
            // else make it inactive
            else
            {
                // AND with the complement clears only the given bits. Clearing a bit that is
                // already off leaves the value unchanged.
                activePreGameBoosters &= ~booster;
            }
        }
    }
}
