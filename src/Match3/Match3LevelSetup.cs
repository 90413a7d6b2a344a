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
    /// statistics, picks what a win commits for the game context and has the win presented by the
    /// goals-completed banner.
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
            controller.OnGoalsCompleted += PresentGoalsCompleted;

            PlayerStatus.IncrementNumberOfTimesOnActualLevel();
            Match3Statistics.Instance.Reset();
        }

        void OnDestroy()
        {
            if (Match3Controller.instance != null)
            {
                Match3Controller.instance.OnGoalsCompleted -= PresentGoalsCompleted;
            }
        }

        private StageConfig LoadStage()
        {
            StageConfig stage = null;
            int index;
            string stageOverride = PlayerPrefs.GetString(CURRENT_STAGE_OVERRIDE_KEY, string.Empty);
            if (!string.IsNullOrEmpty(stageOverride))
            {
                stage = Resources.Load<StageConfig>(TEST_STAGES_PATH + stageOverride);
                if (stage == null)
                {
                    FenleLix.LogWarning("Match3LevelSetup: no test stage " + stageOverride + ", playing the current stage");
                }
            }

            StageConfig currentStage = ProgressionController.GetCurrentStage(out index);
            if (stage == null)
            {
                stage = currentStage;
            }

            if (stage == null)
            {
                FenleLix.LogError("Match3LevelSetup: no stage at index " + index);
            }

            return stage;
        }

        /// <summary>
        /// As Match3ScreenFlowController's strategies: each active context overwrites the choice,
        /// so the last active one in enum order wins.
        /// </summary>
        private static IMatch3EndGameWin CreateEndGameWin()
        {
            IMatch3EndGameWin endGameWin = new DefaultEndGameWin();
            foreach (GameContext gameContext in System.Enum.GetValues(typeof(GameContext)))
            {
                if (GameContextController.instance.IsContextActive(gameContext))
                {
                    switch (gameContext)
                    {
                        case GameContext.EVENT_PARALLEL_PROGRESSION:
                            endGameWin = new StrategyEndGameWin();
                            break;
                        default:
                            endGameWin = new DefaultEndGameWin();
                            break;
                    }
                }
            }

            return endGameWin;
        }

        private static void PresentGoalsCompleted(System.Action finishWin)
        {
            if (Match3ScreenFlowController.instance != null)
            {
                Match3ScreenFlowController.instance.ShowGoalsCompletedBanner(finishWin);
            }
            else
            {
                finishWin();
            }
        }
    }
}
