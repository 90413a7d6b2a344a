using System.IO;
using UnityEngine;

namespace FendaDex.Persistence
{
    /// <summary>
    /// The framework's local database file under the persistent data path. Every save archive
    /// includes it; the file is created empty when it does not exist yet.
    /// </summary>
    public class TPDB
    {
        private const string DB_FILE_NAME = "TPDB.db";

        public static TPDB Instance { get; } = new TPDB();

        /// <summary>
        /// Follows the current persistent data path, and makes sure the file is there.
        /// </summary>
        public string DBPath
        {
            get
            {
                string dbPath = Path.Combine(Application.persistentDataPath, DB_FILE_NAME);
                if (!File.Exists(dbPath))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
                    File.WriteAllBytes(dbPath, new byte[0]);
                }

                return dbPath;
            }
        }

        private TPDB()
        {
        }
    }
}
