// Stand-in for the AppsFlyer SDK (global class AppsFlyer): keeps the settings the game passes; no tracking is sent.
public static class AppsFlyer
{
    public static bool IsDebug { get; private set; }
    public static string DevKey { get; private set; }
    public static string AppId { get; private set; }
    public static bool Initialized { get; private set; }
    public static string ConversionDataCallbackObject { get; private set; }
    public static string GcmProjectNumber { get; private set; }

    public static void setIsDebug(bool shouldEnable)
    {
        IsDebug = shouldEnable;
    }

    public static void setAppsFlyerKey(string key)
    {
        DevKey = key;
    }

    public static void setAppID(string appleAppId)
    {
        AppId = appleAppId;
    }

    public static void init(string key)
    {
        DevKey = key;
        Initialized = true;
    }

    public static void loadConversionData(string callbackObject)
    {
        ConversionDataCallbackObject = callbackObject;
    }

    public static void setGCMProjectNumber(string googleGCMNumber)
    {
        GcmProjectNumber = googleGCMNumber;
    }
}
