using Firebase.Storage;
using FendaDex.Auth;

namespace FendaDex.CloudStorage
{
    /// <summary>
    /// Builds the cloud storage over Firebase Storage, keyed by the signed-in user.
    /// </summary>
    internal static class CloudStorageFactory
    {
        public static ICloudStorage Create(IAuthProvider authProvider)
        {
            return new FirebaseCloudStorage(authProvider, FirebaseStorage.DefaultInstance);
        }
    }
}
