using RSG;
using System.Collections.Generic;

namespace FendaDex.SaveArchive
{
    /// <summary>
    /// Save creates a new slot on each call and returns its info; pass an entry from GetSaveFiles
    /// or Save to Load.
    /// </summary>
    public interface ITPLocalSave
    {
        /// <summary>
        /// Gets an enumerable of the slots currently saved on the user device.
        /// </summary>
        IEnumerable<SaveFileInfo> GetSaveFiles();
        
        /// <summary>
        /// Method for saving into a save slot. Must create a save slot for it.
        /// </summary>
        SaveFileInfo Save();

        /// <summary>
        /// Method for loading a save slot into memory.
        /// </summary>
        /// <param name="fileInfo">The save slot .</param>
        void Load(SaveFileInfo fileInfo);
    }
}
