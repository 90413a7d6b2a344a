// Stand-in for the AppsFlyer SDK (global class AppsFlyer): takes the settings the game passes; no tracking is sent.
public static class AppsFlyer
{
    public static void setIsDebug(bool shouldEnable)
    {
    }

    public static void setAppsFlyerKey(string key)
    {
    }

    public static void setAppID(string appleAppId)
    {
    }

    public static void init(string key)
    {
    }

    public static void loadConversionData(string callbackObject)
    {
    }

    public static void setGCMProjectNumber(string googleGCMNumber)
    {
    }
}
