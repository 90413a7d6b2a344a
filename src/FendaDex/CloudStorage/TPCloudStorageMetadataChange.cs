namespace FendaDex.CloudStorage
{
    /// <summary>
    /// Metadata to attach to a file being uploaded: its content type.
    /// </summary>
    public class TPCloudStorageMetadataChange
    {
        public string ContentType { get; set; }
    }
}
