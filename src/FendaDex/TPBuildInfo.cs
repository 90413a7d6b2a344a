using System;
using UnityEngine;

namespace FendaDex
{
    /// <summary>
    /// Access to the build settings shipped in Resources/TPBuildInfo.
    /// </summary>
    public static class TPBuildInfo
    {
        private const string RESOURCE_PATH = "TPBuildInfo";

        private static BuildInfoData buildInfo;

        /// <summary>
        /// The settings asset, loaded once. Without it every flag is off (a release build for the
        /// platform's store), and an error is logged.
        /// </summary>
        public static BuildInfoData GetBuildInfo()
        {
            if (buildInfo == null)
            {
                buildInfo = Resources.Load<BuildInfoData>(RESOURCE_PATH);
                if (buildInfo == null)
                {
                    FenleLix.LogError("[TPBuildInfo] No build info found at Resources/" + RESOURCE_PATH + "; using release defaults.");
                    buildInfo = ScriptableObject.CreateInstance<BuildInfoData>();
                }
            }

            return buildInfo;
        }

        /// <summary>
        /// The store named in the build info or, when it names none, the platform's store.
        /// </summary>
        public static Store GetCurrentStore()
        {
            Store store;
            var storeName = GetBuildInfo().store;
            if (!string.IsNullOrEmpty(storeName) && Enum.TryParse(storeName, true, out store))
            {
                return store;
            }

            return Application.platform == RuntimePlatform.IPhonePlayer ? Store.apple : Store.google;
        }
    }
}
