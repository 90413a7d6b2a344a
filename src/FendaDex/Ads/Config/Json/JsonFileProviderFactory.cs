namespace FendaDex.Ads.Config.Json
{
    /// <summary>
    /// Picks the source of the ads config JSON: the game server.
    /// </summary>
    internal static class JsonFileProviderFactory
    {
        public static IJsonFileProvider Create()
        {
            return new RemoteFileProvider();
        }
    }
}
