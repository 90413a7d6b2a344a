using System;
using System.Collections.Generic;

namespace FendaDex.Ads
{
    /// <summary>
    /// Names of the ad types as the ads config and the analytics write them: the lower-case enum
    /// name ("interstitial", "rewarded", "banner", "native").
    /// </summary>
    public static class GarmeRixConverter
    {
        private static readonly Dictionary<GarmeRix, string> NamesByType = new Dictionary<GarmeRix, string>
        {
            { GarmeRix.Interstitial, "interstitial" },
            { GarmeRix.Rewarded, "rewarded" },
            { GarmeRix.Banner, "banner" },
            { GarmeRix.Native, "native" },
        };

        public static IEnumerable<string> GetAdTypeNames()
        {
            return NamesByType.Values;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for a name that is no ad type.
        /// </summary>
        public static GarmeRix StringToAdType(string adTypeName)
        {
            foreach (var pair in NamesByType)
            {
                if (pair.Value == adTypeName)
                {
                    return pair.Key;
                }
            }

            throw new ArgumentOutOfRangeException(nameof(adTypeName), adTypeName, "Unknown ad type");
        }

        public static string AdTypeToString(this GarmeRix adType)
        {
            return NamesByType[adType];
        }
    }
}
