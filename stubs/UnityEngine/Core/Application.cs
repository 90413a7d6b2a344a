// Stand-in for Unity's engine: Application (paths, identity, platform, OpenURL, Quit) as an Android player.
// The host and the tests may set the persistent data path before the game reads it.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string persistentPath;

        /// <summary>A real writable folder; settable by the host or a test before the game first reads it
        /// (default: a folder under the system temp folder).</summary>
        public static string persistentDataPath
        {
            get
            {
                if (persistentPath == null)
                {
                    persistentDataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn", identifier);
                }
                return persistentPath;
            }
            set
            {
                Directory.CreateDirectory(value);
                persistentPath = value;
                PlayerPrefs.Unload();
            }
        }

        public static string streamingAssetsPath { get; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string identifier { get; } = "com.example.game";
        public static RuntimePlatform platform { get; } = RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static SystemLanguage systemLanguage { get; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The last URL given to OpenURL (for tests); null if none.</summary>
        public static string lastOpenedURL { get; private set; }

        /// <summary>Whether Quit was called.</summary>
        public static bool quitRequested { get; private set; }

        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Debug.Log("Application.OpenURL: " + url);
        }

        /// <summary>Sends OnApplicationQuit to every live behaviour and records the request.</summary>
        public static void Quit()
        {
            quitRequested = true;
            Engine.SendApplicationQuit();
        }
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public enum SystemLanguage
    {
        English = 10
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }
}
