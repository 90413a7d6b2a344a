/*
 * Runs the cloud copy of the game save through ICloudStorage. Upload and Sync both end in
 * UploadSave, which encodes a SaveFile from ISaveArchive and, once stored, records that save's id
 * and time for the current game user in PlayerPrefs. Sync downloads, decodes and checks the user's
 * file and compares its id with that record: a match or a missing file sends the local game up,
 * and anything else goes to IGameSaveManager.ResolveSaveConflict. Each public call first needs the
 * switch on and a non-empty user id from SetUserId, and each path reports through a single promise
 * that Settle feeds from inner promises.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using FendaDex.CloudStorage;
using FendaDex.SaveArchive;
using RSG;
using UnityEngine;

namespace FendaDex.CloudSave
{
    /// <summary>
    /// Keeps the player's save in the cloud storage, one file per game user. Upload stores a new
    /// save of the current game; Sync compares the cloud copy with the last one this device
    /// uploaded or took: unchanged (or none) means the local game goes up, otherwise the game
    /// decides the conflict (keep local, take the cloud copy, or cancel), the local side dated
    /// when the save this device last uploaded or took was made. The services are off
    /// until enabled; the switch is kept in PlayerPrefs.
    /// </summary>
    internal class CloudSaveServices : ICloudSaveServices
    {
        /// <summary>
        /// Stored as 1 or 0 in PlayerPrefs, so the switch outlives a restart; a fresh install reads
        /// the default 0 and starts disabled.
        /// </summary>
        private const string ENABLED_KEY = "TPCloudSaveEnabled";
        /// <summary>
        /// Both prefixes are followed by the game user id, so each user on a device keeps its own
        /// record; for user "u1" the id sits under TPCloudSaveLastSyncedSaveId_u1.
        /// </summary>
        private const string LAST_SYNCED_SAVE_ID_KEY_PREFIX = "TPCloudSaveLastSyncedSaveId_";
        private const string LAST_SYNCED_TIME_KEY_PREFIX = "TPCloudSaveLastSyncedTime_";
        private const string CLOUD_SAVE_FOLDER = "cloudsave/";
        private const string CLOUD_SAVE_EXTENSION = ".tpsave";
        private const string CONTENT_TYPE = "application/zip";

        private readonly IGameSaveManager gameSaveManager;
        private readonly ICloudStorage cloudStorage;
        private readonly ISaveArchive saveArchive;
        private readonly ISaveFileEncoder saveFileEncoder;

        private string userId = string.Empty;
        /// <summary>
        /// Handle of the running auto-save loop, null when none runs; IsAutoSaveEnabled reads only
        /// this, so auto save is not kept across launches.
        /// </summary>
        private Coroutine autoSaveCoroutine;

        public CloudSaveServices(IGameSaveManager gameSaveManager, ICloudStorage cloudStorage, ISaveArchive saveArchive,
            ISaveFileEncoder saveFileEncoder)
        {
            // gameSaveManager is not checked here: it may be null, and then Sync can only upload
            // or reject, never settle a differing cloud save.
            cloudStorage.ThrowIfNull("cloudStorage");
            saveArchive.ThrowIfNull("saveArchive");
            saveFileEncoder.ThrowIfNull("saveFileEncoder");

            this.gameSaveManager = gameSaveManager;
            this.cloudStorage = cloudStorage;
            this.saveArchive = saveArchive;
            this.saveFileEncoder = saveFileEncoder;
        }

        #region ICloudSaveServices

        public bool ServicesAreEnabled
        {
            get { return PlayerPrefs.GetInt(ENABLED_KEY, 0) == 1; }
        }

        public bool IsAutoSaveEnabled
        {
            get { return autoSaveCoroutine != null; }
        }

        public void EnableServices()
        {
            PlayerPrefs.SetInt(ENABLED_KEY, 1);
        }

        public void DisableServices()
        {
            PlayerPrefs.SetInt(ENABLED_KEY, 0);
        }

        public void SetUserId(string userId)
        {
            // A null id becomes empty, which CanUseCloud treats as no user, so Upload and Sync
            // reject until a real id is set.
            this.userId = userId ?? string.Empty;
        }

        public void EnableAutoSave(int autoSaveIntervalInSeconds)
        {
            // Stopping the previous loop first keeps one auto-save loop running; a second call
            // only replaces the interval.
            DisableAutoSave();
            autoSaveCoroutine = TalriDor.CoroutineManager.StartCoroutine(AutoSave(autoSaveIntervalInSeconds));
        }

        public void DisableAutoSave()
        {
            if (autoSaveCoroutine != null)
            {
                TalriDor.CoroutineManager.StopCoroutine(autoSaveCoroutine);
                autoSaveCoroutine = null;
            }
        }

        public IPromise Upload(bool autoTrigger = false)
        {
            if (!CanUseCloud())
            {
                return Promise.Rejected(NotAvailableError());
            }

            this.Log("Uploading the save to the cloud (auto: {0})", autoTrigger);
            // The save is created at call time and uploaded without reading the cloud copy, so it
            // replaces whatever is stored for this user.
            return UploadSave(saveArchive.CreateSave(), userId);
        }

        public IPromise Sync(bool autoTrigger = false)
        {
            if (!CanUseCloud())
            {
                return Promise.Rejected(NotAvailableError());
            }

            this.Log("Syncing the save with the cloud (auto: {0})", autoTrigger);

            var promise = new Promise();
            // Captured so that every later step of this sync, the conflict callback and the final
            // record included, uses the same user even if SetUserId changes it meanwhile.
            string syncUserId = userId;

            cloudStorage.DownloadFile(GetCloudFileName(syncUserId))
                .Then(bytes => OnRemoteSave(promise, syncUserId, bytes))
                .Catch(exception =>
                {
                    // FirebaseCloudStorage turns a missing object into FileNotFoundException; any
                    // other failure, including one thrown inside OnRemoteSave, rejects the sync
                    // without an upload.
                    if (exception is FileNotFoundException)
                    {
                        // Nothing in the cloud yet for this user: the local game goes up.
                        Settle(promise, UploadSave(saveArchive.CreateSave(), syncUserId));
                    }
                    else
                    {
                        promise.Reject(exception);
                    }
                })
                .Done();

            return promise;
        }

        #endregion

        #region Sync

        private void OnRemoteSave(Promise promise, string syncUserId, byte[] bytes)
        {
            SaveFile remote;
            try
            {
                // A decode failure is wrapped in InvalidDataException with the original as inner
                // exception, and the cloud file is left as it is.
                remote = saveFileEncoder.Decode(bytes);
            }
            catch (Exception exception)
            {
                promise.Reject(new InvalidDataException("The cloud save cannot be read: " + exception.Message, exception));
                return;
            }

            if (!saveArchive.CheckCompatibility(remote.Header))
            {
                // Made by a newer game: it is neither restored nor overwritten.
                promise.Reject(new InvalidOperationException("The cloud save does not fit this game version: " + remote.Header));
                return;
            }

            // Compared with the id this device last uploaded or restored; on a fresh device the
            // record is empty, so any cloud save carrying an id takes the conflict path.
            if (remote.Header.SaveId == GetLastSyncedSaveId(syncUserId))
            {
                // The cloud holds what this device put there or took last: the local game is newer.
                Settle(promise, UploadSave(saveArchive.CreateSave(), syncUserId));
                return;
            }

            if (gameSaveManager == null)
            {
                promise.Reject(new InvalidOperationException("The cloud save differs and no game save manager can decide"));
                return;
            }

            // Made once and passed on, so a Local choice uploads exactly the save that was weighed
            // against the cloud one.
            SaveFile local = saveArchive.CreateSave();
            // The local progress is as new as the last sync, not as this check: a save another
            // device made since then wins.
            var localHeader = new SaveFileHeader
            {
                UtcTimestamp = GetLastSyncedTime(syncUserId),
                GameInformationText = local.Header.GameInformationText
            };
            // The resolver sees the local side dated by the last sync: with a last sync at 10:00
            // and a cloud save made at 11:00 it compares 10:00 with 11:00, however long this
            // device has played since.
            gameSaveManager.ResolveSaveConflict(localHeader, remote.Header)
                .Then(result => OnConflictResolved(promise, syncUserId, local, remote, result))
                .Catch(exception => promise.Reject(exception))
                .Done();
        }

        private void OnConflictResolved(Promise promise, string syncUserId, SaveFile local, SaveFile remote,
            CloudSaveConflictResult result)
        {
            this.Log("Cloud save conflict resolved: {0} (by user: {1})", result.Solution, result.SolutionByUser);

            switch (result.Solution)
            {
                case CloudSaveConflictSolution.Local:
                    // On success the local save's id and time become the record, so the next Sync
                    // finds them in the cloud and just uploads.
                    Settle(promise, UploadSave(local, syncUserId));
                    break;
                case CloudSaveConflictSolution.Remote:
                    // Recorded before RestoreSave because the restore ends the app; after the
                    // relaunch the next Sync finds the cloud id equal to the record and uploads
                    // instead of asking again.
                    SetLastSynced(syncUserId, remote.Header);
                    // Resolving first lets the sync's handlers run before RestoreSave is reached.
                    promise.Resolve();
                    // The restore shuts the app down and relaunches it with the cloud save.
                    saveArchive.RestoreSave(remote);
                    break;
                // Cancel, or any other value, changes neither side and keeps the record, so the
                // next Sync meets the same conflict again.
                default:
                    promise.Resolve();
                    break;
            }
        }

        private IPromise UploadSave(SaveFile saveFile, string uploadUserId)
        {
            var promise = new Promise();
            byte[] bytes = saveFileEncoder.Encode(saveFile);
            var metadata = new TPCloudStorageMetadataChange { ContentType = CONTENT_TYPE };

            cloudStorage.UploadFile(GetCloudFileName(uploadUserId), bytes, metadata)
                .Then(storedMetadata =>
                {
                    // The record moves only once the storage confirms the upload; a failed upload
                    // leaves the previous id and time, and the next Sync compares against them.
                    SetLastSynced(uploadUserId, saveFile.Header);
                    this.Log("Cloud save uploaded: {0}", storedMetadata);
                    promise.Resolve();
                })
                .Catch(exception => promise.Reject(exception))
                .Done();

            return promise;
        }

        /// <summary>
        /// Forwards the inner promise's outcome to the outer one, so Sync hands back one promise
        /// whichever branch ends in an upload.
        /// </summary>
        private static void Settle(Promise promise, IPromise inner)
        {
            inner
                .Then(() => promise.Resolve())
                .Catch(exception => promise.Reject(exception))
                .Done();
        }

        /// <summary>
        /// Waits before each attempt, so with an interval of 300 uploads come at 300, 600 and 900
        /// seconds while the loop runs. A tick without cloud access is skipped and the loop goes
        /// on; an upload failure is only logged.
        /// </summary>
        private IEnumerator AutoSave(int intervalInSeconds)
        {
            while (true)
            {
                yield return new WaitForSeconds(intervalInSeconds);

                if (CanUseCloud())
                {
                    Upload(true)
                        .Catch(exception => this.LogWarning("Cloud auto save failed: {0}", exception.Message))
                        .Done();
                }
            }
        }

        #endregion

        #region Utils

        private bool CanUseCloud()
        {
            return ServicesAreEnabled && !string.IsNullOrEmpty(userId);
        }

        /// <summary>
        /// The switch is checked first, so a disabled service is reported even when the user id is
        /// missing too.
        /// </summary>
        private Exception NotAvailableError()
        {
            return new InvalidOperationException(ServicesAreEnabled
                ? "Cloud save needs a game user"
                : "Cloud save is disabled");
        }

        /// <summary>
        /// For user "u1" this gives "cloudsave/u1.tpsave", which FirebaseCloudStorage then places
        /// under the signed-in user's folder.
        /// </summary>
        private static string GetCloudFileName(string forUserId)
        {
            return CLOUD_SAVE_FOLDER + forUserId + CLOUD_SAVE_EXTENSION;
        }

        private static string GetLastSyncedSaveId(string forUserId)
        {
            return PlayerPrefs.GetString(LAST_SYNCED_SAVE_ID_KEY_PREFIX + forUserId, string.Empty);
        }

        /// <summary>
        /// When the save this device last uploaded or took was made; DateTime.MinValue before the first.
        /// </summary>
        private static DateTime GetLastSyncedTime(string forUserId)
        {
            // The time is kept as a tick count written in the invariant culture, so
            // SetLastSynced's string parses back to the same instant on any device locale; the
            // missing-key default "0" gives tick zero.
            string ticks = PlayerPrefs.GetString(LAST_SYNCED_TIME_KEY_PREFIX + forUserId, "0");
            return new DateTime(long.Parse(ticks, CultureInfo.InvariantCulture), DateTimeKind.Utc);
        }

        private static void SetLastSynced(string forUserId, SaveFileHeader header)
        {
            PlayerPrefs.SetString(LAST_SYNCED_SAVE_ID_KEY_PREFIX + forUserId, header.SaveId ?? string.Empty);
            PlayerPrefs.SetString(LAST_SYNCED_TIME_KEY_PREFIX + forUserId,
                header.UtcTimestamp.Ticks.ToString(CultureInfo.InvariantCulture));
        }

        #endregion
    }
}
