using RSG;

namespace FendaDex.CloudStorage
{
    /// <summary>
    /// Both calls hold whole files as byte arrays in memory. The default download limit of
    /// 104857600 bytes is 100 × 1024 × 1024, the 100 MB the docs name, and a higher limit allows a
    /// larger buffer in memory.
    /// </summary>
    public interface ICloudStorage
    {
        /// <summary>
        /// Uploads a file to Storage with data fetched from memory.
        /// </summary>
        /// <param name="filePath">Key of e.g. the file save data that will be used to save to path.</param>
        /// <param name="uploadData">The upload data.</param>
        /// <param name="customFileMetadata">Set metadata you want to attach to your storage file. Metadata can be your custom key value pairs or pre defined keys like Content-Type.</param>
        /// <returns>Promise with result of appropriate file metadata if the upload succeeds</returns>
        IPromise<TPCloudStorageMetadata> UploadFile(string filePath, byte[] uploadData, TPCloudStorageMetadataChange customFileMetadata = null);

        /// <summary>
        /// Downloads a file from Firebase storage.
        /// </summary>
        /// <param name="fileName">File's name.</param>
        /// <param name="maxAllowedFileSize">Defines the maximum allowed file size to download. The default is 100 MB. 
        /// Higher sizes mean that only files small enough will be downloaded and this will be stored in the sequential memory. For this reason,
        /// setting really high sizes might raise memory management issues.</param>
        /// <returns>Promise with result as a byte array that contains the data from the downloaded file.</returns>
        IPromise<byte[]> DownloadFile(string fileName, long maxAllowedFileSize = 104857600);
    }
}
