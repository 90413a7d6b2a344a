using Match3;
using UnityEngine;

namespace Valroren.Analytics
{
    /// <summary>
    /// Statistics of the level being played (Match3Statistics.cs beside this file holds the
    /// booster-suggestion events): the game_level_finished event filled while the level runs,
    /// logged once when it ends, then Reset for the next try.
    /// </summary>
    public class Match3Statistics
    {
        private static Match3Statistics _instance;

        private float _levelStartTime;

        public static Match3Statistics Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Match3Statistics();
                }

                return _instance;
            }
        }

        public GameLevelFinishedEvent GameLevelFinishedEvent { get; private set; }

        private Match3Statistics()
        {
            Reset();
        }

        public void SetLevelFinishedStatus(bool won)
        {
            GameLevelFinishedEvent.didWin = won;
        }

        /// <summary>
        /// Completes the event with the level's stage, moves, coins, tries and duration and sends it.
        /// </summary>
        public void LogGameLevelFinishEvents()
        {
            GameLevelFinishedEvent finishedEvent = GameLevelFinishedEvent;
            Match3Controller controller = Match3Controller.instance;
            if (controller != null)
            {
                if (controller.stageConfig != null)
                {
                    finishedEvent.gameLevelConfigId = controller.stageConfig.GetGameLevelConfigId(false);
                }

                finishedEvent.movesLeft = controller.MovesLeft;
                finishedEvent.coins = controller.CoinsCounter;
            }

            finishedEvent.gameLevelId = PlayerStatus.GetCurrentStageIndex();
            finishedEvent.tries = PlayerStatus.GetNumberOfTimesOnActualLevel();
            finishedEvent.durationSeconds = Time.time - _levelStartTime;
            finishedEvent.Send();
        }

        /// <summary>
        /// A fresh event for the next level or try; its duration counts from now.
        /// </summary>
        public void Reset()
        {
            GameLevelFinishedEvent = new GameLevelFinishedEvent();
            _levelStartTime = Time.time;
        }
    }
}
