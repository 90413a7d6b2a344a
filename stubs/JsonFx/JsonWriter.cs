// Stand-in replacement for the JsonFx library: objects to compact JSON through Utf8JsonWriter, members chosen by the resolver (written from the game's calls).
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using JsonFx.Serialization;

namespace JsonFx.Json
{
    /// <summary>
    /// Writes null, strings, booleans, numbers (non-finite ones as null), enums by name,
    /// dictionaries as objects, other enumerables as arrays and any other object as its public
    /// fields then properties, as the settings' resolver names and filters them.
    /// </summary>
    public class JsonWriter
    {
        private const int MaxDepth = 64;

        private readonly DataWriterSettings settings;

        public JsonWriter(DataWriterSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            this.settings = settings;
        }

        public string Write(object data)
        {
            using (var stream = new MemoryStream())
            {
                var options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
                using (var writer = new Utf8JsonWriter(stream, options))
                {
                    WriteValue(writer, data, 0);
                }

                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private void WriteValue(Utf8JsonWriter writer, object value, int depth)
        {
            if (depth > MaxDepth)
            {
                throw new SerializationException("Object graph deeper than " + MaxDepth + " levels (a cycle?)");
            }

            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            var type = value.GetType();
            if (value is string || value is char || type.IsEnum)
            {
                writer.WriteStringValue(value.ToString());
            }
            else if (value is bool)
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (value is float || value is double)
            {
                var number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (double.IsNaN(number) || double.IsInfinity(number))
                {
                    writer.WriteNullValue();
                }
                else if (value is float)
                {
                    writer.WriteNumberValue((float)value);
                }
                else
                {
                    writer.WriteNumberValue(number);
                }
            }
            else if (value is decimal)
            {
                writer.WriteNumberValue((decimal)value);
            }
            else if (value is ulong)
            {
                writer.WriteNumberValue((ulong)value);
            }
            else if (type.IsPrimitive)
            {
                writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (value is IDictionary)
            {
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    WriteValue(writer, entry.Value, depth + 1);
                }
                writer.WriteEndObject();
            }
            else if (value is IEnumerable)
            {
                writer.WriteStartArray();
                foreach (var item in (IEnumerable)value)
                {
                    WriteValue(writer, item, depth + 1);
                }
                writer.WriteEndArray();
            }
            else
            {
                writer.WriteStartObject();
                foreach (var member in JsonMember.GetMembers(type, settings.ResolverStrategy, true))
                {
                    writer.WritePropertyName(member.Name);
                    WriteValue(writer, member.GetValue(value), depth + 1);
                }
                writer.WriteEndObject();
            }
        }
    }
}
