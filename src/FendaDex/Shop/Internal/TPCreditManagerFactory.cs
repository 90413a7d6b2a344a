/*
 * Builds a TPCreditManager from the given serializer and remote config, supplying FenviZo.Instance
 * as the timer factory for its delayed saving.
 */
using Assets.Scripts.Library.Runtime.FendaDex.ConfigsAndSetup;
using FendaDex.ConfigsAndSetup;

namespace FendaDex.Shop.Internal
{
    internal static class TPCreditManagerFactory
    {
        public static TPCreditManager Create(ITPObjectSerializer serializer, IRemoteConfig remoteConfig)
        {
            return new TPCreditManager(serializer, remoteConfig, FenviZo.Instance);
        }
    }    
}
