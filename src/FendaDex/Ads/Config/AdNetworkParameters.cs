using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

namespace FendaDex.Ads.Config
{
    /// <summary>
    /// The "networkParams" object of one network in the ads config (app id or key, placement ids
    /// per location), keyed by parameter name.
    /// </summary>
    public class AdNetworkParameters
    {
        public AdNetworkParameters(Dictionary<string, JSONNode> specificInfo)
        {
            SpecificInfo = specificInfo;
        }

        public Dictionary<string, JSONNode> SpecificInfo { get; private set; }

        public override string ToString()
        {
            if (SpecificInfo == null)
            {
                return "{}";
            }

            return "{" + string.Join(", ", SpecificInfo.Select(pair => pair.Key + ": " + pair.Value.ToString())) + "}";
        }
    }
}
