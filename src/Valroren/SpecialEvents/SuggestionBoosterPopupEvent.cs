/*
 * Reports that a suggested booster was offered. It sends the level id, level config id and booster
 * name as "booster_suggestion_offered", with the same fields as the accepted event.
 */
using System.Collections.Generic;
using FendaDex;

namespace Valroren.SpecialEvents
{
    public class SuggestionBoosterPopupEvent : AnalyticsEvent
    {
        public int GameLvlID;
        public string GameLvlConfigId;
        public string BoosterOffer;
        
        public override string ToString()
        {
            return $"[SuggestionBoosterPopupEvent: game_level_id={GameLvlID}, game_level_config_id={GameLvlConfigId},booster_offered={BoosterOffer}]";

        }
        public override void Submit()
        {
            // The base submission runs first, before these parameters are built and sent.
            base.Submit();

            List<AnalyticsParameter> param = new List<AnalyticsParameter>();
            param.Add(new AnalyticsParameter("game_level_id", GameLvlID));
            param.Add(new AnalyticsParameter("game_level_config_id", GameLvlConfigId));
            param.Add(new AnalyticsParameter("booster_offered", BoosterOffer));
            SyriVik.instance.SendEvent("booster_suggestion_offered", param);
        }
    }
}
