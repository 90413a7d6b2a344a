// Stand-in for the Firebase SDK core (Firebase.FirebaseApp): the dependency check answers Available.
using System;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableDisabled,
        UnavailableInvalid,
        UnavailableMissing,
        UnavailablePermission,
        UnavailableUpdating,
        UnavailableUpdaterequired,
        UnavailableOther
    }

    public enum LogLevel
    {
        Verbose,
        Debug,
        Info,
        Warning,
        Error,
        Assert
    }

    public enum InitResult
    {
        Success,
        FailedMissingDependency
    }

    public sealed class FirebaseApp
    {
        public static LogLevel LogLevel { get; set; } = LogLevel.Info;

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
