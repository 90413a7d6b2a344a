// Stand-in for Firebase Remote Config (Firebase.RemoteConfig): defaults set by the game, "server" values that a
// test fills in ServerValues, fetched by FetchAsync and made active by ActivateFetched.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
    public struct ConfigValue
    {
        public string StringValue { get; internal set; }
    }

    public static class FirebaseRemoteConfig
    {
        /// <summary>The values the remote-config server holds; empty by default.</summary>
        public static readonly Dictionary<string, string> ServerValues = new Dictionary<string, string>();

        static readonly Dictionary<string, string> defaults = new Dictionary<string, string>();
        static Dictionary<string, string> fetched = new Dictionary<string, string>();
        static Dictionary<string, string> active = new Dictionary<string, string>();

        public static void SetDefaults(IDictionary<string, object> defaultValues)
        {
            lock (defaults)
            {
                foreach (var pair in defaultValues)
                {
                    defaults[pair.Key] = Convert.ToString(pair.Value, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// The cacheExpiration is ignored in this stub, so every fetch copies ServerValues.
        /// Firebase reuses its cached values within that time.
        /// </summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            lock (defaults)
            {
                fetched = new Dictionary<string, string>(ServerValues);
            }
            return Task.CompletedTask;
        }

        public static bool ActivateFetched()
        {
            lock (defaults)
            {
                // This stub returns true on each call while fetched values exist. Firebase returns
                // false once they are already active.
                bool changed = fetched.Count > 0;
                active = fetched;
                return changed;
            }
        }

        public static ConfigValue GetValue(string key)
        {
            lock (defaults)
            {
                string value;
                if (!active.TryGetValue(key, out value))
                {
                    defaults.TryGetValue(key, out value);
                }
                return new ConfigValue { StringValue = value ?? "" };
            }
        }
    }
}
