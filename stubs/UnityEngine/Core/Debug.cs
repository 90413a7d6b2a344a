// Stand-in for Unity's engine: Debug, writing the log to standard output and to Engine.LogWritten.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>A development build (the player's build setting); the host may turn it on to get the game's debug log.</summary>
        public static bool isDebugBuild { get; set; }

        public static void Log(object message)
        {
            Engine.WriteLog(LogType.Log, Convert.ToString(message));
        }

        public static void LogWarning(object message)
        {
            Engine.WriteLog(LogType.Warning, "Warning: " + message);
        }

        public static void LogError(object message)
        {
            Engine.WriteLog(LogType.Error, "Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Engine.WriteLog(LogType.Exception, "Exception: " + exception);
        }
    }

    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }
}
