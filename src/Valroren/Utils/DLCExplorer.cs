using UnityEngine;

namespace Valroren.Utils
{
    /// <summary>
    /// Reads assets out of a downloaded content bundle by their file name (e.g. "EventConfig.asset").
    /// </summary>
    public class DLCExplorer
    {
        private AssetBundle _assetBundle;

        public DLCExplorer(AssetBundle assetBundle)
        {
            _assetBundle = assetBundle;
        }

        /// <summary>
        /// Null when the bundle has no such asset of that type, or has been unloaded.
        /// </summary>
        public T GetAsset<T>(string assetFileName) where T : Object
        {
            if (_assetBundle == null)
            {
                return null;
            }
            return _assetBundle.LoadAsset<T>(assetFileName);
        }

        /// <summary>
        /// Unloads the bundle with every asset loaded from it.
        /// </summary>
        public void UnloadAll()
        {
            if (_assetBundle != null)
            {
                _assetBundle.Unload(true);
                _assetBundle = null;
            }
        }
    }
}
