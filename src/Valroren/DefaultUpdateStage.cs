/*
 * Stores the new main-progression stage and unlocks boosters. An index below one is raised to one.
 * An index beyond the stage count or the player's last-stage limit flags the Match3 progression as
 * finished.
 */
using Match3;
using FendaDex;

namespace Valroren
{
    public class DefaultUpdateStage : StrategyUpdateStage
    {
        public DefaultUpdateStage(ProgressionController progressionController) : base(progressionController)
        {
        }

        public override void UpdateCurrentStage(int newStageIndex)
        {
            if (newStageIndex < 1)
            {
                newStageIndex = 1;
            }
            else if (newStageIndex > _progressionController.progressionConfig.stages.Count ||
                     newStageIndex > TPSingleton<PlayerStatus>.Instance.lastStageOfMatch3Progression)
            {
                PlayerStatus.SetPlayerFinishedMatch3(true);
            }
            // Past the limits the index is still stored unchanged. For example, 21 with 20 stages
            // is stored as 21.
            PlayerStatus.UpdateCurrentStage(newStageIndex);
            PlayerStatus.UnlockBoosters();
        }
    }
}
