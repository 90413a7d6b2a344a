/*
 * Ends a level when the board has shuffled enough. The base TriggerShuffleFlow records in the
 * level-finished statistics that the game ended by auto-reshuffle. The default version calls it
 * and then shows the game-over banner with the SHUFFLED_ENOUGH end type and the stored callback.
 */
using Valroren.Analytics;
using System;
namespace Match3
{
	public class StrategyShuffleFlow : IMatch3ShuffleFlow
	{
		protected Match3ScreenFlowController _match3ScreenFlow;
		/// <summary>
		/// The callback is handed to the game-over banner.
		/// </summary>
		protected Action _shuffleFlowAction;
		public StrategyShuffleFlow(Match3ScreenFlowController match3ScreenFlow, Action shuffleFlowAction)
		{
			this._match3ScreenFlow = match3ScreenFlow;
			this._shuffleFlowAction = shuffleFlowAction;
		}
		public virtual void TriggerShuffleFlow()
		{
			Match3Statistics.Instance.GameLevelFinishedEvent.autoReshuffleEndGame = true;
		}
	}
	public class DefaultShuffleFlow : StrategyShuffleFlow
	{
		public DefaultShuffleFlow(Match3ScreenFlowController match3ScreenFlow, Action shuffleFlowAction) : base(match3ScreenFlow, shuffleFlowAction)
		{
		}
		public override void TriggerShuffleFlow()
		{
			// The statistics flag is set before the banner appears.
			base.TriggerShuffleFlow();
			this._match3ScreenFlow.ShowGameOverBanner(this._shuffleFlowAction, Match3ScreenFlowController.EndGameType.SHUFFLED_ENOUGH);
		}
	}
}
