using FendaDex.CloudStorage;
using FendaDex.SaveArchive;

namespace FendaDex.CloudSave
{
    /// <summary>
    /// Builds the cloud save services over the cloud storage and the save archive.
    /// </summary>
    internal static class CloudSaveFactory
    {
        public static CloudSaveServices Create(IGameSaveManager gameSaveManager, ICloudStorage cloudStorage,
            ISaveArchive saveArchive, ISaveFileEncoder saveFileEncoder)
        {
            return new CloudSaveServices(gameSaveManager, cloudStorage, saveArchive, saveFileEncoder);
        }
    }
}
