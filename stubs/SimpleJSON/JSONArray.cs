// Stand-in replacement for the SimpleJSON library: the JSON array node (written from the game's calls).
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> items = new List<JSONNode>();

        public override IEnumerable<JSONNode> Childs
        {
            get { return items.ToArray(); }
        }

        public void Add(JSONNode aItem)
        {
            items.Add(aItem ?? new JSONMissing());
        }

        internal override void WriteTo(Utf8JsonWriter writer)
        {
            writer.WriteStartArray();
            foreach (var item in items)
            {
                item.WriteTo(writer);
            }
            writer.WriteEndArray();
        }
    }
}
