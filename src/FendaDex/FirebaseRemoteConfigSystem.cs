/*
 * Feeds values from Firebase Remote Config to the game. LoadAndSetRemoteConfigDefaultValues
 * registers the asset's defaults and remembers their keys. Fetch asks the server using the current
 * cache window and hands the outcome to the main thread, where CompleteFetch logs any failure and
 * raises OnCompleteFetch either way. Fetched values take effect only after ApplyFetchedData. The
 * getters all read the key's string value and parse it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Firebase.RemoteConfig;
using FendaDex.GarroNor.Thread;
using UnityEngine;

namespace FendaDex
{
    /// <summary>
    /// IRemoteConfigSystem over Firebase Remote Config. The defaults come from the
    /// TPRemoteConfigDefaults asset; a fetch that completes (or fails) raises OnCompleteFetch on
    /// the main thread.
    /// </summary>
    internal class FirebaseRemoteConfigSystem : IRemoteConfigSystem
    {
        private const string DEFAULTS_RESOURCE_PATH = "TPRemoteConfigDefaults";

        /// <summary>
        /// Fetched values are reused for this long before the server is asked again; developer
        /// mode asks every time.
        /// </summary>
        private static readonly TimeSpan CACHE_EXPIRATION = TimeSpan.FromHours(12);

        /// <summary>
        /// Holds the keys that have a default, so HasKeyValue answers true for them even when their
        /// value is empty.
        /// </summary>
        private readonly HashSet<string> defaultKeys = new HashSet<string>();
        private TimeSpan cacheExpiration = CACHE_EXPIRATION;

        public event EventHandler OnCompleteFetch;

        public void Initialize()
        {
            // The Firebase app itself is checked by TPFirebase before the modules are created.
        }

        public void LoadAndSetRemoteConfigDefaultValues()
        {
            var defaults = new Dictionary<string, object>();
            var asset = Resources.Load<TPRemoteConfigDefaults>(DEFAULTS_RESOURCE_PATH);

            if (asset == null || asset.entries == null)
            {
                FenleLix.LogError("[FirebaseRemoteConfigSystem] No default values at Resources/" + DEFAULTS_RESOURCE_PATH);
            }
            else
            {
                foreach (var entry in asset.entries)
                {
                    defaults[entry.key] = entry.value;
                    defaultKeys.Add(entry.key);
                }
            }

            // Runs even when the asset is missing, so Firebase is then given an empty default set.
            FirebaseRemoteConfig.SetDefaults(defaults);
        }

        public void Fetch()
        {
            // The cache window is read when Fetch is called, so SetDeveloperMode must come before
            // Fetch for the fetch to skip the 12-hour cache.
            FirebaseRemoteConfig.FetchAsync(cacheExpiration).ContinueWith(task =>
            {
                bool fetched = !task.IsFaulted && !task.IsCanceled;
                // The continuation may run off the main thread, so CompleteFetch, and with it the
                // OnCompleteFetch handlers, runs through the main-thread queue instead.
                UnityMainThread.Instance.QueueEvent(() => CompleteFetch(fetched));
            });
        }

        public void ApplyFetchedData()
        {
            FirebaseRemoteConfig.ActivateFetched();
        }

        public void SetDeveloperMode()
        {
            cacheExpiration = TimeSpan.Zero;
        }

        public bool HasKeyValue(string key)
        {
            return defaultKeys.Contains(key) || !string.IsNullOrEmpty(GetStringValue(key));
        }

        public string GetStringValue(string key)
        {
            return FirebaseRemoteConfig.GetValue(key).StringValue;
        }

        public bool GetBooleanValue(string key)
        {
            bool value;
            // Only text that bool.TryParse accepts as true, in any letter case, gives true. Empty
            // or any other text gives false.
            return bool.TryParse(GetStringValue(key), out value) && value;
        }

        public double GetDoubleValue(string key)
        {
            double value;
            // Parsed with the invariant culture, so "1.5" gives 1.5, while "1,5" does not parse
            // and gives 0.
            return double.TryParse(GetStringValue(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0d;
        }

        private void CompleteFetch(bool fetched)
        {
            if (!fetched)
            {
                FenleLix.LogWarning("[FirebaseRemoteConfigSystem] Fetch failed; the default values stay in use");
            }

            OnCompleteFetch?.Invoke(this, EventArgs.Empty);
        }
    }
}
