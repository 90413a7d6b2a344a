/*
 * Maps the ICloudStorage calls onto Firebase Storage references. Each call first builds the path
 * under the signed-in server user, then starts a Firebase task whose continuation queues the
 * promise's settlement on UnityMainThread, so promise handlers run on Unity's main thread.
 * GetError turns a failed or cancelled task into an exception, a missing object becoming
 * FileNotFoundException.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Firebase.Storage;
using FendaDex.Auth;
using FendaDex.GarroNor.Thread;
using RSG;

namespace FendaDex.CloudStorage
{
    /// <summary>
    /// Cloud storage on Firebase Storage. Each user's files live under "users/&lt;server user
    /// id&gt;/", so nothing can be stored before the auth has a user. Firebase finishes its tasks
    /// off the main thread; the promises are settled back on the Unity main thread. A file that
    /// does not exist rejects the download with a FileNotFoundException.
    /// </summary>
    internal class FirebaseCloudStorage : ICloudStorage
    {
        private const string USERS_FOLDER = "users";

        private readonly IAuthProvider authProvider;
        private readonly FirebaseStorage storage;

        public FirebaseCloudStorage(IAuthProvider authProvider, FirebaseStorage storage)
        {
            authProvider.ThrowIfNull("authProvider");
            storage.ThrowIfNull("storage");

            this.authProvider = authProvider;
            this.storage = storage;
        }

        public IPromise<TPCloudStorageMetadata> UploadFile(string filePath, byte[] uploadData,
            TPCloudStorageMetadataChange customFileMetadata = null)
        {
            var promise = new Promise<TPCloudStorageMetadata>();
            StorageReference reference;
            // Without a server user the promise comes back already rejected and no request is
            // made.
            if (!TryGetReference(filePath, promise, out reference))
            {
                return promise;
            }

            // Only the content type is carried over; with no change given, null goes to Firebase
            // as is.
            var metadataChange = customFileMetadata == null
                ? null
                : new MetadataChange { ContentType = customFileMetadata.ContentType };

            // The dispatcher is fetched here, on the calling thread, because the continuation runs
            // on a worker thread.
            UnityMainThread mainThread = TPSingleton<UnityMainThread>.Instance;
            reference.PutBytesAsync(uploadData, metadataChange).ContinueWith(task =>
            {
                mainThread.QueueEvent(() =>
                {
                    if (task.IsFaulted || task.IsCanceled)
                    {
                        promise.Reject(GetError(task, "Upload of " + filePath + " failed"));
                        return;
                    }

                    StorageMetadata metadata = task.Result;
                    promise.Resolve(new TPCloudStorageMetadata(metadata.Path, metadata.SizeBytes, metadata.UpdatedTime));
                });
            });

            return promise;
        }

        /// <summary>
        /// The default cap is 104857600 bytes, 100 MiB, handed to GetBytesAsync as the largest
        /// download accepted.
        /// </summary>
        public IPromise<byte[]> DownloadFile(string fileName, long maxAllowedFileSize = 104857600)
        {
            var promise = new Promise<byte[]>();
            StorageReference reference;
            if (!TryGetReference(fileName, promise, out reference))
            {
                return promise;
            }

            UnityMainThread mainThread = TPSingleton<UnityMainThread>.Instance;
            reference.GetBytesAsync(maxAllowedFileSize).ContinueWith(task =>
            {
                mainThread.QueueEvent(() =>
                {
                    if (task.IsFaulted || task.IsCanceled)
                    {
                        promise.Reject(GetError(task, "Download of " + fileName + " failed"));
                        return;
                    }

                    promise.Resolve(task.Result);
                });
            });

            return promise;
        }

        /// <summary>
        /// Generic so that both the upload and the download promise can be rejected here.
        /// </summary>
        private bool TryGetReference<T>(string fileName, Promise<T> promise, out StorageReference reference)
        {
            reference = null;
            string userId = authProvider.GetServerUserId();

            if (string.IsNullOrEmpty(userId))
            {
                promise.Reject(new InvalidOperationException("Cloud storage needs a signed-in user"));
                return false;
            }

            // For server user id "s1" and file "cloudsave/u1.tpsave" this is
            // "users/s1/cloudsave/u1.tpsave"; the id is read on each call, so a newly signed-in
            // user applies at once.
            reference = storage.GetReference(USERS_FOLDER + "/" + userId + "/" + fileName);
            return true;
        }

        private static Exception GetError(Task task, string message)
        {
            // GetBaseException unwraps the task's AggregateException to the Firebase error; a
            // cancelled task has no exception, so the message says cancelled and the inner
            // exception is null.
            Exception error = task.Exception != null ? task.Exception.GetBaseException() : null;
            var storageError = error as StorageException;

            // CloudSaveServices.Sync reads this FileNotFoundException as no cloud save yet and
            // uploads instead.
            if (storageError != null && storageError.ErrorCode == StorageException.ErrorObjectNotFound)
            {
                return new FileNotFoundException(message + ": no such file", storageError);
            }

            return new Exception(message + ": " + (error != null ? error.Message : "cancelled"), error);
        }
    }
}
