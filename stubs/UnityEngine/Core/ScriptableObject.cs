// Stand-in for Unity's engine: ScriptableObject, a data asset (loaded here from src/Resources JSON).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = "";
            return asset;
        }
    }
}
