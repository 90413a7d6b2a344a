using FendaDex.Persistence;

namespace FendaDex.Fixture
{
    internal static class FixtureManagerFactory
    {
        /// <summary>
        /// The versions are kept in TPPlayerPrefs.
        /// </summary>
        public static FixtureManager Create(IFixturesProvider gameFixturesProvider)
        {
            return new FixtureManager(gameFixturesProvider, new FixtureRunner(TPPlayerPrefs.Instance));
        }
    }
}
