// Stand-in replacement for the JsonFx library: the default resolver, honouring JsonName and JsonIgnore (written from the game's calls).
using System.Reflection;
using JsonFx.Serialization;

namespace JsonFx.Json
{
    /// <summary>
    /// A member marked JsonIgnore (or a subclass) is skipped; one marked JsonName (or a subclass)
    /// uses that name. Derive from it to change either rule.
    /// </summary>
    public class JsonResolverStrategy : IResolverStrategy
    {
        public virtual bool IsIgnored(MemberInfo member)
        {
            return member.IsDefined(typeof(JsonIgnoreAttribute), true);
        }

        public virtual string GetName(MemberInfo member)
        {
            var attribute = member.GetCustomAttribute<JsonNameAttribute>(true);
            return attribute != null && !string.IsNullOrEmpty(attribute.Name) ? attribute.Name : member.Name;
        }
    }
}
