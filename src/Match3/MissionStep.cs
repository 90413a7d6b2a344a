using System;
using UnityEngine;

namespace Match3
{
    /// <summary>
    /// One step of a mission; fungusAction is the prefab that plays it.
    /// </summary>
    [Serializable]
    public class MissionStep
    {
        public GameObject fungusAction;
    }
}
