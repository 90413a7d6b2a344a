// Stand-in replacement for the JsonFx library: the attribute that renames a member in JSON (written from the game's calls).
using System;

namespace JsonFx.Json
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class JsonNameAttribute : Attribute
    {
        public JsonNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
