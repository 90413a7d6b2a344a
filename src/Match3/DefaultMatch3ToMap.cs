/*
 * Picks the map scene to return to after a match-3 level. The base strategy's GoToMap does
 * nothing. The default version resets the progression context to DEFAULT and then loads the
 * regular map scene through the shared screen flow controller.
 */
using Valroren;
using Valroren.SpecialEvents;
using FendaDex;
namespace Match3
{
	public class StrategyMatch3ToMap : IMatch3GoToMap
	{
		protected Match3ScreenFlowController _match3ScreenFlow;
		public StrategyMatch3ToMap(Match3ScreenFlowController match3ScreenFlowController)
		{
			this._match3ScreenFlow = match3ScreenFlowController;
		}
		public virtual void GoToMap()
		{
		}
	}
	public class DefaultMatch3ToMap : StrategyMatch3ToMap
	{
		public const string MAP_SCENE_NAME = "MapScene";
		public DefaultMatch3ToMap(Match3ScreenFlowController match3ScreenFlowController) : base(match3ScreenFlowController)
		{
		}
		public override void GoToMap()
		{
			// The context is set before the load, so the map scene starts with default progression
			// already active.
			GameContextController.instance.SetProgressionContext(GameContext.DEFAULT);
			this._match3ScreenFlow.LoadScreen(MAP_SCENE_NAME);
		}
	}
}
