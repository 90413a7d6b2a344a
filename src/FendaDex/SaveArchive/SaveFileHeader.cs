using System;

namespace FendaDex.SaveArchive
{
    /// <summary>
    /// What a save says about itself: its id, when it was made (UTC), the game's own description
    /// of its state, and the fixture versions of the data it holds.
    /// </summary>
    public class SaveFileHeader : ISaveFileHeader
    {
        public string SaveId { get; set; }

        public DateTime UtcTimestamp { get; set; }

        public string GameInformationText { get; set; }

        public int GameFixtureVersion { get; set; }

        public int TPFixtureVersion { get; set; }

        public override string ToString()
        {
            return string.Format("[SaveFileHeader: SaveId={0}, UtcTimestamp={1:o}, GameFixtureVersion={2}, TPFixtureVersion={3}]",
                SaveId, UtcTimestamp, GameFixtureVersion, TPFixtureVersion);
        }
    }
}
