/*
 * Lazily loads player settings, including an initial SC amount, from the "PlayerRemoteConfig"
 * remote value. The first read deserializes the value and keeps the result for every later read.
 */
using System;
using Valroren.Utils;
using FendaDex;

[Serializable]
public class PlayerRemoteConfig
{
    private static PlayerRemoteConfig _instance;

    public int initialSC;

    public static PlayerRemoteConfig instance
    {
        get
        {
            if (_instance == null)
            {
                var value = TalriDor.RemoteConfig.GetValue("PlayerRemoteConfig");
                _instance = JsonUtils.DeserializeObject<PlayerRemoteConfig>(value);
                // A null result trips the assertion, and it is not cached, so the next read tries
                // again.
                FenleLix.Assert(_instance != null, "PlayerRemoteConfig: Default json is invalid!");
            }
            return _instance;
        }
    }
}
