using UnityEngine;

namespace FendaDex
{
    /// <summary>
    /// The build settings asset (Resources/TPBuildInfo), read through TPBuildInfo.GetBuildInfo().
    /// </summary>
    [CreateAssetMenu(fileName = "TPBuildInfo", menuName = "TPConfigs/TPBuildInfo")]
    public class BuildInfoData : ScriptableObject
    {
        /// <summary>
        /// Debug build: the dev server and the SDKs' verbose logs.
        /// </summary>
        public bool debug;

        /// <summary>
        /// Shows the debug canvas (logs, build info, ad config) once the game has started.
        /// </summary>
        public bool debugTools;

        /// <summary>
        /// Free test store that grants every purchase; never on in a shipped build.
        /// </summary>
        public bool dummyIAP;

        /// <summary>
        /// Test ad networks in place of the real ones.
        /// </summary>
        public bool dummyAds;

        /// <summary>
        /// Store of this build: google, apple or amazon. Empty means the platform's own store.
        /// </summary>
        public string store;

        /// <summary>
        /// Key of this build, sent to the game server with the ads config request.
        /// </summary>
        public string buildKey;

        public bool IsDevEnvironment
        {
            get
            {
                return debug;
            }
        }

        public override string ToString()
        {
            return string.Format("store: {0}\nbuildKey: {1}\ndebug: {2}\ndebugTools: {3}\ndummyIAP: {4}\ndummyAds: {5}",
                                 TPBuildInfo.GetCurrentStore(), buildKey, debug, debugTools, dummyIAP, dummyAds);
        }
    }
}
