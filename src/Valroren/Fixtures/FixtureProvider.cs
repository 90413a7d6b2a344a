using System;
using System.Collections.Generic;
using FendaDex.Fixture;

namespace Valroren.Fixtures
{
    /// <summary>
    /// The game's data fixtures, by version. None is left: the fixtures of earlier releases have
    /// been retired. Their numbering goes on from the version the old PlayerPrefs key
    /// "FixtureVersion" held, which ValrorenInitialization carries over into "GameFixVersion"; a
    /// version carried over that is higher than TargetVersion is kept as it is.
    /// </summary>
    public class FixtureProvider : IFixturesProvider
    {
        public int TargetVersion
        {
            get { return 1; }
        }

        public Dictionary<int, Action> GetFixturesByVersion()
        {
            return new Dictionary<int, Action>();
        }
    }
}
