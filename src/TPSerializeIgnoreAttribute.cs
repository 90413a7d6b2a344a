/*
 * Marks members that JsonFx serialization skips, through its JsonIgnoreAttribute base.
 */
using JsonFx.Json;
using UnityEngine;

public class TPSerializeIgnoreAttribute : JsonIgnoreAttribute
{
}
