/*
 * Maps ad locations to network placement ids in both directions, starting from a location-to-id
 * dictionary that can be read from the per-ad-type section of a network's JSON config. The forward
 * map is the caller's dictionary, kept by reference. The reverse index groups the locations that
 * share a placement id and is built once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FendaDex.Ads
{
    class LocationPlacementIdMap
    {
        readonly Dictionary<AdLocation, string> placementByLocation;
        readonly Dictionary<string, HashSet<AdLocation>> locationsByPlacement;

        public LocationPlacementIdMap(Dictionary<AdLocation, string> placementMap)
        {
            Extensions.ThrowIfNull(placementMap, nameof(placementMap));

            // The dictionary is stored, not copied, so later changes by the caller show up in
            // forward lookups but not in the reverse index.
            placementByLocation = placementMap;
            locationsByPlacement = new Dictionary<string, HashSet<AdLocation>>(placementMap.Count);

            foreach (var curPair in placementMap)
            {
                var location = curPair.Key;
                var placementId = curPair.Value;

                // Several locations can share one placement id, so each id maps to a set of
                // locations.
                locationsByPlacement
                   .Ensure(placementId, () => new HashSet<AdLocation>());

                locationsByPlacement[placementId].Add(location);
            }
        }

        public int Count => placementByLocation?.Count ?? 0;

        /// <summary>
        /// Key of each ad type's section in the network config. An ad type not listed here makes
        /// the indexer in TryGetPlacementMapFromNetworkConfig throw KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<AdType, string> AdTypeConfigKeys = new Dictionary<AdType, string>
        {
            { AdType.Banner, "bannerIds" },
            { AdType.Native, "nativeIds" },
            { AdType.Interstitial, "interstitialIds" },
            { AdType.Rewarded, "incentivizedInterstitialIds" },
        };

        public static bool TryGetPlacementMapFromNetworkConfig(
            Dictionary<string, SimpleJSON.JSONNode> networksConfig,
            AdType adType,
            ITPObjectSerializer jsonDeserializer,
            out Dictionary<AdLocation, string> placementMap)
        {
            Extensions.ThrowIfNull(networksConfig, nameof(networksConfig));
            Extensions.ThrowIfNull(jsonDeserializer, nameof(jsonDeserializer));

            var adTypeStr = AdTypeConfigKeys[adType];

            if (!networksConfig.TryGetValue(adTypeStr, out var adTypeConfig))
            {
                FenleLix.Log(Extensions.FormatInvariant("There is no configuration defined for {0} ad type.", adTypeStr));
                placementMap = null;
                return false;
            }

            placementMap = new Dictionary<AdLocation, string>();

            // Each key of the ad type's JSON object becomes an AdLocation, and its value becomes
            // the placement id.
            foreach (string curLocationName in adTypeConfig.AsObject.GetKeys())
            {
                placementMap.Add(new AdLocation(curLocationName), adTypeConfig[curLocationName].Value);
            }

            return true;
        }

        public string GetPlacementIdFromLocation(AdLocation location)
        {
            // An unknown location and an empty placement id both throw ArgumentException.
            if (!placementByLocation.TryGetValue(location, out var placementId)
                || string.IsNullOrEmpty(placementId))
            {
                throw new ArgumentException(
                    Extensions.FormatInvariant("Screen: {0} does not exist in the current configuration", location));
            }

            return placementId;
        }

        public IEnumerable<AdLocation> GetAllLocations()
        {
            // Returns a new set, so changes a caller makes to it do not reach the map.
            return new HashSet<AdLocation>(placementByLocation.Keys);
        }

        public IEnumerable<string> GetAllPlacementIds()
        {
            // Live view of the reverse index's keys.
            return locationsByPlacement.Keys;
        }

        /// <summary>
        /// Gets the locations that are affected by a change to given placement ID.
        /// </summary>
        /// <param name="placementId">Placement identifier.</param>
        /// <returns>Locations to which the placement ID is assigned.</returns>
        public IEnumerable<AdLocation> GetLocationsFromPlacementId(string placementId)
        {
            Extensions.ThrowIfNullOrEmpty(placementId, nameof(placementId));

            if (!locationsByPlacement.TryGetValue(placementId, out var locations))
            {
                throw new ArgumentException(
                    Extensions.FormatInvariant("PlacementId: {0} does not have any corresponding locations", placementId));
            }

            // Returns the stored set itself, not a copy.
            return locations;
        }
    }
}
