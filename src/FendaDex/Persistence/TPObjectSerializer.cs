using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using JsonFx.Json;

namespace FendaDex.Persistence
{
    /// <summary>
    /// The framework's serializer: JSON through System.Text.Json (public fields included), saved
    /// in the TPDB under "TPObjectSerializer/" + key. Enums are written by name. Members typed
    /// object read back as plain values: string, bool, int, long or double, null,
    /// Dictionary&lt;string, object&gt; and object[].
    /// </summary>
    public class TPObjectSerializer : ITPObjectSerializer
    {
        private const string KEY_PREFIX = "TPObjectSerializer/";

        private static readonly JsonResolverStrategy JsonFxResolver = new JsonResolverStrategy();

        internal static readonly JsonSerializerOptions Options = CreateOptions();

        public static ITPObjectSerializer Instance { get; } = new TPObjectSerializer();

        public void SerializeAndSave<T>(string key, T value)
        {
            key.ThrowIfNullOrEmpty(nameof(key));

            TPDB.Instance.SetString(KEY_PREFIX + key, Serialize(value, typeof(T)));
        }

        public T LoadAndDeserialize<T>(string key)
        {
            key.ThrowIfNullOrEmpty(nameof(key));

            // A missing key reads as null, which deserializes to default(T).
            return DeserializeFromJson<T>(TPDB.Instance.GetString(KEY_PREFIX + key));
        }

        public string SerializeToJson(object value)
        {
            return Serialize(value, typeof(object));
        }

        public T DeserializeFromJson<T>(string json)
        {
            T result;
            TryDeserialize(json, out result);
            return result;
        }

        /// <summary>
        /// False (and value default(T)) for null, empty or invalid JSON; invalid JSON is logged.
        /// </summary>
        internal static bool TryDeserialize<T>(string json, out T value)
        {
            value = default(T);
            if (string.IsNullOrWhiteSpace(json))
            {
                return false;
            }

            try
            {
                value = JsonSerializer.Deserialize<T>(json, Options);
                return true;
            }
            catch (Exception exception) when (exception is JsonException || exception is NotSupportedException
                                              || exception is InvalidOperationException)
            {
                FenleLix.LogError(string.Format("[TPObjectSerializer] Cannot read {0} from JSON: {1}",
                                                typeof(T).Name, exception.Message));
                return false;
            }
        }

        /// <summary>
        /// Writes the value as its runtime type, so every member of a derived object is kept.
        /// </summary>
        internal static string Serialize(object value, Type declaredType)
        {
            var type = value == null ? declaredType : value.GetType();
            return JsonSerializer.Serialize(value, type, Options);
        }

        private static JsonSerializerOptions CreateOptions()
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(ApplyJsonFxAttributes);

            var options = new JsonSerializerOptions
            {
                IncludeFields = true,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                AllowTrailingCommas = true,
                ReadCommentHandling = JsonCommentHandling.Skip,
                NumberHandling = JsonNumberHandling.AllowReadingFromString
                                 | JsonNumberHandling.AllowNamedFloatingPointLiterals,
                TypeInfoResolver = resolver
            };
            options.Converters.Add(new JsonStringEnumConverter());
            options.Converters.Add(new PlainObjectConverter());
            return options;
        }

        /// <summary>
        /// JsonFx's default resolver names and skips members: JsonName (or a subclass such as
        /// TPSerializeName) gives a member its JSON name; JsonIgnore (or a subclass) leaves it out.
        /// </summary>
        private static void ApplyJsonFxAttributes(JsonTypeInfo typeInfo)
        {
            if (typeInfo.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }

            for (int i = typeInfo.Properties.Count - 1; i >= 0; i--)
            {
                var property = typeInfo.Properties[i];
                var member = property.AttributeProvider as MemberInfo;
                if (member == null)
                {
                    continue;
                }

                if (JsonFxResolver.IsIgnored(member))
                {
                    typeInfo.Properties.RemoveAt(i);
                }
                else
                {
                    property.Name = JsonFxResolver.GetName(member);
                }
            }
        }

        /// <summary>
        /// Reads a JSON value held in an object-typed member as the plain .NET value it stands for
        /// (rather than a JsonElement), and writes such a member by its runtime type.
        /// </summary>
        private class PlainObjectConverter : JsonConverter<object>
        {
            public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                switch (reader.TokenType)
                {
                    case JsonTokenType.String:
                        return reader.GetString();
                    case JsonTokenType.True:
                        return true;
                    case JsonTokenType.False:
                        return false;
                    case JsonTokenType.Null:
                        return null;
                    case JsonTokenType.Number:
                        if (reader.TryGetInt32(out int intValue))
                        {
                            return intValue;
                        }

                        if (reader.TryGetInt64(out long longValue))
                        {
                            return longValue;
                        }

                        return reader.GetDouble();
                    case JsonTokenType.StartArray:
                        var list = new List<object>();
                        while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
                        {
                            list.Add(Read(ref reader, typeof(object), options));
                        }

                        return list.ToArray();
                    case JsonTokenType.StartObject:
                        var dictionary = new Dictionary<string, object>();
                        while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
                        {
                            var key = reader.GetString();
                            reader.Read();
                            dictionary[key] = Read(ref reader, typeof(object), options);
                        }

                        return dictionary;
                    default:
                        throw new JsonException("Unexpected JSON token " + reader.TokenType);
                }
            }

            public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
            {
                if (value == null)
                {
                    writer.WriteNullValue();
                }
                else if (value.GetType() == typeof(object))
                {
                    writer.WriteStartObject();
                    writer.WriteEndObject();
                }
                else
                {
                    JsonSerializer.Serialize(writer, value, value.GetType(), options);
                }
            }
        }
    }
}
