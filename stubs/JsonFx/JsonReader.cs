// Stand-in replacement for the JsonFx library: JSON to objects, parsed by System.Text.Json and mapped by reflection (written from the game's calls).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.Json;
using JsonFx.Serialization;

namespace JsonFx.Json
{
    /// <summary>
    /// Fills public fields and properties by JSON name (an exact match first, then ignoring case);
    /// unknown JSON keys are skipped. Handles nested objects, arrays, lists, dictionaries, enums
    /// (by name or number), nullables and primitives; a target of type object gets strings, bools,
    /// numbers (int, long or double), object[] and Dictionary&lt;string, object&gt;. Malformed JSON or
    /// a value that does not fit its member throws SerializationException.
    /// </summary>
    public static class JsonReader
    {
        private static readonly IResolverStrategy Resolver = new JsonResolverStrategy();

        private static readonly JsonDocumentOptions Options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        /// <summary>
        /// Empty text gives default(T).
        /// </summary>
        public static T Deserialize<T>(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return default(T);
            }

            JsonDocument document;
            try
            {
                document = JsonDocument.Parse(value, Options);
            }
            catch (JsonException ex)
            {
                throw new SerializationException("Malformed JSON: " + ex.Message, ex);
            }

            using (document)
            {
                return (T)ReadValue(document.RootElement, typeof(T));
            }
        }

        private static object ReadValue(JsonElement element, Type type)
        {
            var nullableOf = Nullable.GetUnderlyingType(type);
            if (element.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType && nullableOf == null ? Activator.CreateInstance(type) : null;
            }

            type = nullableOf ?? type;
            try
            {
                if (type == typeof(object))
                {
                    return ReadNatural(element);
                }

                if (type == typeof(string))
                {
                    return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
                }

                if (type.IsEnum)
                {
                    return element.ValueKind == JsonValueKind.Number
                        ? Enum.ToObject(type, element.GetInt64())
                        : Enum.Parse(type, element.GetString(), true);
                }

                if (type.IsPrimitive || type == typeof(decimal))
                {
                    return ReadPrimitive(element, type);
                }

                if (type.IsArray)
                {
                    var elementType = type.GetElementType();
                    var items = ReadItems(element, elementType);
                    var array = Array.CreateInstance(elementType, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        array.SetValue(items[i], i);
                    }
                    return array;
                }

                var dictionaryTypes = FindGeneric(type, typeof(IDictionary<,>));
                if (dictionaryTypes != null)
                {
                    return ReadDictionary(element, type, dictionaryTypes[0], dictionaryTypes[1]);
                }

                var enumerableTypes = FindGeneric(type, typeof(IEnumerable<>));
                if (enumerableTypes != null)
                {
                    return ReadCollection(element, type, enumerableTypes[0]);
                }

                return ReadObject(element, type);
            }
            catch (SerializationException)
            {
                throw;
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is FormatException ||
                                       ex is OverflowException || ex is ArgumentException)
            {
                throw new SerializationException(
                    "Cannot read " + element.ValueKind + " as " + type.FullName + ": " + ex.Message, ex);
            }
        }

        private static object ReadNatural(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var dictionary = new Dictionary<string, object>();
                    foreach (var property in element.EnumerateObject())
                    {
                        dictionary[property.Name] = ReadNatural(property.Value);
                    }
                    return dictionary;
                case JsonValueKind.Array:
                    return element.EnumerateArray().Select(ReadNatural).ToArray();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    int intValue;
                    long longValue;
                    if (element.TryGetInt32(out intValue))
                    {
                        return intValue;
                    }
                    if (element.TryGetInt64(out longValue))
                    {
                        return longValue;
                    }
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Numbers and booleans may also come as strings; a fractional number read into an integer
        /// type is rounded.
        /// </summary>
        private static object ReadPrimitive(JsonElement element, Type type)
        {
            var text = element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
            if (type == typeof(char))
            {
                return text.Length > 0 ? text[0] : '\0';
            }

            if (element.ValueKind == JsonValueKind.Object || element.ValueKind == JsonValueKind.Array)
            {
                throw new FormatException("expected a single value");
            }

            try
            {
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                var number = decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                return Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
            }
        }

        private static List<object> ReadItems(JsonElement element, Type elementType)
        {
            if (element.ValueKind != JsonValueKind.Array)
            {
                throw new FormatException("expected an array");
            }

            return element.EnumerateArray().Select(item => ReadValue(item, elementType)).ToList();
        }

        private static object ReadCollection(JsonElement element, Type type, Type elementType)
        {
            var items = ReadItems(element, elementType);
            var targetType = type.IsInterface ? typeof(List<>).MakeGenericType(elementType) : type;
            var collection = Activator.CreateInstance(targetType, true);
            var add = targetType.GetMethod("Add", new[] { elementType });
            if (add == null)
            {
                throw new InvalidOperationException(targetType.FullName + " has no Add method");
            }

            foreach (var item in items)
            {
                add.Invoke(collection, new[] { item });
            }
            return collection;
        }

        private static object ReadDictionary(JsonElement element, Type type, Type keyType, Type valueType)
        {
            if (element.ValueKind != JsonValueKind.Object)
            {
                throw new FormatException("expected an object");
            }

            var targetType = type.IsInterface ? typeof(Dictionary<,>).MakeGenericType(keyType, valueType) : type;
            var dictionary = (IDictionary)Activator.CreateInstance(targetType, true);
            foreach (var property in element.EnumerateObject())
            {
                object key = property.Name;
                if (keyType.IsEnum)
                {
                    key = Enum.Parse(keyType, property.Name, true);
                }
                else if (keyType != typeof(string) && keyType != typeof(object))
                {
                    key = Convert.ChangeType(property.Name, keyType, CultureInfo.InvariantCulture);
                }

                dictionary[key] = ReadValue(property.Value, valueType);
            }
            return dictionary;
        }

        private static object ReadObject(JsonElement element, Type type)
        {
            if (element.ValueKind != JsonValueKind.Object)
            {
                throw new FormatException("expected an object");
            }

            var target = Activator.CreateInstance(type, true);
            var members = JsonMember.GetMembers(type, Resolver, false);
            foreach (var property in element.EnumerateObject())
            {
                var member = members.FirstOrDefault(m => m.Name == property.Name) ??
                             members.FirstOrDefault(m => string.Equals(m.Name, property.Name, StringComparison.OrdinalIgnoreCase));
                if (member != null)
                {
                    member.SetValue(target, ReadValue(property.Value, member.MemberType));
                }
            }
            return target;
        }

        /// <summary>
        /// The type arguments of the given generic interface when the type is or implements it.
        /// </summary>
        private static Type[] FindGeneric(Type type, Type genericInterface)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == genericInterface)
            {
                return type.GetGenericArguments();
            }

            var found = type.GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == genericInterface);
            return found != null ? found.GetGenericArguments() : null;
        }
    }
}
