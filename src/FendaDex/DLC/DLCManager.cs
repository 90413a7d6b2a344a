/*
 * Finds DLC metadata and starts asset bundle downloads. A DLC's metadata file sits in a per-store
 * folder, named by the DLC name and variant plus .json. The metadata Fetch first checks the local
 * path (streaming assets by default), otherwise asks the server, and falls back to the copy under
 * the persistent data path when the server fails or sends unusable data. Every metadata read
 * passes through one deserializer that turns parse errors and invalid results into null, so
 * callbacks get valid metadata or null. Asset bundle fetches are handed to DLCRequest objects
 * built with this manager and the analytics sink.
 */
using System;
using JetBrains.Annotations;
using RSG;
using FendaDex.DLC.Stores;
using UnityEngine;
using UnityEngine.Networking;
using Store = FendaDex.DLC.Stores.Store;
using UnityRequest = FendaDex.DLC.DLCRequest;


namespace FendaDex.DLC
{
    public class DLCManager : IDLCManager, ITPAppComponent
    {
        public const string METADATA_EXTENSION = ".json";
        /// <summary>
        /// Invoked with each bundle that a request from the bundle Fetch hands back, right after
        /// that call's own callback.
        /// </summary>
        public Action<AssetBundle> OnFetchAssetBundle;
        private readonly ITPObjectSerializer objectSerializer;
        private readonly IDLCAnalytics dlcAnalytics;
        /// <summary>
        /// Empty means unset; the LocalPath getter fills it with the streaming assets path on first
        /// read.
        /// </summary>
        private string localPath = string.Empty;
        private const string SUCCESS_LOG = "fetched metadata from ({0}) with success: {1}";
        private const string ERROR_LOG = "no valid metadata found for {0} in ({1}).";

        public DLCManager([NotNull] ITPObjectSerializer objectSerializer, [NotNull] IDLCAnalytics dlcAnalytics)
        {
            Extensions.ThrowIfNull(objectSerializer, nameof(objectSerializer));
            Extensions.ThrowIfNull(dlcAnalytics, nameof(dlcAnalytics));

            this.objectSerializer = objectSerializer;
            this.dlcAnalytics = dlcAnalytics;
        }
        
        public string LocalPath
        {
            get
            {
                if (string.IsNullOrEmpty(localPath))
                {
                    localPath = Application.streamingAssetsPath;
                }
            
                return localPath;
            }
            private set
            {
                // Only debug builds accept a new path, so in release builds LocalPath always
                // resolves to the streaming assets path.
                if(!TPBuildInfo.GetBuildInfo().debug) 
                    this.LogWarning("Cant set dlc local path on release builds!");   
                else
                    localPath = value;  
            }
        }
        
        /// <summary>
        /// Reports through the callback whether the metadata file exists for the current store. For
        /// streaming assets the check goes through Utils.isFileInStreamingAssets, which answers
        /// through that same callback; any other local path is checked with File.Exists before
        /// returning.
        /// </summary>
        public void IsDLCOnDisk(string dlcName, string variant, Action<bool> callback)
        {
            // For name "forest" and variant "_hd" this gives <store>/forest_hd.json, relative to
            // whichever root is checked below.
            var localKey = System.IO.Path.Combine(TPBuildInfo.GetCurrentStore().ToString(), $"{dlcName}{variant}{METADATA_EXTENSION}");

            if (LocalPath.Equals(Application.streamingAssetsPath))
            {
                Utils.isFileInStreamingAssets(localKey, callback);
                return;
            }

            localKey = Utils.CombinePath(LocalPath, localKey);
            callback(System.IO.File.Exists(localKey));
        }

        public UnityRequest Fetch(string dlcName, string variant, Action<AssetBundle> callback)
        {
            // Either callback may be null: the per-call callback runs first, then
            // OnFetchAssetBundle.
            var request = new UnityRequest(dlcName, variant, assetBundle =>
            {
                callback?.Invoke(assetBundle);
                OnFetchAssetBundle?.Invoke(assetBundle);
            }, this, dlcAnalytics);

            return request;
        }

        public UnityRequest Fetch(string dlcName, Action<AssetBundle> callback)
        {
            return Fetch(dlcName, string.Empty, callback);
        }

