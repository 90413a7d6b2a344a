using System.IO;
using UnityEngine;

namespace FendaDex.Persistence
{
    /// <summary>
    /// Paths of the framework's files on the device.
    /// </summary>
    public static class TPFile
    {
        /// <summary>
        /// The full path of a file kept in the app's persistent data folder.
        /// </summary>
        public static string GetPersistentFilePath(string fileName)
        {
            return Path.Combine(Application.persistentDataPath, fileName);
        }
    }
}
