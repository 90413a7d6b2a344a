using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Valroren.Utils
{
    /// <summary>
    /// Finds the assets of a downloaded bundle by their file name ("EventConfig.asset"), whatever
    /// folder they were packed from.
    /// </summary>
    public class DLCExplorer
    {
        private readonly AssetBundle _assetBundle;
        private readonly Dictionary<string, string> _assetPathsByFileName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public DLCExplorer(AssetBundle assetBundle)
        {
            _assetBundle = assetBundle;
            if (_assetBundle == null)
            {
                return;
            }

            foreach (var assetPath in _assetBundle.GetAllAssetNames())
            {
                _assetPathsByFileName[Path.GetFileName(assetPath)] = assetPath;
            }
        }

        /// <summary>
        /// Null when the bundle has no such asset of that type.
        /// </summary>
        public T GetAsset<T>(string assetFileName) where T : Object
        {
            if (_assetBundle == null || string.IsNullOrEmpty(assetFileName))
            {
                return null;
            }

            string assetPath;
            if (!_assetPathsByFileName.TryGetValue(assetFileName, out assetPath))
            {
                assetPath = assetFileName;
            }

            return _assetBundle.LoadAsset<T>(assetPath);
        }

        /// <summary>
        /// Unloads the bundle and every asset taken from it.
        /// </summary>
        public void UnloadAll()
        {
            if (_assetBundle != null)
            {
                _assetBundle.Unload(true);
            }
        }
    }
}
