using System;

namespace FendaDex.SaveArchive
{
    /// <summary>
    /// Describes a protocol for accessing the game data to save and load.
    /// </summary>
    internal interface ISaveArchive
    {
        /// <summary>
        /// Called before gathering the information for the save archive.
        /// </summary>
        event Action ArchiveStarting;

        /// <summary>
        /// Restoring the save data into the game.
        /// </summary>
        event Action SaveRestoring;

        /// <summary>
        /// Save restored with success.
        /// </summary>
        event Action SaveRestored;

        /// <summary>
        /// Gets a unique identifier key for the current save archive.
        /// </summary>
        string GetCurrentSaveId();

        /// <summary>
        /// Checks whether the given header is suitable for the current game
        /// </summary>
        /// <param name="saveFileHeader">The save file header to be checked.</param>
        bool CheckCompatibility(SaveFileHeader saveFileHeader);

        /// <summary>
        /// Restores the save archive data.
        /// </summary>
        /// <param name="saveFile">The save file to be restored.</param>
        void RestoreSave(SaveFile saveFile);

        /// <summary>
        /// Creates a new instance of <see cref="SaveFile"/> containing all pertinent information.
        /// </summary>
        SaveFile CreateSave();
    }
}
