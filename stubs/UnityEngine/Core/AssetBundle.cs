// Stand-in for Unity's engine: asset bundle types named by the game (DLC downloads); no bundle is ever loaded here.
using System;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public struct Hash128
    {
        readonly string text;

        Hash128(string text)
        {
            this.text = text;
        }

        public static Hash128 Parse(string hashString)
        {
            return new Hash128(hashString ?? "");
        }

        public override string ToString()
        {
            return text ?? "";
        }
    }
}
