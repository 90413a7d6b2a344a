using RSG;
using FendaDex.CloudSave;
using System.Collections.Generic;

namespace FendaDex.SaveArchive
{
    /// <summary>
    /// Interface that manages the cloud and local save functionalities;
    /// </summary>
    public interface IGameSaveManager
    {
        /// <summary>
        /// Collects information about the Game.
        /// </summary>
        /// <remarks>
        /// This method is your chance to inspect the current state of the game
        /// to decide whether the one in the cloud or in the device is the best 
        /// when they conflict. 
        /// e.g: Game mode for boss fight, payments that have been made.
        ///
        /// Can be seen in the Backup Viewer.
        /// </remarks>
        /// <returns>
        /// A string containing info about the game's state at the time of saving.
        /// </returns>
        string GetGameInformation();

        /// <summary>
        /// Tells the manager about the important user's data -> all important local file paths
        /// </summary>
        IEnumerable<string> GetFilesPathsToSave();

        /// <summary>
        /// Return this promise with the user's solution to the conflict.
        /// <para> Will run after this is finished and the save happened.</para>
        /// </summary>
        /// <param name="local">Contains the data about the local backup: collected time and game information</param>
        /// <param name="remote">Contains the data about the remote backup: collected time and game information</param>
        /// <returns>
        /// A promise that indicates the user's solution to the save conflict
        /// </returns>
        Promise<CloudSaveConflictResult> ResolveSaveConflict(ISaveFileHeader local, ISaveFileHeader remote);
    }
}
