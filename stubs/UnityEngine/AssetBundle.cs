// Stand-in for Unity's engine: AssetBundle (a named set of assets) and Hash128 (a bundle version).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A bundle holding its assets by name (the stand-in fills it through the public assets list).</summary>
    public class AssetBundle : Object
    {
        public List<Object> assets { get; set; } = new List<Object>();

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)LoadAsset(name, typeof(T));
        }

        /// <summary>The asset of that name (or path ending in /name), without extension or with it.</summary>
        public Object LoadAsset(string name, Type type)
        {
            return assets.FirstOrDefault(a => a != null && type.IsInstanceOfType(a) && NameMatches(a.name, name));
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                // With true, Unity also destroys every object already loaded from the bundle; this
                // stub only empties its assets list and leaves those objects alive.
                assets.Clear();
            }
            Destroy(this);
        }

        static bool NameMatches(string assetName, string wanted)
        {
            if (assetName == null || wanted == null)
            {
                return false;
            }
            if (string.Equals(assetName, wanted, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            var file = wanted.Substring(wanted.LastIndexOf('/') + 1);
            var stem = file.Contains('.') ? file.Substring(0, file.LastIndexOf('.')) : file;
            return string.Equals(assetName, file, StringComparison.OrdinalIgnoreCase) || string.Equals(assetName, stem, StringComparison.OrdinalIgnoreCase);
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public struct Hash128 : IEquatable<Hash128>
    {
        readonly ulong u64_0;
        readonly ulong u64_1;

        public Hash128(ulong u64_0, ulong u64_1)
        {
            this.u64_0 = u64_0;
            this.u64_1 = u64_1;
        }

        public bool isValid => u64_0 != 0 || u64_1 != 0;

        /// <summary>Reads up to 32 hex digits; anything else gives the zero (invalid) hash.</summary>
        public static Hash128 Parse(string hashString)
        {
            var hex = (hashString ?? string.Empty).Trim();
            if (hex.Length == 0 || hex.Length > 32 || !hex.All(Uri.IsHexDigit))
            {
                return new Hash128(0, 0);
            }
            hex = hex.PadRight(32, '0');
            return new Hash128(ulong.Parse(hex.Substring(0, 16), NumberStyles.HexNumber), ulong.Parse(hex.Substring(16), NumberStyles.HexNumber));
        }

        public override string ToString()
        {
            return u64_0.ToString("x16") + u64_1.ToString("x16");
        }

        public bool Equals(Hash128 other)
        {
            return u64_0 == other.u64_0 && u64_1 == other.u64_1;
        }

        public override bool Equals(object obj)
        {
            return obj is Hash128 h && Equals(h);
        }

        public override int GetHashCode()
        {
            return u64_0.GetHashCode() ^ u64_1.GetHashCode();
        }
    }
}
