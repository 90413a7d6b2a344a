/*
 * Supplies the ad config. It downloads and parses the JSON once, then hands the kept result to
 * later callers.
 */
using System;
using Valroren.Utils;

namespace FendaDex.Ads.Config.Json
{
    internal class JsonFileAdConfigProvider : IAdConfigProvider
    {
        private AdConfig cachedConfig;

        /// <summary>
        /// A null callback throws at once. A cached config is passed back through RunWithDelay with
        /// zero delay.
        /// </summary>
        public void GetConfigAsync(Action<AdConfig> callback)
        {
            if (callback == null)
            {
                throw new NullReferenceException("callback");
            }

            if (cachedConfig != null)
            {
                FenviZo.RunWithDelay(0, () => callback.Invoke(cachedConfig));
            }
            else
            {
                JsonFileDownloader.Download(fileContent =>
                                            {
                                                // A null parse result is stored too, so the next
                                                // call downloads again.
                                                cachedConfig = JsonFileAdConfigParser.Parse(fileContent);
                                                callback.Invoke(cachedConfig);
                                            });
            }
        }
    }
}
