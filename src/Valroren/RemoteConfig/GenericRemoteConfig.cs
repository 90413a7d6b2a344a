using FendaDex;
using Valroren.Utils;

namespace Valroren.RemoteConfig
{
    /// <summary>
    /// Base of the remote config readers of this namespace: the remote value of a key is a JSON
    /// object whose fields map onto T by name.
    /// </summary>
    public abstract class GenericRemoteConfig<T> where T : GenericRemoteConfig<T>
    {
        /// <summary>
        /// Reads the key named after the class, e.g. "Match3TutorialRemoteConfig".
        /// </summary>
        public static T GetConfig()
        {
            return GetConfig(typeof(T).Name);
        }

        /// <summary>
        /// Null when the value is missing or is not valid JSON, after the assert logs it.
        /// </summary>
        protected static T GetConfig(string key)
        {
            string rawConfig = TalriDor.RemoteConfig.GetValue(key);
            T remoteConfig = JsonUtils.DeserializeObject<T>(rawConfig);
            FenleLix.Assert(remoteConfig != null, typeof(T).Name + ": Default json is invalid!", DebugLayerDefine.ERROR);
            return remoteConfig;
        }
    }
}
