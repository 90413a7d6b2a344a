namespace FendaDex
{
    /// <summary>
    /// Turns objects into JSON and back, and keeps them saved under a key. Public fields and
    /// properties are written; JsonFx's JsonName and JsonIgnore attributes (and the TPSerialize*
    /// attributes derived from them) rename or skip members.
    /// </summary>
    public interface ITPObjectSerializer
    {
        /// <summary>
        /// Saves value as JSON under key, replacing what was saved there.
        /// </summary>
        void SerializeAndSave<T>(string key, T value);

        /// <summary>
        /// The object saved under key, or default(T) when nothing (or nothing readable) is saved
        /// there.
        /// </summary>
        T LoadAndDeserialize<T>(string key);

        string SerializeToJson(object value);

        /// <summary>
        /// default(T) for null, empty or invalid JSON; invalid JSON is also logged as an error.
        /// </summary>
        T DeserializeFromJson<T>(string json);
    }
}
