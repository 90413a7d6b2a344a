// Stand-in replacement for the SimpleJSON library: parsing, handed on to System.Text.Json (written from the game's calls).
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        private static readonly JsonDocumentOptions Options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        /// <summary>
        /// Builds the node tree of a JSON text. Empty text gives the missing node (equal to null);
        /// malformed text throws JsonException.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON))
            {
                return new JSONMissing();
            }

            using (var document = JsonDocument.Parse(aJSON, Options))
            {
                return FromElement(document.RootElement);
            }
        }

        private static JSONNode FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var jsonClass = new JSONClass();
                    foreach (var property in element.EnumerateObject())
                    {
                        jsonClass.Add(property.Name, FromElement(property.Value));
                    }
                    return jsonClass;
                case JsonValueKind.Array:
                    var jsonArray = new JSONArray();
                    foreach (var item in element.EnumerateArray())
                    {
                        jsonArray.Add(FromElement(item));
                    }
                    return jsonArray;
                case JsonValueKind.String:
                    return new JSONData(element.GetString());
                case JsonValueKind.Number:
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return JSONData.Literal(element.GetRawText());
                default:
                    return new JSONMissing();
            }
        }
    }
}
