/*
 * Runs the shared stage-clear sequence. It logs goal and level-finish analytics, resets the
 * statistics, marks the stage as won, resets the per-level attempt count, frees a life and
 * advances the stage index by one. Subclasses extend it by overriding.
 */
using I2.Loc;
using Valroren.Analytics;
using FendaDex;
using UnityEngine;
using Valroren.RemoteConfig;

namespace Match3
{
    public class StrategyEndGameWin : IMatch3EndGameWin
    {
        
        public virtual void CommitStageClear()
        {
            GoalsManager.instance.LogGoalsAnalytics();
            // The finished status is set before the events are logged, and Reset comes after them,
            // so the logged data is complete.
            Match3Statistics.Instance.SetLevelFinishedStatus(true);
            Match3Statistics.Instance.LogGameLevelFinishEvents();
            Match3Statistics.Instance.Reset();
            TPSingleton<PlayerStatus>.Instance.wonMatch3Stage = true;
            PlayerStatus.ResetNumberOfTimesOnActualLevel();
            PlayerStatus.LiberateLifeByGameWin();
            ProgressionController.UpdateCurrentStageIndex(1);
        }
    }
}
