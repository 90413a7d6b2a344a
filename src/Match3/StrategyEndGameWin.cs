using ECS;
using Game.Scripts.Util.Enums;
using I2.Loc;
using Match3.CollectablePiecesForLevels;
using Valroren.Analytics;
using Valroren.Audio;
using Valroren.HoroscopeSequence;
using Valroren.LevelIntroduction;
using Valroren.UI.Helpers;
using Valroren.UI.Popup;
using FendaDex;
using UnityEngine;
using Valroren.RemoteConfig;
using Match3.Clouds;

namespace Match3
{
    /// <summary>
    /// Shared steps after a won stage. Statistics are logged before Reset so the finished level's
    /// data is sent.
    /// </summary>
    public class StrategyEndGameWin : IMatch3EndGameWin
    {
        
        public virtual void CommitStageClear()
        {
            GoalsManager.instance.LogGoalsAnalytics();
            Match3Statistics.Instance.SetLevelFinishedStatus(true);
            Match3Statistics.Instance.LogGameLevelFinishEvents();
            Match3Statistics.Instance.Reset();
            TPSingleton<PlayerStatus>.Instance.wonMatch3Stage = true;
            PlayerStatus.ResetNumberOfTimesOnActualLevel();
            PlayerStatus.LiberateLifeByGameWin();
            // Advances by one stage through the progression controller.
            ProgressionController.UpdateCurrentStageIndex(1);
        }
    }
}
