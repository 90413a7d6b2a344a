// Stand-in for Firebase Storage (Firebase.Storage): a local folder plays the bucket; object bytes are
// files under RootFolder.
using System;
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

        internal StorageReference(string path)
        {
            Path = path;
        }

        /// <summary>
        /// customMetadata is ignored here, so a content type is never stored, and the write
        /// finishes before the task is returned, unlike Firebase, which uploads in the background
        /// and keeps the given metadata.
        /// </summary>
        public Task<StorageMetadata> PutBytesAsync(byte[] bytes, MetadataChange customMetadata = null)
        {
            try
            {
                string file = LocalFile();
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
                File.WriteAllBytes(file, bytes);

                return Task.FromResult(new StorageMetadata { Path = Path, SizeBytes = bytes.LongLength, UpdatedTime = DateTime.UtcNow });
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
        public long SizeBytes { get; set; }
        public DateTime UpdatedTime { get; set; }
    }

    public class MetadataChange
    {
        public string ContentType { get; set; }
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
