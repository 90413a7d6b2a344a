// Stand-in for Firebase Analytics (Firebase.Analytics): records each event and user property the game sends, for tests to read.
using System.Collections.Generic;
using System.Linq;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public Parameter(string name, double value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }
    }

    public static class FirebaseAnalytics
    {
        /// <summary>Every event logged so far: its name and its parameters by name.</summary>
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> LoggedEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();

        /// <summary>The last value set for each user property.</summary>
        public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            lock (LoggedEvents)
            {
                LoggedEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(name, parameters.ToDictionary(p => p.Name, p => p.Value)));
            }
        }

        public static void SetUserProperty(string name, string property)
        {
            lock (UserProperties)
            {
                UserProperties[name] = property;
            }
        }
    }
}
