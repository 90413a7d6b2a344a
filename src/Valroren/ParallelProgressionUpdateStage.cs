/*
 * Moves the player through a parallel event's stages. The index is kept between one and the
 * event's stage count. Passing the end records a win and claims the event reward if the win has
 * not been recorded yet. The furthest stage reached only grows.
 */
using Valroren.Analytics;
using Valroren.SpecialEvents;
using FendaDex;

namespace Valroren
{
    public class ParallelProgressionUpdateStage : StrategyUpdateStage
    {
        public ParallelProgressionUpdateStage(ProgressionController progressionController) : base(progressionController)
        {
        }

        public override void UpdateCurrentStage(int newStageIndex)
        {
            if (newStageIndex < 1)
            {
                newStageIndex = 1;
            }
            else if (newStageIndex > _progressionController.progressionConfig.stages.Count)
            {
                // The event is won once: its rewards are claimed the first time the last stage
                // is passed.
                if (!ParallelProgressionPersistence.GetPlayerWon())
                {
                    ParallelProgressionPersistence.SetPlayerWon(true);
                    TPSingleton<SpecialEventsManager>.Instance.CurrentParallelEventManager.ClaimReward();
                }
                // Keeps the player on the last stage after a win. For example, 31 with 30 stages
                // is stored as 30.
                newStageIndex = _progressionController.progressionConfig.stages.Count;
            }

            var parallel = (ParallelProgressionPersistence.GetCurrentParallelProgressionData());
            int previousFurthestStage = parallel.FurthestStage;

            // Replaying an earlier stage leaves the furthest stage unchanged.
            if (newStageIndex > previousFurthestStage)
            {
                ParallelProgressionPersistence.SetFurthestStage(newStageIndex);
            }

            Match3.PlayerStatus.UpdateCurrentStage(newStageIndex);
        }
    }
}
