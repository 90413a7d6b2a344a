    /*
     * Fetches ad config JSON from the server and keeps the last good response in a file in
     * persistent storage. If the request fails, the stored copy is returned instead. The callback
     * gets the text from either source, or null when the request fails and no file exists.
     */
    using System.IO;
    using System.Text;
    using FendaDex.Persistence;
    using UnityEngine;
    using UnityEngine.Networking;

namespace FendaDex.Ads.Config.Json
{
    internal static class JsonFileDownloader
    {
        private const string JSON_CACHE_SERVICE_URL_PATH = "/ads/api/v1/config";
        private const string JSON_CACHE_FILE_NAME = "adconfig.json";
        /// <summary>
        /// The full path is built once, from the file name, inside the persistent storage folder.
        /// </summary>
        private static readonly string JSON_CACHE_FILE_PATH = TPFile.GetPersistentFilePath(JSON_CACHE_FILE_NAME);
        private static readonly Encoding FILE_ENCODING = Encoding.UTF8;

        public static void Download(System.Action<string> callback)
        {
            BuildInfoData bid = TPBuildInfo.GetBuildInfo();
            // Debug builds ask for the Dev environment, and all others ask for Prod.
            string env = bid.debug ? "Dev" : "Prod";

            // For example, a debug build produces "/ads/api/v1/config?env=Dev&bundleId=<app
            // identifier>&store=<store>".
            string url = string.Format("{0}?env={1}&bundleId={2}&store={3}", 
                JSON_CACHE_SERVICE_URL_PATH, env, Application.identifier, bid.store);

            WebUtils.GetRequestTPServer(url, WebUtils.baseHeader, (UnityWebRequest response) =>
            {
                bool error = WebUtils.HasError(response);
                string fileContent = null;

                if (error)
                {
                    FenleLix.LogError($"[JsonFileDownloader] failed fetching ad config json with error: {response.error}");
                    // On a failed request the last saved response is used, so a config from a
                    // previous session can still load offline.
                    fileContent = FetchFromCache();
                }
                else
                {
                    fileContent = response.downloadHandler.text;
                    // Each successful response overwrites the cached file, so the fallback is
                    // always the latest good download.
                    PersistOnCache(fileContent);
                    FenleLix.Log("[JsonFileDownloader] fetched ad config json file successfully!");
                }
                
                callback(fileContent);
            }, false, 15);
        }

        /// <summary>
        /// Returns null when nothing has been saved yet.
        /// </summary>
        private static string FetchFromCache()
        {
            if (!File.Exists(JSON_CACHE_FILE_PATH))
            {
                return null;
            }

            return File.ReadAllText(JSON_CACHE_FILE_PATH, FILE_ENCODING);
        }

        private static void PersistOnCache(string jsonFileContent)
        {
            File.WriteAllText(JSON_CACHE_FILE_PATH, jsonFileContent, FILE_ENCODING);
        }
    }
}
