/*
 * Ends a parallel progression level after enough shuffles in the same way as the default flow.
 */
using System;
namespace Match3
{
	public class ParallelProgressionShuffleFlow : StrategyShuffleFlow
	{
		public ParallelProgressionShuffleFlow(Match3ScreenFlowController match3ScreenFlow, Action shuffleFlowAction) : base(match3ScreenFlow, shuffleFlowAction)
		{
		}
		public override void TriggerShuffleFlow()
		{
			base.TriggerShuffleFlow();
			this._match3ScreenFlow.ShowGameOverBanner(this._shuffleFlowAction, Match3ScreenFlowController.EndGameType.SHUFFLED_ENOUGH);
		}
	}
}
