/*
 * Handles a lost level in parallel progression, where no booster or game-over popup is offered.
 */
using Valroren;
using Valroren.Analytics;
using Valroren.RetryApi;
using Valroren.SpecialEvents;
using FendaDex;
namespace Match3
{
	public class ParallelProgressionRetryFlow : StrategyRetryFlow
	{
		public ParallelProgressionRetryFlow(Match3ScreenFlowController match3ScreenFlow) : base(match3ScreenFlow)
		{
		}
		public override void TriggerRetryFlow()
		{
			PlayerStatus.ConsumeLifeByGameLose();
			// True when the consumed life was the last one.
			TPSingleton<PlayerStatus>.Instance.LostAllLives = (PlayerStatus.GetCurrentLives() <= 0);
			Match3Controller.instance.SetGameOver(true);
			// Runs after game over is set and before the screen leaves for the map.
			ParallelProgressionPersistence.CheckResetParallelProgression();
			this._match3ScreenFlow.ShowInterstitialAndGoToMap();
		}
	}
}