        public void DeleteFromCache(string dlcName, string variant, Action callback = null)
        {
            var cachedMetadata = FetchFromCache(dlcName, variant);

            // With nothing cached, the callback still runs, synchronously, so callers can chain on
            // it either way.
            if (cachedMetadata == null)
            {
                callback?.Invoke();
                return;
            }

            // The cached URL and the ContentId (parsed as a Hash128) identify the cached bundle
            // version.
            var getRequest = UnityWebRequest.GetAssetBundle(cachedMetadata.Url, Hash128.Parse(cachedMetadata.ContentId), uint.MaxValue);
            var asyncRequest = getRequest.SendWebRequest();

            // The handler doesn't check the request's outcome: once the operation completes, the
            // cached metadata file is deleted and the callback runs.
            asyncRequest.completed += operation =>
            {
                cachedMetadata.DeleteFromDataPath();
                callback?.Invoke();
            };
        }

        public void DeleteFromCache(string dlcName, Action callback = null)
        {
            DeleteFromCache(dlcName, string.Empty, callback);
        }

        /// <summary>
        /// Reads &lt;path&gt;/&lt;store&gt;/&lt;name&gt;&lt;variant&gt;.json synchronously. It
        /// returns null without logging when the file is missing, and logs an error when the
        /// content doesn't deserialize.
        /// </summary>
        private DLCMetadata FetchFromPath(string dlcName, string dlcVariant, string path)
        {
            var dlcFilename = dlcName + dlcVariant;
            var dlcJsonPath = Utils.CombinePath(path, TPBuildInfo.GetCurrentStore().ToString(), dlcFilename + METADATA_EXTENSION);

            if (!System.IO.File.Exists(dlcJsonPath)) return null;

            var metadataJson = System.IO.File.ReadAllText(dlcJsonPath);
            var metadata = DeserializeFromJson(metadataJson);

            if (metadata != null)
            {
                this.Log(SUCCESS_LOG, path, metadata);
            }
            else
            {
                this.LogError(ERROR_LOG, dlcFilename, path);
            }

            return metadata;
        }

        /// <summary>
        /// Every failure ends as null: serializer exceptions are swallowed, and metadata whose
        /// IsInvalid is true is dropped. A null from the serializer also ends as null, because
        /// calling IsInvalid on it throws into the catch.
        /// </summary>
        private DLCMetadata DeserializeFromJson(string jsonString)
        {
            DLCMetadata metadata;

            try
            {
                metadata = objectSerializer.DeserializeFromJson<DLCMetadata>(jsonString);
                if (metadata.IsInvalid()) metadata = null;
            }
            catch
            {
                metadata = null;
            }

            return metadata;
        }

        /// <summary>
        /// Unlike FetchFromPath, the path is relative to streaming assets and the result arrives
        /// through the callback, null when the content doesn't deserialize.
        /// </summary>
        private void FetchFromStreamingAssets(string dlcName, string dlcVariant, Action<DLCMetadata> callback)
        {
            var dlcFilename = dlcName + dlcVariant;
            var jsonMetadataPath = Utils.CombinePath(TPBuildInfo.GetCurrentStore().ToString(), dlcFilename + METADATA_EXTENSION);

            Utils.ReadFileInStreamingAssets(jsonMetadataPath, metadataString =>
            {
                var metadata = DeserializeFromJson(metadataString);

                if (metadata != null)
                {
                    this.Log(SUCCESS_LOG, "Streaming Assets", metadata);
                }
                else
                {
                    this.LogError(ERROR_LOG, dlcFilename, "Streaming Assets");
                }

                callback(metadata);
            });
        }

        private DLCMetadata FetchLocal(string dlcName, string dlcVariant)
        {
            return FetchFromPath(dlcName, dlcVariant, LocalPath);
        }

