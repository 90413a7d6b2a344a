using System;
using System.Collections.Generic;

namespace FendaDex.CloudStorage
{
    /// <summary>
    /// What the cloud storage tells about a stored file.
    /// </summary>
    public class TPCloudStorageMetadata
    {
        public string Path { get; private set; }

        public string Name { get; private set; }

        public long SizeBytes { get; private set; }

        public string ContentType { get; private set; }

        public DateTime UpdatedTimeUtc { get; private set; }

        public IDictionary<string, string> CustomMetadata { get; private set; }

        public TPCloudStorageMetadata(string path, string name, long sizeBytes, string contentType,
            DateTime updatedTimeUtc, IDictionary<string, string> customMetadata)
        {
            Path = path;
            Name = name;
            SizeBytes = sizeBytes;
            ContentType = contentType;
            UpdatedTimeUtc = updatedTimeUtc;
            CustomMetadata = customMetadata ?? new Dictionary<string, string>();
        }

        public override string ToString()
        {
            return string.Format("[TPCloudStorageMetadata: Path={0}, SizeBytes={1}, UpdatedTimeUtc={2:o}]", Path, SizeBytes, UpdatedTimeUtc);
        }
    }
}
