/*
 * Fetches the ads configuration JSON from the game server for the current store and build key. It
 * hands the response text to the caller's callback, or null if the request fails.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace FendaDex.Ads.Config.Json
{
    internal class RemoteFileProvider : IJsonFileProvider
    {
        const string JSON_CACHE_SERVICE_URL_PATH = "/ads-config/v1/configs";

        public void GetJsonContent(Action<string> callback)
        {
            callback.ThrowIfNull(nameof(callback));

            var buildInfoData = TPBuildInfo.GetBuildInfo();
            var queryUrl = "{0}?store={1}".FormatInvariant(JSON_CACHE_SERVICE_URL_PATH, buildInfoData.store);
            var requestHeader = new Dictionary<string, string>(WebUtils.baseHeader)
            {
                {"X-Fenbetor-Game-Build-Key", buildInfoData.buildKey}
            };

            // The callback runs once, after the request completes, and receives null on a network
            // or HTTP error. In debug builds a successful body is also shown in the debug panel,
            // and the dev flag selects the development server.
            WebUtils.GetRequestTPServer(queryUrl, requestHeader, response =>
            {
                var hasError = WebUtils.HasError(response);
                string responseString = null;
                if (hasError)
                {
                    this.LogError("Failed to fetch ad config json from server with error: {0} {1} \n {2}", response.responseCode, response.error, queryUrl);
                }
                else
                {
                    responseString = response.downloadHandler.text;
                    this.Log("Ad config json fetched successfully: {0}", responseString);

                    if (FenleLix.IsDebug)
                    {
                        FenleLixUI.SetAdsConfig(responseString);
                    }
                }

                callback(responseString);
            }, buildInfoData.IsDevEnvironment);
        }
    }
}
