/*
 * Runs Firebase's asynchronous dependency check-and-repair once and records success in the static
 * FirebaseDependenciesResolved flag. On success it sets the Firebase log level to verbose in debug
 * builds and to assert-only otherwise.
 */
using Firebase;
using UnityEngine;

namespace FendaDex
{
    public class TPFirebase
    {
        public static bool FirebaseDependenciesResolved;
        private static DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

        public static void CheckFirebaseDependencies()
        {
            if (FirebaseDependenciesResolved)
            {
                FenleLix.Log("[Firebase] Dependencies already resolved");
                return;
            }

            FenleLix.Log("[Firebase] Checking and Fixing dependecies ...");
            LogLevel firebaseLogLevel = Debug.isDebugBuild ? LogLevel.Verbose : LogLevel.Assert;
            // The flag turns true only when the check completes, so a second call made while one
            // is still pending starts another check.
            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
            {
                dependencyStatus = task.Result;
                if (dependencyStatus == DependencyStatus.Available)
                {
                    FenleLix.Log("All Firebase dependencies resolved.");
                    FirebaseApp.LogLevel = firebaseLogLevel;
                    FirebaseDependenciesResolved = true;
                }
                else
                {
                    string message = "Could not resolve all Firebase dependencies." +
                                     "Dependency Status: " + dependencyStatus.ToString();
                    FenleLix.LogError(message);
                    FirebaseDependenciesResolved = false;
                    // This exception faults the continuation task, which is discarded here, so it
                    // never reaches the caller; failure shows only through the flag and the error
                    // log.
                    throw new InitializationException(InitResult.FailedMissingDependency, message);
                }
            });
        }
    }
}
