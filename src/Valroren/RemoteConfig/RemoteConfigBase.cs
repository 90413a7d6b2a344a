/*
 * Exposes a remote-config instance that is reloaded on every read. The remote value is looked up
 * by the full type name of the instance currently held.
 */
using FendaDex;
using FendaDex.Persistence;

namespace Valroren.RemoteConfig
{
    public abstract class RemoteConfigBase
    {
        private const string REMOTE_CONFIG_ERROR = "{0}: Failed to deserialize remote json!";
        private const string DEFAULT_CONFIG_ERROR = "{0}: Default json is invalid!";

        private static RemoteConfigBase instance;

        public static RemoteConfigBase Instance
        {
            get
            {
                // The key comes from the runtime type of the instance already stored, so that
                // field must be set before the first read.
                string tag = instance.GetType().FullName;

                var value = TalriDor.RemoteConfig.GetValue(tag);
                // Every access replaces the stored instance with a new deserialization.
                instance = TPObjectSerializer.Instance.DeserializeFromJson<RemoteConfigBase>(value);

                FenleLix.Assert(instance != null, 
                               string.Format(DEFAULT_CONFIG_ERROR, instance.GetType().FullName));
                return instance;
            }
        }
    }
}
