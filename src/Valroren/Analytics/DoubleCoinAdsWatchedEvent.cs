using FendaDex;

namespace Valroren.Analytics
{
    /// <summary>
    /// Logged when the post-bonus rewarded ad was watched to the end and the extra coins granted.
    /// </summary>
    public class DoubleCoinAdsWatchedEvent : SyriVikEvent
    {
        public DoubleCoinAdsWatchedEvent(int gameLevelId, string gameLevelConfigId, int coins) : base(3)
        {
            AddParameter("game_level_id", gameLevelId);
            AddParameter("game_level_config_id", gameLevelConfigId ?? string.Empty);
            AddParameter("coins", coins);
        }

        protected override string EventName
        {
            get
            {
                return "double_coin_ads_watched";
            }
        }
    }
}
