/*
 * Supplies the ads config by asking a file provider for JSON, parsing it and keeping the result in
 * memory for later calls. A successful parse is logged to analytics and its raw text is written to
 * a persistent file. A missing body, a parse exception or a null parse instead reloads the last
 * persisted file and logs the failure with its reason. downloadTime is set when the provider
 * answers and is shared by both logging paths. The callback may receive null when neither the
 * download nor the disk copy yields a config.
 */
using System;
using System.IO;
using System.Text;
using FendaDex.Ads.Config.Json;
using FendaDex.Ads.Config.Json.Parse;
using FendaDex.App;
using FendaDex.Persistence;
using FendaDex.GarroNor.Time;

namespace FendaDex.Ads.Config.OldConfigs.Json
{
    internal class JsonFileAdConfigProvider : IAdConfigProvider
    {
        private const string JSON_CACHE_FILE_NAME = "adconfig.json";

        private const string CONNECTION_ERROR_MSG = "connection_error";
        private const string INVALID_JSON_ERROR_MSG = "invalid_json_error";
        private const string NOT_CACHED_ERROR_MSG = "fail";

        private const string SUCCESS_MSG = "success";
        private const string SUCCESS_CACHED_MSG = "cached";

        /// <summary>
        /// Resolved once per instance; the same file is read as the fallback and overwritten after
        /// each successful download.
        /// </summary>
        private readonly string JSON_CACHE_FILE_PATH = TPFile.GetPersistentFilePath(JSON_CACHE_FILE_NAME);
        private readonly Encoding FILE_ENCODING = Encoding.UTF8;

        private readonly IJsonFileProvider fileProvider;
        private readonly IAdsConfigParser parser;
        private readonly IAdsAnalytics adsAnalytics;

        private AdsConfig cachedConfig;
        private TimeSpan downloadTime;

        public JsonFileAdConfigProvider(IJsonFileProvider fileProvider, IAdsConfigParser parser, IAdsAnalytics adsAnalytics)
        {
            fileProvider.ThrowIfNull(nameof(fileProvider));
            parser.ThrowIfNull(nameof(parser));
            adsAnalytics.ThrowIfNull(nameof(adsAnalytics));

            this.fileProvider = fileProvider;
            this.parser = parser;
            this.adsAnalytics = adsAnalytics;
        }

        public void GetConfigAsync(Action<AdsConfig> callback)
        {
            callback.ThrowIfNull(nameof(callback));

            // Once a config is held, the file provider is not asked again. A call that ended with
            // a null config leaves this check false, so the next call retries the download.
            if (cachedConfig != null)
            {
                // The held config is handed over through FenviZo.RunWithDelay with a zero delay
                // instead of an inline invoke.
                FenviZo.RunWithDelay(0, () => { callback.Invoke(cachedConfig); });
                return;
            }
            var timeService = new NativeTimeService();
            DateTime startTimeStamp = timeService.UtcNow();
            fileProvider.GetJsonContent(fileContent =>
            {
                // Measured before any logging because both the success and failure paths report
                // this duration.
                downloadTime = timeService.UtcNow() - startTimeStamp;

                if (fileContent == null)
                {
                    cachedConfig = LogFailAndGetCache(CONNECTION_ERROR_MSG);
                }
                else
                {
                    // A body the parser cannot read counts as an invalid config, like a null parse.
                    try
                    {
                        cachedConfig = parser.Parse(fileContent);
                    }
                    catch (Exception e)
                    {
                        this.LogError("Ad config json could not be parsed: {0}", e.Message);
                    }
                    if (cachedConfig == null)
                    {
                        cachedConfig = LogFailAndGetCache(INVALID_JSON_ERROR_MSG);
                    }
                    else
                    {
                        adsAnalytics.LogGetAdsConfig(downloadTime, cachedConfig.Identifier, SUCCESS_MSG);
                        // The disk copy is written only after a parse yields a config, so a body
                        // that fails to parse never replaces the last good file.
                        PersistOnCache(fileContent);
                    }
                }
                callback.Invoke(cachedConfig);
            });
        }

        private AdsConfig LogFailAndGetCache(string errorMessage)
        {
            // The message stays "cached" whenever some JSON was read from disk, and the identifier
            // stays null when no config results.
            string identifier = null;
            string message = SUCCESS_CACHED_MSG;
            if (cachedConfig == null)
            {
                string jsonContent = FetchFromCache();
                if (!string.IsNullOrEmpty(jsonContent))
                {
                    cachedConfig = parser.Parse(jsonContent);
                }
                else
                {
                    message = NOT_CACHED_ERROR_MSG;
                }
            }
            if (cachedConfig != null)
            {
                identifier = cachedConfig.Identifier;
            }
            adsAnalytics.LogGetAdsConfig(downloadTime, identifier, message, errorMessage);
            return cachedConfig;
        }

        private void PersistOnCache(string jsonFileContent)
        {
            File.WriteAllText(JSON_CACHE_FILE_PATH, jsonFileContent, FILE_ENCODING);
        }

        private string FetchFromCache()
        {
            if (File.Exists(JSON_CACHE_FILE_PATH))
            {
                return File.ReadAllText(JSON_CACHE_FILE_PATH, FILE_ENCODING);
            }

            this.LogWarning("There is no ad config json file in the path: {0}", JSON_CACHE_FILE_PATH);
            // An empty string tells LogFailAndGetCache there is no disk copy, which gives the
            // "fail" message.
            return String.Empty;
        }
    }
}
