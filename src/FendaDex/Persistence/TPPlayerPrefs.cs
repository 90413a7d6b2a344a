using System.Collections.Generic;
using System.Linq;

namespace FendaDex.Persistence
{
    /// <summary>
    /// Typed key-value store kept in the TPDB, ready before any module exists. Each
    /// entry is a TPUserPrefs saved as JSON under "TPPlayerPrefs/" + id; the list of ids is kept
    /// under "TPPlayerPrefs" so that GetAllUserPrefs can list them. Values go through the
    /// TPObjectSerializer's JSON, so int, bool, double, string, DateTime, dictionaries and plain
    /// data classes all come back as they went in.
    /// </summary>
    public class TPPlayerPrefs : IPlayerPrefs
    {
        private const string INDEX_KEY = "TPPlayerPrefs";
        private const string KEY_PREFIX = "TPPlayerPrefs/";

        public static TPPlayerPrefs Instance { get; } = new TPPlayerPrefs();

        public void Set<T>(string id, T objValue)
        {
            id.ThrowIfNullOrEmpty(nameof(id));

            var entry = new TPUserPrefs
            {
                id = id,
                type = (objValue == null ? typeof(T) : objValue.GetType()).ToString(),
                value = TPObjectSerializer.Serialize(objValue, typeof(T))
            };
            TPDB.Instance.SetString(KEY_PREFIX + id, TPObjectSerializer.Serialize(entry, typeof(TPUserPrefs)));

            var ids = LoadIds();
            if (!ids.Contains(id))
            {
                ids.Add(id);
                SaveIds(ids);
            }
        }

        public T Get<T>(string id, T defaultValue = default(T))
        {
            T value;
            return TryGet(id, out value) ? value : defaultValue;
        }

        /// <summary>
        /// False when nothing is stored under id, or when the stored value cannot be read as a T.
        /// </summary>
        public bool TryGet<T>(string id, out T value)
        {
            id.ThrowIfNullOrEmpty(nameof(id));

            value = default(T);
            var entry = LoadEntry(id);
            if (entry == null)
            {
                return false;
            }

            return TPObjectSerializer.TryDeserialize(entry.value, out value);
        }

        public void DeleteValue(string id)
        {
            id.ThrowIfNullOrEmpty(nameof(id));

            TPDB.Instance.DeleteKey(KEY_PREFIX + id);

            var ids = LoadIds();
            if (ids.Remove(id))
            {
                SaveIds(ids);
            }
        }

        public bool HasKey(string id)
        {
            return !string.IsNullOrEmpty(id) && TPDB.Instance.HasKey(KEY_PREFIX + id);
        }

        public List<TPUserPrefs> GetAllUserPrefs()
        {
            return LoadIds().Select(LoadEntry).Where(entry => entry != null).ToList();
        }

        private static TPUserPrefs LoadEntry(string id)
        {
            // A missing key reads as null, for which TryDeserialize leaves the entry null.
            TPUserPrefs entry;
            TPObjectSerializer.TryDeserialize(TPDB.Instance.GetString(KEY_PREFIX + id), out entry);
            return entry;
        }

        private static List<string> LoadIds()
        {
            List<string> ids;
            TPObjectSerializer.TryDeserialize(TPDB.Instance.GetString(INDEX_KEY), out ids);
            return ids ?? new List<string>();
        }

        private static void SaveIds(List<string> ids)
        {
            TPDB.Instance.SetString(INDEX_KEY, TPObjectSerializer.Serialize(ids, typeof(List<string>)));
        }
    }
}
