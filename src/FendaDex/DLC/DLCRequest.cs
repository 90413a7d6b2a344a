/*
 * Drives one DLC load as a chain of callbacks: the constructor asks DLCManager.Fetch for metadata,
 * OnMetadata caches it and starts a UnityWebRequest for the bundle at that version, and
 * OnBundleDownloaded checks and reports the result. Each path ends in Finish, errors going through
 * Fail, which logs and reports to IDLCAnalytics before calling back with null.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace FendaDex.DLC
{
    /// <summary>
    /// One DLC download, started on creation: the metadata comes from the manager (disk, server or
    /// cache), is cached, and then the asset bundle of that version is downloaded. The callback
    /// gets the bundle, or null when anything failed.
    /// </summary>
    public class DLCRequest
    {
        private readonly Action<AssetBundle> onDone;
        private readonly IDLCAnalytics dlcAnalytics;

        private UnityWebRequest webRequest;
        private UnityWebRequestAsyncOperation downloadOperation;
        /// <summary>
        /// Start of the bundle request, used for the duration sent with the download analytics.
        /// </summary>
        private DateTime downloadStartUtc;

        public string DLCName { get; private set; }

        public string Variant { get; private set; }

        /// <summary>
        /// New for each request, so every error report carries the id of its own load.
        /// </summary>
        public string RequestId { get; private set; }

        public bool IsDone { get; private set; }

        /// <summary>
        /// From 0 to 1; the bundle download is all of it.
        /// </summary>
        public float Progress
        {
            get
            {
                if (IsDone)
                {
                    return 1f;
                }

                // Before the metadata arrives no request exists, so progress reads 0.
                return downloadOperation != null ? downloadOperation.progress : 0f;
            }
        }

        public DLCRequest(string dlcName, string variant, Action<AssetBundle> onDone, DLCManager dlcManager,
            IDLCAnalytics dlcAnalytics)
        {
            dlcName.ThrowIfNull("dlcName");
            dlcManager.ThrowIfNull("dlcManager");
            dlcAnalytics.ThrowIfNull("dlcAnalytics");

            DLCName = dlcName;
            // A null variant becomes empty so the name and variant joins below stay valid;
            // "castle" with variant "_hd" is logged and cached as "castle_hd".
            Variant = variant ?? string.Empty;
            RequestId = SyriVik.GenerateUniqueString();
            this.onDone = onDone;
            this.dlcAnalytics = dlcAnalytics;

            dlcManager.Fetch(DLCName, Variant, (DLCMetadata metadata) => OnMetadata(metadata));
        }

        private void OnMetadata(DLCMetadata metadata)
        {
            if (metadata == null)
            {
                Fail("no valid metadata");
                return;
            }

            // Setting Name here picks the cache file, the one a later cache fetch for the same
            // name and variant reads.
            metadata.Name = DLCName + Variant;
            metadata.SaveToDataPath();

            downloadStartUtc = DateTime.UtcNow;
            // The ContentId hash is the bundle's version for Unity's cache, and a CRC of 0 turns
            // the checksum check off.
            webRequest = UnityWebRequest.GetAssetBundle(metadata.Url, Hash128.Parse(metadata.ContentId), 0);
            downloadOperation = webRequest.SendWebRequest();
            downloadOperation.completed += operation => OnBundleDownloaded();
        }

        private void OnBundleDownloaded()
        {
            if (WebUtils.HasError(webRequest))
            {
                Fail(string.Format("bundle download failed: {0} {1}", webRequest.responseCode, webRequest.error));
                return;
            }

            AssetBundle assetBundle = DownloadHandlerAssetBundle.GetContent(webRequest);
            if (assetBundle == null)
            {
                Fail("the download holds no asset bundle");
                return;
            }

            float lastProgress = downloadOperation.progress;
            dlcAnalytics.LogContentDownload(DLCName + Variant, webRequest.downloadHandler.data.Length, DateTime.UtcNow - downloadStartUtc,
                webRequest.responseCode.ToString(), lastProgress);

            Finish(assetBundle);
        }

        private void Fail(string reason)
        {
            this.LogError("DLC {0}{1} not fetched: {2}", DLCName, Variant, reason);
            dlcAnalytics.LogContentError(DLCName + Variant, RequestId, reason);
            Finish(null);
        }

        private void Finish(AssetBundle assetBundle)
        {
            // Set before the callback, so a callback reading Progress already sees 1.
            IsDone = true;

            if (onDone != null)
            {
                onDone(assetBundle);
            }
        }
    }
}
