using FendaDex.Persistence;

namespace Valroren.Utils
{
    public static class JsonUtils
    {
        /// <summary>
        /// The object the JSON describes (fields by name), or default (null) when the JSON is missing or
        /// invalid.
        /// </summary>
        public static T DeserializeObject<T>(string json)
        {
            return TPObjectSerializer.Instance.DeserializeFromJson<T>(json);
        }
    }
}
