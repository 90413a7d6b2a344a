// Stand-in replacement for the JsonFx library: the System.Text.Json options that reader and writer share, with the members chosen and named by a resolver.
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using JsonFx.Serialization;

namespace JsonFx.Json
{
    internal static class JsonOptions
    {
        /// <summary>
        /// Public fields and properties, each left out or renamed as the resolver says.
        /// </summary>
        public static JsonSerializerOptions For(IResolverStrategy resolver)
        {
            var typeInfoResolver = new DefaultJsonTypeInfoResolver();
            typeInfoResolver.Modifiers.Add(typeInfo =>
            {
                if (typeInfo.Kind != JsonTypeInfoKind.Object)
                {
                    return;
                }

                for (int i = typeInfo.Properties.Count - 1; i >= 0; i--)
                {
                    var member = (MemberInfo)typeInfo.Properties[i].AttributeProvider;
                    if (resolver.IsIgnored(member))
                    {
                        typeInfo.Properties.RemoveAt(i);
                    }
                    else
                    {
                        typeInfo.Properties[i].Name = resolver.GetName(member);
                    }
                }
            });

            return new JsonSerializerOptions
            {
                IncludeFields = true,
                PropertyNameCaseInsensitive = true,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                TypeInfoResolver = typeInfoResolver
            };
        }
    }
}
