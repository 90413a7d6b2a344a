using System;
using System.Collections.Generic;

namespace FendaDex.Ads
{
    /// <summary>
    /// Names of the ad types as the ads config and the analytics write them: the lower-case enum
    /// name ("interstitial", "rewarded", "banner", "native").
    /// </summary>
    public static class AdTypeConverter
    {
        private static readonly Dictionary<AdType, string> NamesByType = new Dictionary<AdType, string>
        {
            { AdType.Interstitial, "interstitial" },
            { AdType.Rewarded, "rewarded" },
            { AdType.Banner, "banner" },
            { AdType.Native, "native" },
        };

        public static IEnumerable<string> GetAdTypeNames()
        {
            return NamesByType.Values;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for a name that is no ad type.
        /// </summary>
        public static AdType StringToAdType(string adTypeName)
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

        public static string AdTypeToString(this AdType adType)
        {
            return NamesByType[adType];
        }
    }
}
