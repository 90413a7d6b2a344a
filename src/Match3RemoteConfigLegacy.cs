/// <summary>
/// Returns the config stored under the "Match3RemoteConfig" key, typed as this subclass.
/// </summary>
public class Match3RemoteConfigLegacy : Match3RemoteConfig
{
    public static Match3RemoteConfigLegacy GetConfig()
    {
        return GetConfig<Match3RemoteConfigLegacy>("Match3RemoteConfig");
    }
}
