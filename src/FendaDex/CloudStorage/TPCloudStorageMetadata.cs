/*
 * Read-only record built from Firebase's metadata after an upload, which CloudSaveServices logs.
 */
using System;

namespace FendaDex.CloudStorage
{
    /// <summary>
    /// What the cloud storage tells about a stored file.
    /// </summary>
    public class TPCloudStorageMetadata
    {
        public string Path { get; private set; }

        public long SizeBytes { get; private set; }

        public DateTime UpdatedTimeUtc { get; private set; }

        public TPCloudStorageMetadata(string path, long sizeBytes, DateTime updatedTimeUtc)
        {
            Path = path;
            SizeBytes = sizeBytes;
            UpdatedTimeUtc = updatedTimeUtc;
        }

        public override string ToString()
        {
            // The o format writes the time as round-trip ISO 8601 text with its full precision.
            return string.Format("[TPCloudStorageMetadata: Path={0}, SizeBytes={1}, UpdatedTimeUtc={2:o}]", Path, SizeBytes, UpdatedTimeUtc);
        }
    }
}
