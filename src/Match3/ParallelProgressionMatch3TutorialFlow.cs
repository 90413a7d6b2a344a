/*
 * Keeps the base strategy's empty tutorial methods, so parallel progression levels show no
 * tutorial popups.
 */
namespace Match3
{
	public class ParallelProgressionMatch3TutorialFlow : StrategyMatch3TutorialFlow
	{
		public ParallelProgressionMatch3TutorialFlow(Match3ScreenFlowController match3ScreenFlow) : base(match3ScreenFlow)
		{
		}
	}
}
