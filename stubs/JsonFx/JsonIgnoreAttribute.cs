// Stand-in replacement for the JsonFx library: the attribute that keeps a member out of JSON (written from the game's calls).
using System;

namespace JsonFx.Json
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class JsonIgnoreAttribute : Attribute
    {
    }
}
