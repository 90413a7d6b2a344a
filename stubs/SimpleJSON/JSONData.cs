// Stand-in replacement for the SimpleJSON library: the leaf value node (written from the game's calls).
using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>
    /// A string, number or boolean, kept as its text. Numbers and booleans are written back bare,
    /// strings quoted.
    /// </summary>
    public class JSONData : JSONNode
    {
        private readonly string data;
        private readonly bool isLiteral;

        public JSONData(string aData)
        {
            data = aData ?? "";
        }

        private JSONData(string aData, bool literal)
        {
            data = aData;
            isLiteral = literal;
        }

        internal static JSONData Literal(string rawText)
        {
            return new JSONData(rawText, true);
        }

        public override string Value
        {
            get { return data; }
        }

        internal override void WriteTo(Utf8JsonWriter writer)
        {
            if (isLiteral)
            {
                writer.WriteRawValue(data);
            }
            else
            {
                writer.WriteStringValue(data);
            }
        }
    }
}
