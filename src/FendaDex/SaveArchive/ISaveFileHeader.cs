using System;

namespace FendaDex.SaveArchive
{
    /// <summary>
    /// Conflicts are decided from two headers, so UtcTimestamp must be in UTC on both sides to
    /// compare correctly.
    /// </summary>
    public interface ISaveFileHeader
    {
        // Implement the method to get the time saved in an utc format
        DateTime UtcTimestamp { get; set; }

        // Implement the method in a way the game input some text that may help understanding what was the game state at the save time
        // -> Payments that have been made, game mode for demonstration or boss fight
        // Can be reached by the backup viewer
        string GameInformationText { get; set; }
    }
}
