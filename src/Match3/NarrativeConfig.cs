using System;
using UnityEngine;

namespace Match3
{
    /// <summary>
    /// A narrative scene; fungusAction is the prefab that plays it.
    /// </summary>
    [Serializable]
    public class NarrativeConfig
    {
        public int id;
        public GameObject fungusAction;
    }
}
