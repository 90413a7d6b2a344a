/*
 * Holds ad settings passed in through the constructor and never replaced: parameters per network,
 * keyed by network name then parameter name, plus a mediation config.
 */
using System.Collections.Generic;

namespace FendaDex.Ads.Config
{
    internal class AdConfig
    {
        public AdConfig(IDictionary<string, Dictionary<string, string>> networkSpecificConfig,
                        AdMediationConfig mediationConfig)
        {
            NetworkSpecificConfig = networkSpecificConfig;
            MediationConfig = mediationConfig;
        }

        /// <summary>
        /// The JSON parser leaves this null when the file lists no networks.
        /// </summary>
        public IDictionary<string, Dictionary<string, string>> NetworkSpecificConfig { get; private set; }

        public AdMediationConfig MediationConfig { get; private set; }
    }
}
