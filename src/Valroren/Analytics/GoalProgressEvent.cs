using FendaDex;

namespace Valroren.Analytics
{
    /// <summary>
    /// Logged for each goal of a level when the level ends, as game_level_goal: the goal's piece,
    /// the amount asked and the amount collected.
    /// </summary>
    public class GoalProgressEvent : SyriVikEvent
    {
        public GoalProgressEvent(int gameLevelId, string gameLevelConfigId, int pieceId, int amount, int collected) : base(5)
        {
            AddParameter("game_level_id", gameLevelId);
            AddParameter("game_level_config_id", gameLevelConfigId ?? string.Empty);
            AddParameter("piece_id", pieceId);
            AddParameter("amount", amount);
            AddParameter("collected", collected);
        }

        protected override string EventName
        {
            get
            {
                return "game_level_goal";
            }
        }
    }
}
