using System;

namespace FendaDex
{
    /// <summary>
    /// Contract for a remote key-value configuration source, with default loading, fetching,
    /// applying fetched data and a fetch-completion event.
    /// </summary>
    public interface IRemoteConfigSystem
    {
        event EventHandler OnCompleteFetch;

        void Initialize();

        void LoadAndSetRemoteConfigDefaultValues();

        void Fetch();

        void ApplyFetchedData();

        void SetDeveloperMode();

        /// <summary>
        /// Lets callers test for a key before reading it through a typed getter.
        /// </summary>
        bool HasKeyValue(string key);

        string GetStringValue(string key);

        bool GetBooleanValue(string key);

        double GetDoubleValue(string key);
    }
}
