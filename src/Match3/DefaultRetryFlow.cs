/*
 * Handles a lost level. A life is consumed first. If lives remain, the player is sent either to a
 * booster suggestion popup or to the game-over popup. If no lives remain, the game records that
 * all lives were lost and goes to the map after an interstitial.
 */
using Valroren.Analytics;
using Valroren.RetryApi;
using FendaDex;
using ModularBundle;
namespace Match3
{
	public class StrategyRetryFlow : IMatch3RetryFlow
	{
		protected Match3ScreenFlowController _match3ScreenFlow;
		/// <summary>
		/// The booster suggestion is offered only when the try count is a multiple of this value.
		/// </summary>
		public const int NUMBER_FAIL_TRIES = 4;
		public StrategyRetryFlow(Match3ScreenFlowController match3ScreenFlow)
		{
			this._match3ScreenFlow = match3ScreenFlow;
		}
		public virtual void TriggerRetryFlow()
		{
		}
	}
	public class DefaultRetryFlow : StrategyRetryFlow
	{
		public DefaultRetryFlow(Match3ScreenFlowController match3ScreenFlow) : base(match3ScreenFlow)
		{
		}
		public override void TriggerRetryFlow()
		{
			PlayerStatus.ConsumeLifeByGameLose();
			// The life count is read after the life for this loss has been consumed.
			if (PlayerStatus.GetCurrentLives() > 0)
			{
				// Try counts of 0, 4 and 8 pass the check and 5 fails. The three pre-game boosters
				// checked here must all be unlocked.
				if (ModularBundleManager.instance.GetTriggerNumberOfTries() % NUMBER_FAIL_TRIES == 0 && !PlayerStatus.IsBoosterLocked(BoosterInfo.PreGameBoosters.MORE_MOVES) && !PlayerStatus.IsBoosterLocked(BoosterInfo.PreGameBoosters.LINE_AREA) && !PlayerStatus.IsBoosterLocked(BoosterInfo.PreGameBoosters.RAINBOW))
				{
					BoosterHint boosterHint = new BoosterHint();
					this._match3ScreenFlow.ShowSuggestionBoosterPopup(boosterHint.ChooseHint());
				}
				else
				{
					this._match3ScreenFlow.ShowGameOverPopup();
				}
			}
			else
			{
				// Marks that the player ran out of lives before leaving for the map.
				TPSingleton<PlayerStatus>.Instance.LostAllLives = true;
				this._match3ScreenFlow.ShowInterstitialAndGoToMap();
			}
		}
	}
}
