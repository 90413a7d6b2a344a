/*
 * Per-context settings that hold a set of network name strings.
 */
using System.Collections.Generic;

namespace FendaDex.Ads.Config
{
    internal class AdContextConfig
    {
        public HashSet<string> NetworkFilter { get; private set; }
    }
}
