using UnityEngine;

namespace Match3
{
    /// <summary>
    /// The boosters used in the level being played. The end-game booster, bought from the
    /// out-of-moves popup, gives extra moves; each one bought in a level moves the offer one slot
    /// up (slots 0 to 5, each with its own price in BoosterRemoteConfig). A scene singleton, so
    /// the count starts again with each try.
    /// </summary>
    public class BoosterController : TPSingleton<BoosterController>
    {
        public const int END_GAME_BOOSTER_MOVES = 5;

        public const int LAST_END_GAME_BOOSTER_SLOT = 5;

        public int EndGameBoostersActivated { get; private set; }

        /// <summary>
        /// The slot the out-of-moves popup offers now.
        /// </summary>
        public int CurrentEndGameBoosterSlot
        {
            get
            {
                return Mathf.Min(EndGameBoostersActivated, LAST_END_GAME_BOOSTER_SLOT);
            }
        }

        /// <summary>
        /// Gives the level its extra moves; the flow then lets play go on.
        /// </summary>
        public void ActivateEndGameBooster(int outOfMovesProgression)
        {
            EndGameBoostersActivated = Mathf.Max(EndGameBoostersActivated, outOfMovesProgression) + 1;
            if (Match3Controller.instance != null)
            {
                Match3Controller.instance.AddMoves(END_GAME_BOOSTER_MOVES);
            }
        }
    }
}
