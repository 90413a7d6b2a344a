/*
 * Builds a SaveFile from the current contents of the files to save, and writes a SaveFile back
 * onto disk. Both directions share GetPathsToSave, which merges the game manager's paths and the
 * extra paths into full paths, and the ToEntry/ToFullPath pair, which stores a path relative to
 * the persistent data path when it lies under it and resolves it again on restore. The id of the
 * last save made or restored is kept in PlayerPrefs under one key. Listeners get ArchiveStarting
 * before a save is collected, and SaveRestoring and SaveRestored around the file writes of a
 * restore.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FendaDex.Fixture;
using UnityEngine;

namespace FendaDex.SaveArchive
{
    /// <summary>
    /// Makes saves of the game's files (those the IGameSaveManager names plus the framework's
    /// extra paths) and restores them. A restore only writes back the files the game saves now,
    /// so a save can never write anywhere else.
    /// </summary>
    internal class TPSaveArchive : ISaveArchive, ITPAppComponent
    {
        private const string CURRENT_SAVE_ID_KEY = "TPSaveArchiveCurrentSaveId";

        public event Action ArchiveStarting;
        public event Action SaveRestoring;
        public event Action SaveRestored;

        private readonly IGameSaveManager gameSaveManager;
        private readonly IFixtureVersionsProvider fixtureVersions;
        private readonly string[] extraPaths;

        public TPSaveArchive(IGameSaveManager gameSaveManager, IFixtureVersionsProvider fixtureVersions,
            string[] extraPaths)
        {
            this.gameSaveManager = gameSaveManager;
            this.fixtureVersions = fixtureVersions;
            // A null array is treated as no extra paths, so GetPathsToSave can iterate it without
            // a check.
            this.extraPaths = extraPaths ?? new string[0];
        }

        #region ISaveArchive

        /// <summary>
        /// The id of the save the game's data was last saved as or restored from; empty before
        /// the first one.
        /// </summary>
        public string GetCurrentSaveId()
        {
            // Read from PlayerPrefs, so it persists across app restarts; both CreateSave and
            // RestoreSave write it.
            return PlayerPrefs.GetString(CURRENT_SAVE_ID_KEY, string.Empty);
        }

        /// <summary>
        /// A save fits when its data is not newer than this game's: its fixture versions must not
        /// be above the ones that have run here.
        /// </summary>
        public bool CheckCompatibility(SaveFileHeader saveFileHeader)
        {
            if (saveFileHeader == null)
            {
                return false;
            }

            // Both versions must pass: a save made at game fixture version 3 fits a game at 5, one
            // made at 6 does not. Without a fixture provider both current versions are 0, so only
            // saves whose versions are 0 or below fit.
            return saveFileHeader.GameFixtureVersion <= GetGameFixtureVersion()
                && saveFileHeader.TPFixtureVersion <= GetTPFixtureVersion();
        }

        public void RestoreSave(SaveFile saveFile)
        {
            saveFile.ThrowIfNull("saveFile");

            // An incompatible save is only logged, with no exception: no event fires, no file
            // changes, and the caller gets no sign of it.
            if (!CheckCompatibility(saveFile.Header))
            {
                this.LogError("Cannot restore save {0}: it does not fit this game version (game fixtures {1}, TP fixtures {2})",
                    saveFile.Header, GetGameFixtureVersion(), GetTPFixtureVersion());
                return;
            }

            this.Log("Restoring save {0}", saveFile.Header);
            // Fires before any file is touched, so listeners can stop using the files first.
            if (SaveRestoring != null)
            {
                SaveRestoring();
            }

            // Built from what the game saves now, in the same full-path form ToFullPath returns,
            // so the two are compared path for path; the comparison is ordinal, so paths that
            // differ only in letter case count as different files.
            var savedNow = new HashSet<string>(GetPathsToSave(), StringComparer.Ordinal);
            foreach (SaveFile.Entry file in saveFile.Files)
            {
                string fullPath = ToFullPath(file);
                // ToFullPath resolves any ".." segments before this check, so such a path passes
                // only if it ends up at a path the game saves now.
                if (fullPath == null || !savedNow.Contains(fullPath))
                {
                    this.LogWarning("Skipping a file the game does not save: {0}", file.Path);
                    continue;
                }

                // Null content means the file did not exist when the save was made, so deleting it
                // puts the disk back in that state.
                if (file.Content == null)
                {
                    if (File.Exists(fullPath))
                    {
                        File.Delete(fullPath);
                    }
                }
                else
                {
                    // The file's directory may not exist yet, for example when the save is
                    // restored on another device.
                    Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
                    File.WriteAllBytes(fullPath, file.Content);
                }
            }

            // Recorded only after every file is written; a null id is stored as empty.
            PlayerPrefs.SetString(CURRENT_SAVE_ID_KEY, saveFile.Header.SaveId ?? string.Empty);

            // Fires last, once the files and the id are in place, so listeners can reload from
            // disk.
            if (SaveRestored != null)
            {
                SaveRestored();
            }
        }

        public SaveFile CreateSave()
        {
            // Listeners persist their state first, so the files hold the current state.
            if (ArchiveStarting != null)
            {
                ArchiveStarting();
            }

            // The "N" format gives 32 hex digits without hyphens.
            var header = new SaveFileHeader
            {
                SaveId = Guid.NewGuid().ToString("N"),
                UtcTimestamp = DateTime.UtcNow,
                GameInformationText = gameSaveManager != null ? gameSaveManager.GetGameInformation() : string.Empty,
                GameFixtureVersion = GetGameFixtureVersion(),
                TPFixtureVersion = GetTPFixtureVersion()
            };

            var files = new List<SaveFile.Entry>();
            foreach (string fullPath in GetPathsToSave())
            {
                // A file that does not exist is still listed, with null content.
                byte[] content = File.Exists(fullPath) ? File.ReadAllBytes(fullPath) : null;
                files.Add(ToEntry(fullPath, content));
            }

            // The id counts as current as soon as the save is built, before any caller has stored
            // it.
            PlayerPrefs.SetString(CURRENT_SAVE_ID_KEY, header.SaveId);
            this.Log("Created save {0} with {1} files", header, files.Count);

            return new SaveFile(header, files);
        }

        #endregion

        #region Paths

        /// <summary>
        /// The game's paths come first, then the extra paths; empty items are skipped and each path
        /// is normalised with Path.GetFullPath, so "a/../b.json" and "b.json" are the same file and
        /// are kept once, at their first position. The game manager is asked again on every call.
        /// </summary>
        private List<string> GetPathsToSave()
        {
            var paths = new List<string>();
            IEnumerable<string> gamePaths = gameSaveManager != null ? gameSaveManager.GetFilesPathsToSave() : null;

            foreach (IEnumerable<string> list in new[] { gamePaths, extraPaths })
            {
                if (list == null)
                {
                    continue;
                }

                foreach (string path in list)
                {
                    if (string.IsNullOrEmpty(path))
                    {
                        continue;
                    }

                    string fullPath = Path.GetFullPath(path);
                    if (!paths.Contains(fullPath))
                    {
                        paths.Add(fullPath);
                    }
                }
            }

            return paths;
        }

        private static string GetDataPath()
        {
            return Path.GetFullPath(Application.persistentDataPath);
        }

        private static SaveFile.Entry ToEntry(string fullPath, byte[] content)
        {
            // With data path /data/app, the file /data/app/saves/a.json gives saves/a.json and is
            // stored relative, while /tmp/x.json gives ../../tmp/x.json and is stored absolute.
            // When no relative form exists, such as on another drive on Windows, the result stays
            // rooted and the rooted check catches it.
            string relativePath = Path.GetRelativePath(GetDataPath(), fullPath);
            // The separator in the prefix test keeps a name that merely starts with "..", such as
            // "..notes", counted as inside the data path.
            bool underDataPath = !Path.IsPathRooted(relativePath) && relativePath != ".."
                && !relativePath.StartsWith(".." + Path.DirectorySeparatorChar, StringComparison.Ordinal);

            return underDataPath
                ? new SaveFile.Entry(relativePath.Replace(Path.DirectorySeparatorChar, '/'), true, content)
                : new SaveFile.Entry(fullPath, false, content);
        }

        private static string ToFullPath(SaveFile.Entry file)
        {
            // An entry without a path gives null, which RestoreSave skips.
            if (string.IsNullOrEmpty(file.Path))
            {
                return null;
            }

            // Reverses ToEntry: '/' goes back to the platform separator and the path is joined to
            // this device's data path, so a save made on another device lands in the same place
            // relative to it.
            return file.RelativeToDataPath
                ? Path.GetFullPath(Path.Combine(GetDataPath(), file.Path.Replace('/', Path.DirectorySeparatorChar)))
                : Path.GetFullPath(file.Path);
        }

        private int GetGameFixtureVersion()
        {
            return fixtureVersions != null ? fixtureVersions.GameFixtureVersion : 0;
        }

        private int GetTPFixtureVersion()
        {
            return fixtureVersions != null ? fixtureVersions.TPFixtureVersion : 0;
        }

        #endregion

        #region ITPAppComponent

        void ITPAppComponent.Initialize() { }
        void ITPAppComponent.Shutdown() { }
        void ITPAppComponent.NotifyAppPause() { }
        void ITPAppComponent.NotifyAppResume() { }
        void ITPAppComponent.NotifyGotFocus() { }
        void ITPAppComponent.NotifyLostFocus() { }
        void ITPAppComponent.ForcePersist() { }

        /// <summary>
        /// Reports ready unconditionally; Initialize is empty.
        /// </summary>
        bool ITPAppComponent.Initialized()
        {
            return true;
        }

        #endregion
    }
}
