/// <summary>
/// Returns the config stored under the "ShopRemoteConfig" key, typed as this subclass.
/// </summary>
public class ShopRemoteConfigLegacy : ShopRemoteConfig
{
    public static ShopRemoteConfigLegacy GetConfig()
    {
        return GetConfig<ShopRemoteConfigLegacy>("ShopRemoteConfig");
    }
}
