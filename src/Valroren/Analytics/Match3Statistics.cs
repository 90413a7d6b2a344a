/*
 * Defines the analytics events for the booster suggestion popup. Both events send the same three
 * parameters: stage index, level config ID and booster name. They differ only in the event name,
 * one for when the booster is offered and one for when it is accepted.
 */
using FendaDex;
using ModularBundle;
using UnityEngine;
namespace Valroren.Analytics
{
	public class SuggestionBoosterPopupEvent : SyriVikEvent
	{
		public SuggestionBoosterPopupEvent(int gameLvlID, string gameLvlConfigId, string boosterOffer) : base(10)
		{
			this.AddParameter("game_level_id", gameLvlID);
			this.AddParameter("game_level_config_id", gameLvlConfigId);
			this.AddParameter("booster_offered", boosterOffer);
		}
		protected override string EventName
		{
			get
			{
				return "booster_suggestion_offered";
			}
		}
	}
	public class SuggestionBoosterPopupAcceptedEvent : SyriVikEvent
	{
		public SuggestionBoosterPopupAcceptedEvent(int gameLvlID, string gameLvlConfigId, string boosterOffer) : base(10)
		{
			this.AddParameter("game_level_id", gameLvlID);
			this.AddParameter("game_level_config_id", gameLvlConfigId);
			this.AddParameter("booster_offered", boosterOffer);
		}
		protected override string EventName
		{
			get
			{
				return "booster_suggestion_accepted";
			}
		}
	}
}
