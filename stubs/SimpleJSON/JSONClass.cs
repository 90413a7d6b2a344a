// Stand-in replacement for the SimpleJSON library: the JSON object node (written from the game's calls).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>
    /// Keys keep the order they were added in; adding an existing key replaces its value.
    /// </summary>
    public class JSONClass : JSONNode, IEnumerable
    {
        private readonly OrderedDictionary<string, JSONNode> values = new OrderedDictionary<string, JSONNode>();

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
            get { return values.Values; }
        }

        public void Add(string aKey, JSONNode aItem)
        {
            values[aKey] = aItem ?? new JSONMissing();
        }

        public IEnumerable<string> GetKeys()
        {
            return values.Keys.ToArray();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return values.GetEnumerator();
        }

        internal override void WriteTo(Utf8JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (var pair in values)
            {
                writer.WritePropertyName(pair.Key);
                pair.Value.WriteTo(writer);
            }
            writer.WriteEndObject();
        }
    }
}
