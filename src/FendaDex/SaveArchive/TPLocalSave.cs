/*
 * Keeps save slots as .tpsave files in one folder. Save asks the archive for a new SaveFile,
 * encodes it and writes it to a new file, so every save adds a slot and none is overwritten.
 * GetSaveFiles decodes each file in the folder to read its header, and Load decodes the chosen
 * file and hands it to the archive to restore.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FendaDex.SaveArchive
{
    /// <summary>
    /// Save slots on the device: each Save writes a new encoded save file into the slots folder,
    /// and Load restores one through the save archive.
    /// </summary>
    internal class TPLocalSave : ITPLocalSave, ITPAppComponent
    {
        private const string SAVE_FILE_EXTENSION = ".tpsave";

        private readonly ISaveArchive saveArchive;
        private readonly ISaveFileEncoder saveFileEncoder;
        private readonly string folder;

        public TPLocalSave(ISaveArchive saveArchive, ISaveFileEncoder saveFileEncoder, string folder)
        {
            saveArchive.ThrowIfNull("saveArchive");
            saveFileEncoder.ThrowIfNull("saveFileEncoder");
            folder.ThrowIfNull("folder");

            this.saveArchive = saveArchive;
            this.saveFileEncoder = saveFileEncoder;
            this.folder = folder;
        }

        /// <summary>
        /// The slots, newest first. A file that cannot be read as a save is left out.
        /// </summary>
        public IEnumerable<SaveFileInfo> GetSaveFiles()
        {
            var saveFiles = new List<SaveFileInfo>();
            // A folder that does not exist yet means no slots, not an error.
            if (!Directory.Exists(folder))
            {
                return saveFiles;
            }

            foreach (string filePath in Directory.GetFiles(folder, "*" + SAVE_FILE_EXTENSION))
            {
                try
                {
                    // Each file is decoded in full just to read its header, so listing reads every
                    // slot's whole contents.
                    SaveFile saveFile = saveFileEncoder.Decode(File.ReadAllBytes(filePath));
                    saveFiles.Add(new SaveFileInfo(filePath, saveFile.Header));
                }
                catch (Exception exception)
                {
                    // Caught for each file, so one damaged slot is logged and skipped without
                    // hiding the others.
                    this.LogError("Unreadable save slot {0}: {1}", filePath, exception.Message);
                }
            }

            return saveFiles.OrderByDescending(info => info.UtcTimestamp).ToList();
        }

        public SaveFileInfo Save()
        {
            SaveFile saveFile = saveArchive.CreateSave();
            byte[] contents = saveFileEncoder.Encode(saveFile);

            // Created here as well as in Initialize, so saving still works if the folder was
            // removed in between.
            Directory.CreateDirectory(folder);
            // The name holds the UTC timestamp down to milliseconds plus the save id, so two saves
            // made in the same millisecond still get different names as long as their ids differ.
            string fileName = string.Format("save_{0:yyyyMMdd_HHmmss_fff}_{1}{2}",
                saveFile.Header.UtcTimestamp, saveFile.Header.SaveId, SAVE_FILE_EXTENSION);
            string filePath = Path.Combine(folder, fileName);
            File.WriteAllBytes(filePath, contents);

            var info = new SaveFileInfo(filePath, saveFile.Header);
            this.Log("Saved slot {0}", info);
            return info;
        }

        public void Load(SaveFileInfo fileInfo)
        {
            fileInfo.ThrowIfNull("fileInfo");

            // Unlike GetSaveFiles, a read or decode failure here is not caught and reaches the
            // caller.
            SaveFile saveFile = saveFileEncoder.Decode(File.ReadAllBytes(fileInfo.FilePath));
            saveArchive.RestoreSave(saveFile);
        }

        #region ITPAppComponent

        void ITPAppComponent.Initialize()
        {
            Directory.CreateDirectory(folder);
        }

        void ITPAppComponent.Shutdown() { }
        void ITPAppComponent.NotifyAppPause() { }
        void ITPAppComponent.NotifyAppResume() { }
        void ITPAppComponent.NotifyGotFocus() { }
        void ITPAppComponent.NotifyLostFocus() { }
        void ITPAppComponent.ForcePersist() { }

        /// <summary>
        /// Reports ready unconditionally, whether or not Initialize has run.
        /// </summary>
        bool ITPAppComponent.Initialized()
        {
            return true;
        }

        #endregion
    }
}
