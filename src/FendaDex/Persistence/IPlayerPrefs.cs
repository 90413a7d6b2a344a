using System.Collections.Generic;
using JetBrains.Annotations;

namespace FendaDex.Persistence
{
    /// <summary>
    /// Get falls back to defaultValue, which is default(T) when omitted, for example 0 for int and
    /// null for string.
    /// </summary>
    public interface IPlayerPrefs
    {
        /// <summary>
        /// Store a value with the given id, overriding any existing value.
        /// I.e. sets objValue everytime, removing anything else stored under the same key.
        /// </summary>
        void Set<T>([NotNull] string id, T objValue);

        /// <summary>
        /// Direct getter for a stored value.
        /// Returns defaultValue if the value isn't stored.
        /// </summary>
        T Get<T>([NotNull] string id, T defaultValue = default);

        /// <summary>
        /// Tries to get a stored value.
        /// Outputs a value of whatever type was stored under that ID if true was returned.
        /// </summary>
        bool TryGet<T>([NotNull] string id, out T value);

        /// <summary>
        /// Direct deletion of a stored value using an id.
        /// </summary>
        /// <param name="id"> The id to be deleted </param>
        void DeleteValue([NotNull] string id);

        /// <summary>
        /// Checks to see if something has been stored under this id.
        /// </summary>
        bool HasKey(string id);
        
        /// <summary>
        /// Returns every stored entry as a TPUserPrefs list.
        /// </summary>
        List<TPUserPrefs> GetAllUserPrefs();
    }
}
