using UnityEngine;

namespace FendaDex
{
    /// <summary>
    /// Routes Unity's Instantiate, Destroy and DontDestroyOnLoad through one object that also
    /// handles prefab pools, prewarming and clearing.
    /// </summary>
    public interface IInstanceManager
    {
        /// <summary>
        /// Instantiates the specified prefab and gets specified component.
        /// </summary>
        /// <param name="prefab">Prefab.</param>
        /// <param name="parent">Parent.</param>
        /// <typeparam name="T">the 1st type parameter.</typeparam>
        /// <returns>Reference to object of type T.</returns>
        T InstantiateAs<T>(T prefab, Transform parent = null, bool worldPositionStays = false) where T : Component;


        /// <summary>
        /// Instantiates the specified prefab and gets specified component.
        /// </summary>
        /// <returns>Reference to object of type T.</returns>
        /// <param name="prefab">Prefab.</param>
        /// <param name="parent">Parent.</param>
        /// <typeparam name="T">the 1st type parameter.</typeparam>
        T InstantiateAs<T>(GameObject prefab, Transform parent = null, bool worldPositionStays = false) where T : Component;

        /// <summary>
        /// worldPositionStays defaults to false; in Unity's terms that keeps the prefab's local
        /// position, rotation and scale relative to parent instead of its world placement.
        /// </summary>
        GameObject Instantiate(GameObject prefab, Transform parent = null, bool worldPositionStays = false);

        /// <summary>
        /// Takes a Component prefab but returns its GameObject, not the component; use
        /// InstantiateAs to get a typed component back.
        /// </summary>
        GameObject Instantiate(Component prefab, Vector3 position, Quaternion rotation, Transform parent = null);

        GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null);

        /// <summary>
        /// Destroy the specified object.
        /// </summary>
        /// <param name="obj">Object.</param>
        void Destroy(Component obj);

        /// <summary>
        /// Destroy the specified obj.
        /// </summary>
        /// <param name="obj">Object.</param>
        void Destroy(GameObject obj);

        /// <summary>
        /// Destroy the specified obj immediately.
        /// </summary>
        /// <param name="obj">Object.</param>
        void DestroyImmediate(GameObject obj, bool allowDestroyingAssets = false);

        /// <summary>
        /// Prevents the object specified from being destroyed between scenes.
        /// </summary>
        /// <param name="gameObject">Object.</param>
        void DontDestroyOnLoad(GameObject gameObject);

        /// <summary>
        /// Destroys all instances.
        /// </summary>
        void DestroyAll();

        /// <summary>
        /// Prewarms the pool.
        /// </summary>
        /// <param name="prefab">Prefab.</param>
        void PrewarmPool(GameObject prefab);

        /// <summary>
        /// Prewarms the pool.
        /// </summary>
        /// <param name="prefab">Prefab.</param>
        /// <param name="numberOfInstances">Number of instances to prewarm.</param>
        void PrewarmPool(GameObject prefab, int numberOfInstances);

        /// <summary>
        /// Destroy all instances of specified prefab.
        /// </summary>
        /// <param name="prefab">Prefab.</param>
        void ClearPool(GameObject prefab);

        /// <summary>
        /// Destroys all instances.
        /// </summary>
        void ClearAllPools();

        /// <summary>
        /// Reset this instance.
        /// </summary>
        void Reset();
    }
}
