namespace Valroren.RemoteConfig
{
    /// <summary>
    /// The economy values the game reads. Each comes from the current key ("...New") and, when that
    /// key has no valid value, from the older key its Legacy class reads.
    /// </summary>
    public static class ValrorenEconomyRemoteConfig
    {
        /// <summary>
        /// The global reader, the one with a Legacy pair (this namespace's copy stays out of the build).
        /// </summary>
        public static global::Match3RemoteConfig GetMatch3RemoteConfig()
        {
            return global::Match3RemoteConfig.GetConfig() ?? Match3RemoteConfigLegacy.GetConfig();
        }

        public static BoosterRemoteConfig GetBoosterRemoteConfig()
        {
            return BoosterRemoteConfig.GetConfig() ?? BoosterRemoteConfigLegacy.GetConfig();
        }

        public static LivesRemoteConfig GetLivesRemoteConfig()
        {
            return LivesRemoteConfig.GetConfig() ?? LivesRemoteConfigLegacy.GetConfig();
        }

        public static AdsRemoteConfig GetAdsRemoteConfig()
        {
            return AdsRemoteConfig.GetConfig() ?? AdsRemoteConfigLegacy.GetConfig();
        }

        public static MapVideoAdRemoteConfig GetMapVideoAdRemoteConfig()
        {
            return MapVideoAdRemoteConfig.GetConfig() ?? MapVideoAdRemoteConfigLegacy.GetConfig();
        }

        public static FacebookConnectRewardRemoteConfig GetFacebookConnectRewardRemoteConfig()
        {
            return FacebookConnectRewardRemoteConfig.GetConfig() ?? FacebookConnectRewardRemoteConfigLegacy.GetConfig();
        }
    }
}
