namespace Valroren
{
    /// <summary>
    /// The context the game is in (DEFAULT, or the parallel progression event), whose stage list and
    /// level strategies are used. It starts in DEFAULT and lives for the whole run, across scene loads.
    /// </summary>
    public class GameContextController
    {
        private static GameContextController _instance;

        private GameContext _progressionContext = GameContext.DEFAULT;

        public static GameContextController instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameContextController();
                }

                return _instance;
            }
        }

        public GameContext progressionContext
        {
            get
            {
                return _progressionContext;
            }
        }

        /// <summary>
        /// NONE is never active.
        /// </summary>
        public bool IsContextActive(GameContext context)
        {
            return context != GameContext.NONE && (_progressionContext & context) == context;
        }

        /// <summary>
        /// Entering a context (the event) makes its progression the one played.
        /// </summary>
        public void SetCurrentContext(GameContext context)
        {
            _progressionContext = context;
        }

        public void SetProgressionContext(GameContext context)
        {
            _progressionContext = context;
        }
    }
}
