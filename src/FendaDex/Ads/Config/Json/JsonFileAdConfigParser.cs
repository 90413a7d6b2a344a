/*
 * Turns ad config JSON text into an AdConfig. The text is deserialized into private serializable
 * file classes, and each network's parameters are then flattened into string-to-string maps keyed
 * by network name. Null input or a null deserialization result yields null instead of a config.
 * The mediation part of the result is always null.
 */
using System.Collections.Generic;
using System.Linq;
using FendaDex.Persistence;

namespace FendaDex.Ads.Config.Json
{
    internal class JsonFileAdConfigParser
    {
        [System.Serializable]
        private class JsonConfigFile
        {
            [TPSerializeName("networks")]
            public List<NetworkConfig> Networks;
        }

        [System.Serializable]
        private class NetworkConfig
        {
            [TPSerializeName("name")]
            public string Name;

            [TPSerializeName("networkParams")]
            public Dictionary<string, object> SpecificConfig;
        }

        /// <summary>
        /// A null string returns null before the serializer is called.
        /// </summary>
        public static AdConfig Parse(string jsonAdConfig)
        {
            if (jsonAdConfig == null)
            {
                return null;
            }
            var jsonConfig = TPObjectSerializer.Instance.DeserializeFromJson<JsonConfigFile>(jsonAdConfig);

            return Parse(jsonConfig);
        }

        private static AdConfig Parse(JsonConfigFile jsonConfig)
        {
            if (jsonConfig == null)
            {
                return null;
            }

            var networkSpecificConfig = ParseNetworkSpecificParameters(jsonConfig.Networks);

            // Only network parameters come from the file, so MediationConfig is passed as null.
            return new AdConfig(networkSpecificConfig, null);
        }

        private static Dictionary<string, Dictionary<string, string>> ParseNetworkSpecificParameters
            (ICollection<NetworkConfig> jsonNetworkConfigs)
        {
            // With no networks listed, the config's NetworkSpecificConfig is null rather than an
            // empty map.
            if (jsonNetworkConfigs == null || jsonNetworkConfigs.Count == 0)
            {
                return null;
            }

            // Duplicate network names make ToDictionary throw. Within each network, string values
            // are kept as they are, and any other value is re-serialized to JSON text. For
            // example, "appId":"abc" stays "abc", while a list value becomes its JSON array text.
            return jsonNetworkConfigs.ToDictionary(n => n.Name,
                                                   n =>
                                                   n.SpecificConfig.ToDictionary(x => x.Key,
                                                                                 x =>
                                                                                 {
                                                                                     var value = x.Value as string;
                                                                                     return value ?? TPObjectSerializer.Instance.SerializeToJson(x.Value);
                                                                                 }));
        }
    }
}
