using FendaDex.Fixture;

namespace FendaDex.SaveArchive
{
    /// <summary>
    /// Builds the save archive over the game's save content, the fixture versions and the
    /// framework's extra files.
    /// </summary>
    internal static class TPSaveArchiveFactory
    {
        public static TPSaveArchive Create(IGameSaveManager gameSaveManager, IFixtureVersionsProvider fixtureVersions,
            string[] extraPaths)
        {
            return new TPSaveArchive(gameSaveManager, fixtureVersions, extraPaths);
        }
    }
}
