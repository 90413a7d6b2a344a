using System;
using UnityEngine;

namespace FendaDex
{
    /// <summary>
    /// Marks an instance that a TPObjectPool hands out and takes back. hash is the hash of the
    /// prefab it was made from (the key of its pool). Store hides it; Recycle shows it again,
    /// optionally under a new parent.
    /// </summary>
    public class PoolableObject : MonoBehaviour
    {
        public int hash;

        public bool activeInstance;

        /// <summary>
        /// Called when the pool hands the instance out again.
        /// </summary>
        public Action OnRecycle;

        /// <summary>
        /// Called when the instance goes back into the pool.
        /// </summary>
        public Action OnStore;

        public Transform cachedTransform
        {
            get
            {
                return transform;
            }
        }

        public void Recycle()
        {
            gameObject.SetActive(true);
        }

        public void Recycle(Transform parent, bool worldPositionStays)
        {
            cachedTransform.SetParent(parent, worldPositionStays);
            gameObject.SetActive(true);
        }

        public void Store()
        {
            gameObject.SetActive(false);
        }
    }
}
