// Stand-in replacement for the SimpleJSON library: the JSON object node (written from the game's calls).
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>
    /// Keys keep the order they were added in; adding an existing key replaces its value.
    /// </summary>
    public class JSONClass : JSONNode, IEnumerable
    {
        private readonly Dictionary<string, JSONNode> values = new Dictionary<string, JSONNode>();
        private readonly List<string> keys = new List<string>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                return aKey != null && values.TryGetValue(aKey, out node) ? node : base[aKey];
            }
        }

        public override IEnumerable<JSONNode> Childs
        {
            get
            {
                foreach (var key in keys)
                {
                    yield return values[key];
                }
            }
        }

        public void Add(string aKey, JSONNode aItem)
        {
            if (!values.ContainsKey(aKey))
            {
                keys.Add(aKey);
            }

            values[aKey] = aItem ?? new JSONMissing();
        }

        public IEnumerable<string> GetKeys()
        {
            return keys.ToArray();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            foreach (var key in keys)
            {
                yield return new KeyValuePair<string, JSONNode>(key, values[key]);
            }
        }

        internal override void WriteTo(Utf8JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (var key in keys)
            {
                writer.WritePropertyName(key);
                values[key].WriteTo(writer);
            }
            writer.WriteEndObject();
        }
    }
}
