/*
 * Holds the parsed ads config: each network's parameters, the identifier of the JSON it came from
 * and each ad type's mediation config. ToString renders all of it as an indented text dump.
 */
using System.Collections.Generic;
using System.Text;

namespace FendaDex.Ads.Config
{
    /// <summary>
    /// The parsed ads config: the parameters of each network, the identifier of the JSON it came
    /// from and the mediation config of each served ad type.
    /// </summary>
    internal class AdsConfig
    {
        /// <summary>
        /// Stores the passed dictionaries themselves, so later changes to them show through the
        /// properties. Null is accepted, and ToString skips a null section.
        /// </summary>
        public AdsConfig(Dictionary<AdNetworkId, AdNetworkParameters> networkParameters, string identifier,
            Dictionary<AdType, AdTypeMediationConfig> mediationConfigs)
        {
            NetworkParameters = networkParameters;
            Identifier = identifier;
            MediationConfigs = mediationConfigs;
        }

        public IDictionary<AdNetworkId, AdNetworkParameters> NetworkParameters { get; private set; }

        public string Identifier { get; private set; }

        public IDictionary<AdType, AdTypeMediationConfig> MediationConfigs { get; private set; }

        /// <summary>
        /// Readable dump for the debug screen.
        /// </summary>
        public override string ToString()
        {
            // Builds two sections. Networks are indented two spaces. Each ad type is indented two
            // spaces with its locations at four, e.g. "  Rewarded (time to first ad: 30 s)"
            // followed by "    <location>: <location config>".
            var text = new StringBuilder();
            text.AppendLine("Identifier: " + Identifier);

            text.AppendLine("Networks:");
            if (NetworkParameters != null)
            {
                foreach (var network in NetworkParameters)
                {
                    text.AppendLine("  " + network.Key + ": " + network.Value);
                }
            }

            text.AppendLine("Ad types:");
            if (MediationConfigs != null)
            {
                foreach (var type in MediationConfigs)
                {
                    text.AppendLine("  " + type.Key + " (time to first ad: " + type.Value.TimeToFirstAd.TotalSeconds + " s)");
                    // An ad type with no location map still gets its heading line; only its
                    // location lines are skipped.
                    if (type.Value.LocationsConfig == null)
                    {
                        continue;
                    }

                    foreach (var location in type.Value.LocationsConfig)
                    {
                        text.AppendLine("    " + location.Key + ": " + location.Value);
                    }
                }
            }

            return text.ToString();
        }
    }
}
