namespace FendaDex.Fixture
{
    /// <summary>
    /// Runs the game's fixtures before the modules are created, and tells the save archive which
    /// fixture versions the local data has reached. The framework has no fixtures of its own, so
    /// its version is only read ("TPFixVersion").
    /// </summary>
    internal class FixtureManager : IFixtureVersionsProvider
    {
        private const string GAME_PROVIDER_IDENTIFIER = "Game";
        private const string TP_PROVIDER_IDENTIFIER = "TP";

        private readonly IFixturesProvider gameFixturesProvider;
        private readonly FixtureRunner runner;

        /// <summary>
        /// gameFixturesProvider may be null when the game has no fixtures.
        /// </summary>
        public FixtureManager(IFixturesProvider gameFixturesProvider, FixtureRunner runner)
        {
            runner.ThrowIfNull("runner");
            this.gameFixturesProvider = gameFixturesProvider;
            this.runner = runner;
        }

        public int GameFixtureVersion
        {
            get { return runner.GetVersion(GAME_PROVIDER_IDENTIFIER); }
        }

        public int TPFixtureVersion
        {
            get { return runner.GetVersion(TP_PROVIDER_IDENTIFIER); }
        }

        public void RunFixtures()
        {
            if (gameFixturesProvider != null)
            {
                runner.Run(gameFixturesProvider, GAME_PROVIDER_IDENTIFIER);
            }
        }
    }
}
