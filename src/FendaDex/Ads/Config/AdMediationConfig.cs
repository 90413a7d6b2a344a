/*
 * Maps each ad context key to its settings. The map reference is set only in the constructor.
 */
using System.Collections.Generic;

namespace FendaDex.Ads.Config
{
    internal class AdMediationConfig
    {
        public AdMediationConfig(IDictionary<AdContextKey, AdContextConfig> contextsConfig)
        {
            ContextsConfig = contextsConfig;
        }

        public IDictionary<AdContextKey, AdContextConfig> ContextsConfig { get; private set; }
    }
}
