/*
 * Flag contexts for game progression, where DEFAULT | EVENT_PARALLEL_PROGRESSION is 3, plus a
 * contract for updating the current stage index.
 */
using System;

namespace Valroren
{
    [Flags]
    public enum GameContext
    {
        NONE = 0,
        DEFAULT = 1,
        EVENT_PARALLEL_PROGRESSION = 2
    }

    public interface IProgressionUpdateStage
    {
        void UpdateCurrentStage(int newStageIndex);
    }
}
