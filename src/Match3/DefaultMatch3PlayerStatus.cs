/*
 * Registers a life to be consumed when the match-3 player status is set up.
 */
using FendaDex;
namespace Match3
{
	public class StrategyMatch3PlayerStatus : IMatch3PlayerStatusSetup
	{
		public virtual void Setup()
		{
			PlayerStatus.RegisterLifeToBeConsumed();
		}
	}
	public class DefaultMatch3PlayerStatus : StrategyMatch3PlayerStatus
	{
	}
}
