using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

namespace FendaDex.Persistence
{
    /// <summary>
    /// The framework's local SQLite database under the persistent data path: TPPlayerPrefs and
    /// TPObjectSerializer keep their entries in its table "entries" (key, value). Every save
    /// archive includes it; the file is created empty when it does not exist yet. Each call opens
    /// the file anew, so a restored file is what the next call reads.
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

        public bool HasKey(string key)
        {
            return GetString(key) != null;
        }

        /// <summary>
        /// The value stored under key, or null when there is none.
        /// </summary>
        public string GetString(string key)
        {
            return (string)Execute("SELECT value FROM entries WHERE key = $key", key, null);
        }

        public void SetString(string key, string value)
        {
            Execute("INSERT OR REPLACE INTO entries (key, value) VALUES ($key, $value)", key, value);
        }

        public void DeleteKey(string key)
        {
            Execute("DELETE FROM entries WHERE key = $key", key, null);
        }

        private object Execute(string sql, string key, string value)
        {
            var connectionString = new SqliteConnectionStringBuilder { DataSource = DBPath, Pooling = false };
            using (var connection = new SqliteConnection(connectionString.ToString()))
            using (SqliteCommand command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = "CREATE TABLE IF NOT EXISTS entries (key TEXT PRIMARY KEY, value TEXT NOT NULL); " + sql;
                command.Parameters.AddWithValue("$key", key);
                command.Parameters.AddWithValue("$value", value);
                return command.ExecuteScalar();
            }
        }
    }
}
