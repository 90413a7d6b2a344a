/*
 * Chooses the map after a level in parallel progression. The event map loads while the event is
 * active or after the player has won it. Otherwise the player exits the event, the context returns
 * to DEFAULT and the regular map loads.
 */
using Valroren;
using Valroren.SpecialEvents;
using FendaDex;
namespace Match3
{
	public class ParallelProgressionMatch3ToMap : StrategyMatch3ToMap
	{
		public const string MAP_EVENT_SCENE_NAME = "EventMapScene";
		public const string MAP_SCENE_NAME = "MapScene";
		public ParallelProgressionMatch3ToMap(Match3ScreenFlowController match3ScreenFlowController) : base(match3ScreenFlowController)
		{
		}
		public override void GoToMap()
		{
			bool eventActive = ParallelProgressionPersistence.IsCurrentEventActive();
			// This reduces to "active or won". For example, an inactive event that the player won
			// still goes to the event map.
			if (eventActive || (!eventActive && ParallelProgressionPersistence.GetPlayerWon()))
			{
				GameContextController.instance.SetProgressionContext(GameContext.EVENT_PARALLEL_PROGRESSION);
				this._match3ScreenFlow.LoadScreen(MAP_EVENT_SCENE_NAME);
			}
			else
			{
				// The player leaves the event before the context is switched back to default.
				TPSingleton<SpecialEventsManager>.Instance.CurrentParallelEventManager.ExitEvent();
				GameContextController.instance.SetProgressionContext(GameContext.DEFAULT);
				this._match3ScreenFlow.LoadScreen(MAP_SCENE_NAME);
			}
		}
	}
}
