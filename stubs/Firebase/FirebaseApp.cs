// Stand-in for the Firebase SDK core (Firebase.FirebaseApp): the dependency check answers Available.
using System;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther
    }

    public enum LogLevel
    {
        Verbose,
        Assert
    }

    public enum InitResult
    {
        FailedMissingDependency
    }

    public sealed class FirebaseApp
    {
        public static LogLevel LogLevel { get; set; }

        /// <summary>
        /// This stub always answers Available, without checking or fixing anything.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }

    public sealed class InitializationException : Exception
    {
        public InitializationException(InitResult result, string message) : base(message)
        {
            InitResult = result;
        }

        public InitResult InitResult { get; private set; }
    }
}
