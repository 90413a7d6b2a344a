/*
 * On setup, also registers the parallel progression reset after the default life-consumption
 * registration.
 */
using Valroren.RemoteConfig;
using Valroren.SpecialEvents;
namespace Match3
{
	public class ParallelProgressionMatch3PlayerStatus : DefaultMatch3PlayerStatus
	{
		public override void Setup()
		{
			base.Setup();
			ParallelProgressionPersistence.RegisterParallelProgressionReset();
		}
	}
}
