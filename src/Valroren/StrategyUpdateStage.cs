/*
 * Base update-stage strategy that keeps the ProgressionController for subclasses. Its own
 * UpdateCurrentStage does nothing, so each subclass supplies the behaviour.
 */
namespace Valroren
{
    public class StrategyUpdateStage : IProgressionUpdateStage
    {
        protected ProgressionController _progressionController;

        public StrategyUpdateStage(ProgressionController progressionController)
        {
            _progressionController = progressionController;
        }

        public virtual void UpdateCurrentStage(int newStageIndex)
        {
        }
    }
}
