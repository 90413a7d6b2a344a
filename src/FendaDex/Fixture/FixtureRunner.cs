using System;
using System.Linq;
using FendaDex.Persistence;

namespace FendaDex.Fixture
{
    /// <summary>
    /// Runs one provider's fixtures with a version in (stored, TargetVersion], lowest first, and
    /// keeps the provider's version in the player prefs under providerIdentifier + "FixVersion"
    /// (e.g. "GameFixVersion"). The stored version is raised after each fixture, so a fixture that
    /// throws stops the run and the ones before it are not run again; it is never lowered.
    /// </summary>
    internal class FixtureRunner : IFixtureRunner
    {
        private const string VERSION_KEY_SUFFIX = "FixVersion";

        private readonly IPlayerPrefs playerPrefs;

        public FixtureRunner(IPlayerPrefs playerPrefs)
        {
            playerPrefs.ThrowIfNull("playerPrefs");
            this.playerPrefs = playerPrefs;
        }

        private static string GetVersionKey(string providerIdentifier)
        {
            return providerIdentifier + VERSION_KEY_SUFFIX;
        }

        public int GetVersion(string providerIdentifier)
        {
            return playerPrefs.Get<int>(GetVersionKey(providerIdentifier), 0);
        }

        public bool Run(IFixturesProvider fixtureProvider, string providerIdentifier)
        {
            fixtureProvider.ThrowIfNull("fixtureProvider");

            string versionKey = GetVersionKey(providerIdentifier);
            int storedVersion = GetVersion(providerIdentifier);
            int targetVersion = fixtureProvider.TargetVersion;

            if (storedVersion >= targetVersion)
            {
                return true;
            }

            var fixtures = fixtureProvider.GetFixturesByVersion();
            if (fixtures != null)
            {
                foreach (int version in fixtures.Keys.Where(v => v > storedVersion && v <= targetVersion).OrderBy(v => v))
                {
                    FenleLix.Log(string.Format("[FixtureRunner] Running {0} fixture {1}", providerIdentifier, version));
                    try
                    {
                        fixtures[version]?.Invoke();
                    }
                    catch (Exception e)
                    {
                        FenleLix.LogError(string.Format("[FixtureRunner] {0} fixture {1} failed: {2}", providerIdentifier, version, e));
                        return false;
                    }

                    playerPrefs.Set<int>(versionKey, version);
                }
            }

            playerPrefs.Set<int>(versionKey, targetVersion);
            return true;
        }
    }
}
