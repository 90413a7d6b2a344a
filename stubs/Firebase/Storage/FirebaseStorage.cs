// Stand-in for Firebase Storage (Firebase.Storage): a local folder plays the bucket; object bytes are
// files under RootFolder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Firebase.Storage
{
    public class FirebaseStorage
    {
        private static readonly FirebaseStorage defaultInstance = new FirebaseStorage();

        /// <summary>
        /// The folder that plays the bucket (a host or test may point it elsewhere).
        /// </summary>
        public static string RootFolder { get; set; } = Path.Combine(Path.GetTempPath(), "FirebaseStorageStandIn");

        public static FirebaseStorage DefaultInstance
        {
            get { return defaultInstance; }
        }

        public StorageReference GetReference(string path)
        {
            return new StorageReference(path.Trim('/'));
        }
    }

    public class StorageReference
    {
        public string Path { get; private set; }

        public string Name
        {
            get { return System.IO.Path.GetFileName(Path); }
        }

        internal StorageReference(string path)
        {
            Path = path;
        }

        public Task<StorageMetadata> PutBytesAsync(byte[] bytes, MetadataChange customMetadata = null)
        {
            try
            {
                string file = LocalFile();
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
                File.WriteAllBytes(file, bytes);

                var metadata = new StorageMetadata
                {
                    Path = Path,
                    Name = Name,
                    SizeBytes = bytes.LongLength,
                    ContentType = customMetadata != null ? customMetadata.ContentType : null,
                    UpdatedTime = DateTime.UtcNow,
                    CustomMetadata = customMetadata != null && customMetadata.CustomMetadata != null
                        ? new Dictionary<string, string>(customMetadata.CustomMetadata)
                        : new Dictionary<string, string>()
                };
                return Task.FromResult(metadata);
            }
            catch (Exception exception)
            {
                return Task.FromException<StorageMetadata>(new StorageException(StorageException.ErrorUnknown, exception.Message));
            }
        }

        public Task<byte[]> GetBytesAsync(long maxDownloadSizeBytes)
        {
            string file = LocalFile();
            if (!File.Exists(file))
            {
                return Task.FromException<byte[]>(new StorageException(StorageException.ErrorObjectNotFound,
                    "Object does not exist at location: " + Path));
            }

            byte[] bytes = File.ReadAllBytes(file);
            if (bytes.LongLength > maxDownloadSizeBytes)
            {
                return Task.FromException<byte[]>(new StorageException(StorageException.ErrorUnknown,
                    "Object is larger than the allowed download size: " + Path));
            }

            return Task.FromResult(bytes);
        }

        private string LocalFile()
        {
            return System.IO.Path.Combine(FirebaseStorage.RootFolder, Path.Replace('/', System.IO.Path.DirectorySeparatorChar));
        }
    }

    public class StorageMetadata
    {
        public string Path { get; set; }
        public string Name { get; set; }
        public long SizeBytes { get; set; }
        public string ContentType { get; set; }
        public DateTime UpdatedTime { get; set; }
        public Dictionary<string, string> CustomMetadata { get; set; }
    }

    public class MetadataChange
    {
        public string ContentType { get; set; }
        public IDictionary<string, string> CustomMetadata { get; set; }
    }

    public class StorageException : Exception
    {
        public const int ErrorUnknown = 1;
        public const int ErrorObjectNotFound = 2;

        public int ErrorCode { get; private set; }

        public StorageException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }
    }
}
