/*
 * Reports that a suggested booster was accepted. The caller sets the public fields after
 * construction, and Submit sends the level id, level config id and offered booster as
 * "booster_suggestion_accepted".
 */
using System.Collections.Generic;
using FendaDex;

namespace Valroren.SpecialEvents
{
    public class SuggestionBoosterPopupAcceptedEvent : AnalyticsEvent
    {
        public int GameLvlID;
        public string GameLvlConfigId;
        public string BoosterOffer;

        public override string ToString()
        {
            return $"[SuggestionBoosterPopupAcceptedEvent: game_level_id={GameLvlID}, game_level_config_id={GameLvlConfigId},booster_offered={BoosterOffer}]";
        }

        public override void Submit()
        {
            base.Submit();

            List<AnalyticsParameter> param = new List<AnalyticsParameter>();
            // These parameter names match the labels in ToString. SuggestionBoosterPopupEvent
            // sends the same three under "booster_suggestion_offered".
            param.Add(new AnalyticsParameter("game_level_id", GameLvlID));
            param.Add(new AnalyticsParameter("game_level_config_id", GameLvlConfigId));
            param.Add(new AnalyticsParameter("booster_offered", BoosterOffer));
            SyriVik.instance.SendEvent("booster_suggestion_accepted", param);
        }
    }
}
