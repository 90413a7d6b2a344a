/*
 * Holds the instances of one prefab: a FIFO queue of stored ones ready for reuse and a set of
 * active ones in use. GetInstance moves an entry from the queue to the active set and calls its
 * Recycle and OnRecycle. StoreInstance moves it back after OnStore and Store, and Clear destroys
 * the GameObjects in both collections.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


namespace FendaDex
{
    class TPObjectPool
    {
        private Queue<PoolableObject> _pool;
        private HashSet<PoolableObject> _activePool;
        private readonly string _poolName;

        /// <summary>
        /// size is the queue's starting capacity, not a limit; the queue grows as more instances
        /// are stored.
        /// </summary>
        public TPObjectPool(string poolName, int size = 16)
        {
            _poolName = poolName;
            _pool = new Queue<PoolableObject>(size);
            _activePool = new HashSet<PoolableObject>();
        }

        public int Count()
        {
            return _pool.Count;
        }

        public PoolableObject GetInstance(Transform parent = null, bool worldPositionStays = true)
        {
            if (_pool.Count == 0)
            {
                return null;
            }

            PoolableObject po = _pool.Dequeue();

            FenleLix.Assert(po != null, "Assertion Failed!");

            // An entry already marked active is dropped from the queue without being returned, and
            // the caller receives null.
            if (!po.activeInstance)
            {
                po.activeInstance = true;
                _activePool.Add(po);
                if (parent != null)
                {
                    po.Recycle(parent, worldPositionStays);
                }
                else
                {
                    po.Recycle();
                }

                if (po.OnRecycle != null)
                {
                    po.OnRecycle();
                }

                return po;
            }

            return null;
        }

        public PoolableObject GetInstance(Vector3 position, Quaternion rotation, Transform parent = null)
        {
            // Passes only the parent, so worldPositionStays takes its default of true before the
            // local position and rotation are overwritten.
            PoolableObject po = GetInstance(parent);
            if (po == null)
            {
                return null;
            }

            AdjustTransform(po, position, rotation);
            return po;
        }

        /// <summary>
        /// With addAndStore the object is put to rest and queued for reuse; without it, the object
        /// counts as already handed out, as when the manager creates one on demand.
        /// </summary>
        public void AddInstance(PoolableObject obj, bool addAndStore = false)
        {
            if (addAndStore)
            {
                if (obj.OnStore != null)
                {
                    obj.OnStore();
                }

                obj.Store();
                obj.activeInstance = false;
                _pool.Enqueue(obj);
            }
            else
            {
                obj.activeInstance = true;
                _activePool.Add(obj);
            }
        }

        public void StoreInstance(PoolableObject obj)
        {
            obj.activeInstance = false;

            if (obj.OnStore != null)
            {
                obj.OnStore();
            }

            obj.Store();

            obj.activeInstance = false;

            // Storing the same object twice would otherwise queue it twice and hand it to two
            // callers; Contains walks the whole queue.
            if (!_pool.Contains(obj))
            {
                _pool.Enqueue(obj);
            }

            _activePool.Remove(obj);
        }

        public void Clear()
        {
            while (_pool.Count > 0)
            {
                PoolableObject po = _pool.Dequeue();
                if (po != null && po.gameObject != null)
                {
                    GameObject.Destroy(po.gameObject);
                }
            }

            _pool.Clear();
            _pool.TrimExcess();

            foreach (PoolableObject po in _activePool)
            {
                if (po != null && po.gameObject != null)
                {
                    GameObject.Destroy(po.gameObject);
                }
            }

            _activePool.Clear();
        }

        public override string ToString()
        {
            return _poolName;
        }

        private static void AdjustTransform(PoolableObject obj, Vector3 position, Quaternion rotation)
        {
            if (obj.cachedTransform == null)
            {
                FenleLix.LogError("TPObjectPool: Invalid cached transform");
                return;
            }

            // The values are local, so for a parented instance the position is relative to its
            // parent.
            obj.cachedTransform.localPosition = position;
            obj.cachedTransform.localRotation = rotation;
        }
    }
}
