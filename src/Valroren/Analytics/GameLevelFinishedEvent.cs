using FendaDex;

namespace Valroren.Analytics
{
    /// <summary>
    /// Logged once per played level when it ends (won, lost, given up or ended by the shuffle),
    /// as game_level_finished. The fields are filled while the level runs; Send adds them as
    /// parameters and submits the event.
    /// </summary>
    public class GameLevelFinishedEvent : SyriVikEvent
    {
        public int gameLevelId;
        public string gameLevelConfigId;
        public bool didWin;
        public bool didQuit;
        public bool autoReshuffleEndGame;
        public int movesLeft;
        public int tries;
        public int coins;
        public double durationSeconds;

        public GameLevelFinishedEvent() : base(9)
        {
        }

        protected override string EventName
        {
            get
            {
                return "game_level_finished";
            }
        }

        public void Send()
        {
            AddParameter("game_level_id", gameLevelId);
            AddParameter("game_level_config_id", gameLevelConfigId ?? string.Empty);
            AddParameter("did_win", didWin);
            AddParameter("did_quit", didQuit);
            AddParameter("auto_reshuffle_end_game", autoReshuffleEndGame);
            AddParameter("moves_left", movesLeft);
            AddParameter("tries", tries);
            AddParameter("coins", coins);
            AddParameter("duration_seconds", durationSeconds);
            Submit();
        }
    }
}
