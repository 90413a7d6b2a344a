// Stand-in replacement for the JsonFx library: how members map to JSON names (written from the game's calls).
using System.Reflection;

namespace JsonFx.Serialization
{
    /// <summary>
    /// Decides, for each public field or property, whether it is read and written and under what
    /// JSON name.
    /// </summary>
    public interface IResolverStrategy
    {
        bool IsIgnored(MemberInfo member);

        string GetName(MemberInfo member);
    }
}
