namespace FendaDex
{
    using Persistence;
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using UnityEngine;
    using Object = UnityEngine.Object;

    /// <summary>
    /// A delegate used to handle a Unity co-routine.
    /// </summary>
    public delegate void WaitAndDoCallback();

    /// <summary>
    /// Environment checks and path helpers of the framework.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Shared builder for code on the main thread; clear it before use.
        /// </summary>
        public static readonly StringBuilder STRING_BUILDER = new StringBuilder();

        public static bool IsUnityEditor
        {
            get
            {
                return Application.isEditor;
            }
        }

        public static bool IsDevelopmentBuild
        {
            get
            {
                return Debug.isDebugBuild;
            }
        }

        /// <summary>
        /// True inside Unity's test runner (edit-mode tests run on NUnit, without the app's
        /// objects). False in the game, and under any other test host, which runs the game as a
        /// player would.
        /// </summary>
        public static bool IsRunningUnitTests()
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                            .Select(assembly => assembly.GetName().Name)
                            .Any(name => name.Equals("nunit.framework", StringComparison.OrdinalIgnoreCase)
                                         || name.Equals("UnityEngine.TestRunner", StringComparison.Ordinal));
        }

        /// <summary>
        /// Reports only whether a network route exists, not whether a server answers.
        /// </summary>
        public static bool CheckInternetConnection()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        /// <summary>
        /// File system path: the parts joined with the platform's separator.
        /// </summary>
        public static string CombinePath(params string[] parts)
        {
            return Path.Combine(parts);
        }

        /// <summary>
        /// Resources (asset) path: the parts joined with '/', whatever the platform, without
        /// doubled slashes; empty parts are skipped.
        /// </summary>
        public static string MergePath(params string[] parts)
        {
            var trimmed = parts.Where(part => !string.IsNullOrEmpty(part))
                               .Select((part, index) => index == 0 ? part.TrimEnd('/', '\\') : part.Trim('/', '\\'));
            return string.Join("/", trimmed);
        }

        /// <summary>
        /// Tells whether relativePath exists under Application.streamingAssetsPath.
        /// </summary>
        public static void isFileInStreamingAssets(string relativePath, Action<bool> callback)
        {
            callback(File.Exists(GetStreamingAssetsPath(relativePath)));
        }

        /// <summary>
        /// Hands the text of the file under Application.streamingAssetsPath to callback, or null
        /// when it cannot be read.
        /// </summary>
        public static void ReadFileInStreamingAssets(string relativePath, Action<string> callback)
        {
            string content = null;
            var path = GetStreamingAssetsPath(relativePath);
            try
            {
                if (File.Exists(path))
                {
                    content = File.ReadAllText(path);
                }
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                FenleLix.LogError(string.Format("[Utils] Could not read {0}: {1}", path, exception.Message));
            }

            callback(content);
        }

        private static string GetStreamingAssetsPath(string relativePath)
        {
            return Path.Combine(Application.streamingAssetsPath, relativePath);
        }
    }
}
