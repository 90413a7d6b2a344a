/*
 * Turns the ads configuration JSON into an AdsConfig, or returns null after logging the
 * validator's errors when the text is rejected. Parse walks the "ads_json" object in a fixed
 * order. ParseConfigs builds per-type defaults and empty location tables, ParseNetworks reads
 * enabled networks and their per-type mediation defaults, and ParseTypes fills the location tables
 * from those network sets. The two trim steps then drop empty locations, empty types and networks
 * no location refers to. Dictionaries made by the first steps are passed on as out parameters and
 * changed by later ones, so each step depends on the output of the step before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using FendaDex.Ads.Config.Json.Validation;

namespace FendaDex.Ads.Config.Json.Parse
{
    internal class AdsConfigParser : IAdsConfigParser
    {
        private readonly FendaDex.Ads.Config.Json.Validation.IJsonValidator validator;

        /// <summary>
        /// Key names in the JSON. The three templates below take an ad type name, so for a type T
        /// they become "TBackfillPriority", "TWeight" and "TTryNext" on a network object.
        /// </summary>
        private const string ADSCONFIG_NODE = "ads_json";
        private const string CONFIGS_NODE = "configs";
        private const string NETWORKS_NODE = "networks";
        private const string TYPES_NODE = "types";
        private const string JSON_IDENTIFIER = "jsonIdentifier";
        private const string BACKFILL_PRIORITY_PARAMETER = "{0}BackfillPriority";
        private const string WEIGHT_PARAMETER = "{0}Weight";
        private const string TRY_NEXT_PARAMETER = "{0}TryNext";
        /// <summary>
        /// Cut-off stored for a location whose "ignoreCutOff" flag is true, in place of the type's
        /// default cut-off.
        /// </summary>
        private const int IGNORED_CUTOFF_IN_SECONDS = 0;
        private const string NETWORK_NAME = "name";

        public AdsConfigParser(FendaDex.Ads.Config.Json.Validation.IJsonValidator validator)
        {
            validator.ThrowIfNull(nameof(validator));
            this.validator = validator;
        }

        /// <summary>
        /// Returns null when validation fails. Otherwise the steps below must run in this order,
        /// because ParseNetworks reads the defaults from ParseConfigs and ParseTypes reads the
        /// per-type network sets from ParseNetworks.
        /// </summary>
        public AdsConfig Parse(string json)
        {
            if (!IsJsonValid(json))
            {
                return null;
            }

            var rootNode = JSON.Parse(json);
            var adsConfigNode = rootNode[ADSCONFIG_NODE];
            var configsNode = adsConfigNode[CONFIGS_NODE];
            var typesNode = adsConfigNode[TYPES_NODE];
            var networkNode = adsConfigNode[NETWORKS_NODE];
            var jsonIdentifier = configsNode[JSON_IDENTIFIER].Value;
            // Every known ad type name is processed, whether or not the JSON mentions it. Types
            // without networks are skipped in ParseTypes and later removed by TrimMediationConfig.
            var adTypeNames = AdTypeConverter.GetAdTypeNames();


            ParseConfigs(adTypeNames, configsNode, out var locationConfigByType, out var mediationConfigs,
                out var defaultConfigsByType);

            ParseNetworks(networkNode, defaultConfigsByType, out var defaultNetworkMediation,
                out var networksParameters);

            ParseTypes(adTypeNames, typesNode, locationConfigByType, defaultConfigsByType, defaultNetworkMediation);

            TrimMediationConfig(mediationConfigs);
            TrimNetworkParameters(networksParameters, mediationConfigs);

            var adsConfig = new AdsConfig(networksParameters, jsonIdentifier, mediationConfigs);
            return adsConfig;
        }

        /// <summary>
        /// Collects every network id named in any remaining location's filter, then removes
        /// parameter entries for all others. The keys are copied to a list first so the dictionary
        /// can be changed inside the loop.
        /// </summary>
        private void TrimNetworkParameters(Dictionary<AdNetworkId, AdNetworkParameters> networksParameters, Dictionary<AdType, AdTypeMediationConfig> mediationConfigs)
        {
            // Remove all unused networks.
            var usedNetworks = new HashSet<AdNetworkId>();
            foreach (var typeConfig in mediationConfigs.Values)
            {
                foreach (var locationConfig in typeConfig.LocationsConfig.Values)
                {
                    foreach (var networkId in locationConfig.NetworkFilter.Keys)
                    {
                        usedNetworks.Add(networkId);
                    }
                }
            }

            var networkIds = networksParameters.Keys.ToList();
            foreach (var networkId in networkIds)
            {
                if (!usedNetworks.Contains(networkId))
                {
                    networksParameters.Remove(networkId);
                }
            }
        }

        /// <summary>
        /// Removes locations whose network filter is empty, then removes any type left with no
        /// locations, so a type that no enabled network supports drops out of the result. Keys are
        /// copied with ToList so removal during the loop is allowed.
        /// </summary>
        private void TrimMediationConfig(Dictionary<AdType, AdTypeMediationConfig> mediationConfigs)
        {
            var adTypes = mediationConfigs.Keys.ToList();
            foreach (var adType in adTypes)
            {
                var locationsConfig = mediationConfigs[adType].LocationsConfig;

                var locations = locationsConfig.Keys.ToList();
                foreach (var location in locations)
                {
                    if (locationsConfig[location].NetworkFilter.Count == 0)
                    {
                        locationsConfig.Remove(location);
                    }
                }

                if (locationsConfig.Count == 0)
                {
                    mediationConfigs.Remove(adType);
                }
            }
        }

        /// <summary>
        /// Fills each type's location table from the "types" node. A location without its own
        /// "networks" list uses every network enabled for the type, and a location with one gets
        /// ParseNetworkFilter's narrowed set. Disabled locations are left out. When the JSON does
        /// not define a Default location, one is added from the type defaults, with the full
        /// network set and no cap.
        /// </summary>
        private void ParseTypes(IEnumerable<string> adTypeNames, JSONNode typesNode,
            Dictionary<AdType, Dictionary<AdLocation, AdLocationMediationConfig>> locationConfigByType,
            Dictionary<AdType, DefaultConfigValues> defaultConfigsByType,
            Dictionary<AdType, Dictionary<AdNetworkId, AdNetworkMediationConfig>> defaultNetworkMediation)
        {
            foreach (var adType in adTypeNames)
            {
                var adTypeEnum = AdTypeConverter.StringToAdType(adType);
                if (!defaultNetworkMediation.TryGetValue(adTypeEnum,
                    out var networkFilter))
                {
                    // No network use said ad type.
                    continue;
                }

                // Only the enum's default value has its key in "types" written with an extra "s";
                // other types use their name unchanged.
                var adTypeName = adTypeEnum != default(AdType) ? adType : adType + "s";
                var typeInfo = typesNode[adTypeName];

                var locationParameters = locationConfigByType[adTypeEnum];
                var defaultValues = defaultConfigsByType[adTypeEnum];
                if (typeInfo != null)
                {
                    foreach (string locationName in typeInfo.AsObject.GetKeys())
                    {
                        var location = new AdLocation(locationName);
                        var locationNode = typeInfo[locationName].AsObject;
                        var locationNetworkFilter = locationNode[NETWORKS_NODE];
                        Dictionary<AdNetworkId, AdNetworkMediationConfig> currentLocationNetworks;
                        if (locationNetworkFilter == null)
                        {
                            currentLocationNetworks = networkFilter;
                        }
                        else
                        {
                            currentLocationNetworks = ParseNetworkFilter(locationNetworkFilter, networkFilter, adType);
                        }

                        // A location with "enabled": false is not stored. If it is the Default
                        // location, the fallback below replaces it.
                        if (!ConfigIsEnabled(locationNode))
                        {
                            continue;
                        }

                        var locationConfig = ParseLocationConfig(locationNode, defaultValues, currentLocationNetworks);
                        locationParameters[location] = locationConfig;
                    }
                }

                // Ensures every type that reached this point has a Default location.
                if (!locationParameters.ContainsKey(AdLocation.Default))
                {
                    locationParameters[AdLocation.Default] = new AdLocationMediationConfig(networkFilter,
                        defaultValues.CutOffInSeconds, defaultValues.InitialLoadPriority,
                        defaultValues.TimeToFirstLoad, defaultValues.LoadCutOffTimer, default);
                }
            }
        }

        /// <summary>
        /// Each field falls back to the type default when its key is absent. For example, with
        /// "ignoreCutOff": true the cut-off is 0 whatever the default is. A cap of {"amount": 3,
        /// "period": 1.5} yields Amount 3 and a 90-minute Period, and without "cap" the cap stays
        /// null.
        /// </summary>
        private static AdLocationMediationConfig ParseLocationConfig(JSONClass locationNode,
            DefaultConfigValues currentTypeDefaultConfigs,
            Dictionary<AdNetworkId, AdNetworkMediationConfig> networkFilter)
        {
            var ignoreCutOff = locationNode["ignoreCutOff"].AsBool;
            var cutOffInSeconds = !ignoreCutOff ? currentTypeDefaultConfigs.CutOffInSeconds : IGNORED_CUTOFF_IN_SECONDS;

            var initialLoadPriorityNode = locationNode["initialLoadPriority"];
            var initialLoadPriority = initialLoadPriorityNode != null
                ? initialLoadPriorityNode.AsInt
                : currentTypeDefaultConfigs.InitialLoadPriority;

            var timeToFirstLoadNode = locationNode["timeToFirstLoad"];
            var timeToFirstLoad = timeToFirstLoadNode != null
                ? timeToFirstLoadNode.AsDouble
                : currentTypeDefaultConfigs.TimeToFirstLoad;

            var loadCutOffTimerNode = locationNode["loadCutOffTimer"];
            var loadCutOffTimer = loadCutOffTimerNode != null
                ? loadCutOffTimerNode.AsDouble
                : currentTypeDefaultConfigs.LoadCutOffTimer;

            var capNode = locationNode["cap"];
            AdCapParameters? capParameters = null;
            if (capNode != null)
            {
                capNode = capNode.AsObject;
                var amountNode = capNode["amount"];
                var periodNode = capNode["period"];
                capParameters = new AdCapParameters
                {
                    Amount = amountNode.AsInt,
                    Period = TimeSpan.FromHours(periodNode.AsDouble)
                };
            }

            var locationConfig = new AdLocationMediationConfig(networkFilter, cutOffInSeconds,
                initialLoadPriority, timeToFirstLoad, loadCutOffTimer, capParameters);
            return locationConfig;
        }

        /// <summary>
        /// Builds the set of networks a single location may use. Each array entry is either a plain
        /// network name or an object with "name" plus per-type overrides. Names not enabled for
        /// this ad type are skipped, so a list of only unknown names gives an empty set and
        /// TrimMediationConfig later removes the location.
        /// </summary>
        private Dictionary<AdNetworkId, AdNetworkMediationConfig> ParseNetworkFilter(JSONNode filterNode,
            Dictionary<AdNetworkId, AdNetworkMediationConfig> currentTypeNetworkParameters, string typeName)
        {
            Dictionary<AdNetworkId, AdNetworkMediationConfig> mediationNetworks =
                new Dictionary<AdNetworkId, AdNetworkMediationConfig>();
            foreach (var childNode in filterNode.Childs)
            {
                var currentChild = childNode.AsObject;
                var containsNameInfo = currentChild != null;
                var networkName = containsNameInfo ? currentChild[NETWORK_NAME].Value : childNode.Value;
                if (!currentTypeNetworkParameters.ContainsKey(networkName))
                {
                    continue;
                }

                // Using the parsed default values to set unfilled values on new config
                var networkConfig = currentTypeNetworkParameters[networkName];
                // Only object entries can carry overrides; a plain name keeps the type-level
                // config unchanged.
                if (containsNameInfo)
                {
                    var currentTypeConfigs = currentChild;
                    networkConfig =
                        ParseNetworkConfigs(typeName, currentTypeConfigs, networkConfig);
                }

                mediationNetworks[networkName] = networkConfig;
            }

            return mediationNetworks;
        }

        /// <summary>
        /// Reads each enabled network and puts its free-form "networkParams" into
        /// networksParameters. For every ad type in its "type" array, it stores under that type a
        /// mediation config built from the type defaults plus the network's per-type keys. A
        /// disabled network adds nothing, and a later entry with the same name overwrites the
        /// earlier one.
        /// </summary>
        private void ParseNetworks(JSONNode networksNode, Dictionary<AdType, DefaultConfigValues> defaultConfigsByType,
            out Dictionary<AdType, Dictionary<AdNetworkId, AdNetworkMediationConfig>> defaultNetworkMediation,
            out Dictionary<AdNetworkId, AdNetworkParameters> networksParameters)
        {
            defaultNetworkMediation =
                new Dictionary<AdType, Dictionary<AdNetworkId, AdNetworkMediationConfig>>();
            networksParameters = new Dictionary<AdNetworkId, AdNetworkParameters>();
            foreach (var uncastedNode in networksNode.Childs)
            {
                var currentNode = uncastedNode.AsObject;
                if (!ConfigIsEnabled(currentNode))
                {
                    continue;
                }

                var networkId = new AdNetworkId(currentNode[NETWORK_NAME].Value);
                networksParameters[networkId] = ParseNetworkSpecificParameters(currentNode);
                var typesNode = currentNode["type"].Childs;
                foreach (var typeNode in typesNode)
                {
                    AdType typeValueType;
                    try
                    {
                        // Type strings the converter rejects are ignored, so one unknown type does
                        // not stop the network's other types.
                        typeValueType = AdTypeConverter.StringToAdType(typeNode.Value);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // As it is a foreach, this will go to the next node on the "type" array
                        continue;
                    }

                    // Creates the type's network table the first time any network lists that type.
                    var typeValue = defaultNetworkMediation.Ensure(typeValueType,
                        () => new Dictionary<AdNetworkId, AdNetworkMediationConfig>());
                    var defaultMediationConfig = defaultConfigsByType[typeValueType];
                    var parsedConfig =
                        ParseNetworkConfigs(typeNode, currentNode, defaultMediationConfig.NetworkConfig);
                    typeValue[networkId] = parsedConfig;
                }
            }
        }

        /// <summary>
        /// Copies every key of "networkParams" as its raw JSON node; a missing object gives an
        /// empty parameter set.
        /// </summary>
        private static AdNetworkParameters ParseNetworkSpecificParameters(JSONClass networkNode)
        {
            var parametersNode = networkNode["networkParams"].AsObject;
            Dictionary<string, JSONNode> specificParameters = new Dictionary<string, JSONNode>();
            if (parametersNode != null)
            {
                foreach (string parameterName in parametersNode.GetKeys())
                {
                    specificParameters[parameterName] = parametersNode[parameterName];
                }
            }

            var adNetworkParameters = new AdNetworkParameters(specificParameters);
            return adNetworkParameters;
        }

        /// <summary>
        /// For each known type, builds its DefaultConfigValues from configs[type] and an empty
        /// location table. It also builds the AdTypeMediationConfig, which is handed that same
        /// table object for ParseTypes to fill later.
        /// </summary>
        private static void ParseConfigs(IEnumerable<string> adTypeNames, JSONNode configsNode,
            out Dictionary<AdType, Dictionary<AdLocation, AdLocationMediationConfig>> locationConfigByType,
            out Dictionary<AdType, AdTypeMediationConfig> mediationConfigs,
            out Dictionary<AdType, DefaultConfigValues> defaultConfigsByType)
        {
            locationConfigByType = new Dictionary<AdType, Dictionary<AdLocation, AdLocationMediationConfig>>();
            mediationConfigs = new Dictionary<AdType, AdTypeMediationConfig>();
            defaultConfigsByType = new Dictionary<AdType, DefaultConfigValues>();
            foreach (var type in adTypeNames)
            {
                var adType = AdTypeConverter.StringToAdType(type);
                var currentTypeConfigs = configsNode[type];
                defaultConfigsByType[adType] = new DefaultConfigValues(adType, currentTypeConfigs);

                var typeWaterfallParameters = new Dictionary<AdLocation, AdLocationMediationConfig>();
                locationConfigByType[adType] = typeWaterfallParameters;
                // A first-view setting is kept only when both "location" and "adNetwork" are
                // present; otherwise it stays null.
                FirstViewConfig? firstViewConfig = default;
                var firstView = currentTypeConfigs["firstView"];
                if(firstView != null) {
                    var location = firstView["location"];
                    var adNetworkId = firstView["adNetwork"];
                    if(location != null && adNetworkId != null) {
                        firstViewConfig = new FirstViewConfig
                            {
                                Location = new AdLocation(location.Value),
                                AdNetworkId = new AdNetworkId(adNetworkId.Value)
                            };
                    }
                }

                var typeMediationConfig = new AdTypeMediationConfig(typeWaterfallParameters,
                    defaultConfigsByType[adType].TimeToFirstAd, firstViewConfig);
                mediationConfigs[adType] = typeMediationConfig;
            }
        }

        /// <summary>
        /// Looks up the per-type keys on the given node: for type T, "TBackfillPriority" as int,
        /// "TWeight" as int and "TTryNext" as double, each falling back to the default config.
        /// SecondsToAbortCache is never read from JSON and always comes from the defaults.
        /// </summary>
        private AdNetworkMediationConfig ParseNetworkConfigs(string typeName, JSONNode networkNode,
            AdNetworkMediationConfig defaultValues)
        {
            var type = typeName;
            var backfillNode = GetNetworkMediationParameter(type, BACKFILL_PRIORITY_PARAMETER, networkNode);
            var backfillPriority = backfillNode != null ? backfillNode.AsInt : defaultValues.Backfill;

            var weightNode = GetNetworkMediationParameter(type, WEIGHT_PARAMETER, networkNode);
            var weight = weightNode != null ? weightNode.AsInt : defaultValues.Weight;

            var tryNextTimeNode = GetNetworkMediationParameter(type, TRY_NEXT_PARAMETER, networkNode);
            var tryNextTime = tryNextTimeNode != null ? tryNextTimeNode.AsDouble : defaultValues.SecondsToTryNext;

            var networkConfig = new AdNetworkMediationConfig(weight, backfillPriority, tryNextTime,
                defaultValues.SecondsToAbortCache);
            return networkConfig;
        }

        private JSONNode GetNetworkMediationParameter(string typeString, string parameterFormat, JSONNode networkNode)
        {
            var weightParameter = parameterFormat.FormatInvariant(typeString);
            return networkNode[weightParameter];
        }

        /// <summary>
        /// Any non-null result from the validator counts as failure, even an empty list, and each
        /// error is logged. Only null means the text is valid.
        /// </summary>
        private bool IsJsonValid(string json)
        {
            var errorList = validator.Validate(json);
            if (errorList != null)
            {
                foreach (var error in errorList)
                {
                    this.LogError(error);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// A config with no "enabled" key counts as enabled.
        /// </summary>
        private static bool ConfigIsEnabled(JSONClass configNode)
        {
            var enabledNode = configNode["enabled"];
            var configEnabled = enabledNode == null || enabledNode.AsBool;
            return configEnabled;
        }
    }
}
