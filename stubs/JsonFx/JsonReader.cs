// Stand-in replacement for the JsonFx library: JSON to objects, handed on to System.Text.Json (written from the game's calls).
using System.Runtime.Serialization;
using System.Text.Json;

namespace JsonFx.Json
{
    /// <summary>
    /// Fills public fields and properties by JSON name, ignoring case; unknown JSON keys are
    /// skipped. Malformed JSON or a value that does not fit its member throws SerializationException.
    /// </summary>
    public static class JsonReader
    {
        private static readonly JsonSerializerOptions Options = JsonOptions.For(new JsonResolverStrategy());

        /// <summary>
        /// Empty text gives default(T).
        /// </summary>
        public static T Deserialize<T>(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return default(T);
            }

            try
            {
                return JsonSerializer.Deserialize<T>(value, Options);
            }
            catch (JsonException ex)
            {
                throw new SerializationException(ex.Message, ex);
            }
        }
    }
}
