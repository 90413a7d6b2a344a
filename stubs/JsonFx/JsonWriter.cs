// Stand-in replacement for the JsonFx library: objects to compact JSON, handed on to System.Text.Json with the members the settings' resolver chooses (written from the game's calls).
using System.Text.Json;
using JsonFx.Serialization;

namespace JsonFx.Json
{
    /// <summary>
    /// Writes an object as its runtime type: its public fields and properties as the settings'
    /// resolver names and filters them.
    /// </summary>
    public class JsonWriter
    {
        private readonly JsonSerializerOptions options;

        public JsonWriter(DataWriterSettings settings)
        {
            options = JsonOptions.For(settings.ResolverStrategy);
        }

        public string Write(object data)
        {
            return JsonSerializer.Serialize(data, data.GetType(), options);
        }
    }
}
