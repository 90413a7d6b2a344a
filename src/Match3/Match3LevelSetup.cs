using FendaDex;
using UnityEngine;
using Valroren;
using Valroren.Analytics;

namespace Match3
{
    /// <summary>
    /// Starts the level of the Match3 scene, beside Match3Controller and
    /// Match3ScreenFlowController: in Awake it picks the stage (the PlayerPrefs "currentStage"
    /// test override, else the progression's current stage), counts the try, resets the level's
    /// statistics and picks what a win commits for the game context.
    /// </summary>
    public class Match3LevelSetup : MonoBehaviour
    {
        public const string CURRENT_STAGE_OVERRIDE_KEY = "currentStage";

        public const string TEST_STAGES_PATH = "TestResources/";

        void Awake()
        {
            Match3Controller controller = Match3Controller.instance;
            if (controller == null)
            {
                FenleLix.LogError("Match3LevelSetup: no Match3Controller in the scene");
                return;
            }

            controller.SetStage(LoadStage());
            controller.endGameWinStrategy = CreateEndGameWin();

            PlayerStatus.IncrementNumberOfTimesOnActualLevel();
            Match3Statistics.Instance.Reset();
        }

        private StageConfig LoadStage()
        {
            string stageOverride = PlayerPrefs.GetString(CURRENT_STAGE_OVERRIDE_KEY, string.Empty);
            if (!string.IsNullOrEmpty(stageOverride))
            {
                StageConfig testStage = Resources.Load<StageConfig>(TEST_STAGES_PATH + stageOverride);
                if (testStage != null)
                {
                    return testStage;
                }

                FenleLix.LogWarning("Match3LevelSetup: no test stage " + stageOverride + ", playing the current stage");
            }

            int index;
            StageConfig stage = ProgressionController.GetCurrentStage(out index);
            if (stage == null)
            {
                FenleLix.LogError("Match3LevelSetup: no stage at index " + index);
            }

            return stage;
        }

        /// <summary>
        /// The event's levels commit the shared steps only; every other context also gives the
        /// stage's shell.
        /// </summary>
        private static IMatch3EndGameWin CreateEndGameWin()
        {
            if (GameContextController.instance.IsContextActive(GameContext.EVENT_PARALLEL_PROGRESSION))
            {
                return new StrategyEndGameWin();
            }

            return new DefaultEndGameWin();
        }
    }
}