        /// <summary>
        /// Asks the server for metadata with a 20 second timeout. On an error response, or when the
        /// body yields no valid metadata, it falls back to FetchFromCache, so the callback still
        /// gets null if nothing is cached either.
        /// </summary>
        private void FetchFromServer(string dlcName, string dlcVariant, Action<DLCMetadata> callback)
        {
            var REQUEST_TIMEOUT_SECONDS = 20;
            var dlcFilename = $"{dlcName}{dlcVariant}";

            // scale-suffix is always sent as "default"; the store value is the same store name
            // used for the local folders.
            var getRequest = $"/dlc/v1/dlcs/{dlcFilename}/download?store={TPBuildInfo.GetCurrentStore()}&scale-suffix={"default"}";
            var headers = new System.Collections.Generic.Dictionary<string, string>();
            headers["X-Fenbetor-Bundle-Id"] = Application.identifier;
            var startRequestTime = DateTime.UtcNow.TimeOfDay;

            WebUtils.GetRequestTPServer(getRequest, headers, response =>
            {
                var hasError = WebUtils.HasError(response);

                DLCMetadata metadata;

                if (hasError)
                {
                    // response.error is preferred over the body text when describing the failure.
                    this.LogError("Failed fetching metadata of dlc [{0}] with error: {1} {2} \n {3}",
                        dlcFilename, response.responseCode, response.error ?? response.downloadHandler.text, getRequest);

                    metadata = FetchFromCache(dlcName, dlcVariant);
                    callback(metadata);
                }
                else
                {
                    metadata = DeserializeFromJson(response.downloadHandler.text);

                    if (metadata != null)
                    {
                        this.Log(SUCCESS_LOG, "server", metadata);
                    }
                    else
                    {
                        // Only a 200 with unusable content is logged as an error; other codes not
                        // flagged by HasError fall back to the cache without one.
                        if (response.responseCode == 200)
                        {
                            this.LogError("Server returned success (200 OK) but no valid metadata of dlc [{0}] was found: {1}",
                                dlcFilename, response.downloadHandler.text);
                        }

                        this.Log("Getting metadata from cache.");
                        metadata = FetchFromCache(dlcName, dlcVariant);
                    }

                    callback(metadata);
                }

                // Runs for every response, success or failure, after the callback has already been
                // invoked. The duration is the difference in UTC time of day from the request
                // start.
                dlcAnalytics.LogMetadataDownload(dlcFilename, SyriVik.GenerateUniqueString(), DateTime.UtcNow.TimeOfDay - startRequestTime,
                    response.responseCode.ToString(), response.error ?? response.downloadHandler.text);
            }, TPBuildInfo.GetBuildInfo().debug, REQUEST_TIMEOUT_SECONDS);
        }

        /// <summary>
        /// Cached metadata uses the same store/name layout as local copies, rooted at the
        /// persistent data path.
        /// </summary>
        public DLCMetadata FetchFromCache(string dlcName, string dlcVariant)
        {
            return FetchFromPath(dlcName, dlcVariant, Application.persistentDataPath);
        }

        /// <summary>
        /// The disk check comes first. A file on disk is read from streaming assets or from the
        /// debug local path; otherwise the server is asked. A file that exists but fails to parse
        /// yields null without trying the server.
        /// </summary>
        public void Fetch(string dlcName, string dlcVariant, Action<DLCMetadata> callback)
        {
            IsDLCOnDisk(dlcName, dlcVariant, isOnDisk =>
            {
                if (isOnDisk)
                {
                    if (LocalPath.Equals(Application.streamingAssetsPath))
                    {
                        FetchFromStreamingAssets(dlcName, dlcVariant, callback);
                    }
                    else
                    {
                        var metadata = FetchLocal(dlcName, dlcVariant);
                        callback(metadata);
                    }
                }
                else
                {
                    FetchFromServer(dlcName, dlcVariant, callback);
                }
            });
        }

        public void Fetch(string dlcName, Action<DLCMetadata> callback)
        {
            Fetch(dlcName, string.Empty, callback);
        }

        /// <summary>
        /// The lifecycle hooks do nothing, and Initialized always returns true, so the manager is
        /// ready as soon as it is constructed.
        /// </summary>
        void ITPAppComponent.Initialize()
        {
        }

        void ITPAppComponent.Shutdown()
        {
        }

        void ITPAppComponent.NotifyAppPause()
        {
        }

        void ITPAppComponent.NotifyAppResume()
        {
        }

        void ITPAppComponent.NotifyGotFocus()
        {
        }

        void ITPAppComponent.NotifyLostFocus()
        {
        }

        void ITPAppComponent.ForcePersist()
        {
        }

        bool ITPAppComponent.Initialized()
        {
            return true;
        }
    }
}
