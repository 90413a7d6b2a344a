using System.Collections.Generic;

namespace FendaDex.CloudStorage
{
    /// <summary>
    /// Metadata to attach to a file being uploaded: its content type and custom key-value pairs.
    /// </summary>
    public class TPCloudStorageMetadataChange
    {
        public string ContentType { get; set; }

        public IDictionary<string, string> CustomMetadata { get; set; }
    }
}
