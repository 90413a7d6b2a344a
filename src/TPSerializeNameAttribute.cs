/*
 * Gives a member the given serialized name through JsonFx's JsonNameAttribute.
 */
using JsonFx.Json;

public class TPSerializeNameAttribute : JsonNameAttribute
{
    public TPSerializeNameAttribute(string name) : base(name)
    {
    }
}
