using System;
using FendaDex.ConfigsAndSetup;
using FendaDex.Persistence;

namespace FendaDex
{
    /// <summary>
    /// The remote config module: one JSON string per key. It sets the shipped defaults, fetches,
    /// and applies what was fetched, so a fetched value overrides the default. It reports
    /// initialized once the fetch has completed or failed, or after FETCH_TIMEOUT without an
    /// answer (the defaults then serve until a late fetch is applied).
    /// </summary>
    public class TPRemoteConfig : IRemoteConfig, ITPAppComponent
    {
        private static readonly TimeSpan FETCH_TIMEOUT = TimeSpan.FromSeconds(3);

        private readonly IRemoteConfigSystem remoteConfigSystem = new FirebaseRemoteConfigSystem();

        private bool initializing;
        private bool initialized;
        private DateTime fetchStartTime;

        public event Action FinishedInitialization;

        public TPRemoteConfig()
        {
            remoteConfigSystem.OnCompleteFetch += OnCompleteFetch;
        }

        /// <summary>
        /// An unknown key gives an empty string.
        /// </summary>
        public string GetValue(string key)
        {
            if (!remoteConfigSystem.HasKeyValue(key))
            {
                FenleLix.LogWarning("[TPRemoteConfig] No value for key " + key);
                return string.Empty;
            }

            return remoteConfigSystem.GetStringValue(key);
        }

        /// <summary>
        /// The JSON value deserialized; an empty or invalid value gives a new T.
        /// </summary>
        public T GetValue<T>(string key) where T : new()
        {
            string json = GetValue(key);
            if (string.IsNullOrEmpty(json))
            {
                return new T();
            }

            T value = TPObjectSerializer.Instance.DeserializeFromJson<T>(json);
            return value == null ? new T() : value;
        }

        #region ITPAppComponent

        void ITPAppComponent.Initialize()
        {
            if (initializing || initialized)
            {
                return;
            }

            initializing = true;
            remoteConfigSystem.Initialize();
            remoteConfigSystem.LoadAndSetRemoteConfigDefaultValues();
            fetchStartTime = DateTime.UtcNow;
            remoteConfigSystem.Fetch();
        }

        void ITPAppComponent.Shutdown()
        {
        }

        void ITPAppComponent.NotifyAppPause()
        {
        }

        void ITPAppComponent.NotifyAppResume()
        {
        }

        void ITPAppComponent.NotifyGotFocus()
        {
        }

        void ITPAppComponent.NotifyLostFocus()
        {
        }

        void ITPAppComponent.ForcePersist()
        {
        }

        bool ITPAppComponent.Initialized()
        {
            if (initializing && !initialized && DateTime.UtcNow - fetchStartTime > FETCH_TIMEOUT)
            {
                FenleLix.LogWarning("[TPRemoteConfig] Fetch timed out; using the default values");
                FinishInitialization();
            }

            return initialized;
        }

        #endregion

        private void OnCompleteFetch(object sender, EventArgs e)
        {
            remoteConfigSystem.ApplyFetchedData();

            if (!initialized)
            {
                FinishInitialization();
            }
        }

        private void FinishInitialization()
        {
            initializing = false;
            initialized = true;
            FinishedInitialization?.Invoke();
        }
    }
}
