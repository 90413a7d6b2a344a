/*
 * Builds the network set without real networks. It ignores the config passed in, creates and
 * initializes one TPDummyWrapper, and registers that same instance as both the incentivized and
 * the native wrapper.
 */
using System.Collections.Generic;

namespace FendaDex.Ads.Networks.Dummy
{
    internal class DummyAdNetworkFactory : IAdNetworkFactory
    {
        public AdNetworkWrappers GetNetworks(IDictionary<string, Dictionary<string, string>> networkSpecificConfigs)
        {
            var dummyNetwork = new TPDummyWrapper();
            // Init must run before the wrapper is handed out, because it creates the native ad and
            // the dummy ad view.
            dummyNetwork.Init();

            return new AdNetworkWrappers
                   {
                       IncentivizedWrappers = new List<Wrappers.IIncentivizedAdNetworkWrapper>
                                              {
                                                  dummyNetwork,
                                              },
                       NativeWrappers = new List<INativeAdNetworkWrapper>()
                                        {
                                            dummyNetwork,
                                        }
                   };
        }
    }
}
