/*
 * Creates and destroys GameObjects, recycling instances of prefabs listed in
 * TPInstanceManagerConfig assets instead of always making new ones. Initialize loads the configs
 * and builds one TPObjectPool per prefab, keyed by prefab.GetHashCode(). Instantiate takes a
 * stored instance from that pool or makes a fresh one, and Destroy hands pooled instances back to
 * their pool. Prefabs without a pool fall through to plain Unity Instantiate and Destroy. Objects
 * kept across scene loads are recorded so that Shutdown can tear them down before it clears the
 * pools.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Object = UnityEngine.Object;

namespace FendaDex
{
	public class TPInstanceManager : IInstanceManager
	{
		[Obsolete("Only use this if you need it before TalriDor is initialized. Otherwise, use TalriDor.InstanceManager")]
		public static IInstanceManager Instance => TalriDor.InstanceManager;

		/// <summary>
		/// Loaded by Initialize only when empty, and left untouched by Shutdown, so Reset reuses
		/// the same configs.
		/// </summary>
		TPInstanceManagerConfig[] configs;
		/// <summary>
		/// Both maps use prefab.GetHashCode() as key; poolIndex holds the live pools and configMap
		/// the config entry each pool came from.
		/// </summary>
		readonly Dictionary<int, TPObjectPool> poolIndex;
		readonly Dictionary<int, TPInstanceManagerConfigEntry> configMap;
		/// <summary>
		/// Everything passed to DontDestroyOnLoad, including stored pool instances, so that
		/// DestroyAll can reach objects that no scene owns.
		/// </summary>
		readonly List<UnityEngine.GameObject> dontDestroyOnLoadObjects = new List<UnityEngine.GameObject>();

		internal TPInstanceManager()
		{
			this.poolIndex = new Dictionary<int, TPObjectPool>();
			this.configMap = new Dictionary<int, TPInstanceManagerConfigEntry>();
		}

		public T InstantiateAs<T>(T prefab, UnityEngine.Transform parent = null, bool worldPositionStays = false) where T : UnityEngine.Component
		{
			return InstantiateAs<T>(prefab.gameObject, parent, worldPositionStays);
		}

		public T InstantiateAs<T>(UnityEngine.GameObject prefab, UnityEngine.Transform parent = null, bool worldPositionStays = false) where T : UnityEngine.Component
		{
			UnityEngine.GameObject asGO = Instantiate(prefab, parent, worldPositionStays);
			var t = asGO.GetComponent<T>();
			// The instance stays in the scene even when the component is missing; the caller just
			// gets null.
			if( t == null )
			{
				this.LogError($"Can not get a component from the specified type");
			}
			return t;
		}

		public UnityEngine.GameObject Instantiate(UnityEngine.Component prefab, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation, UnityEngine.Transform parent = null)
		{
			return Instantiate(prefab.gameObject, position, rotation, parent);
		}

		public UnityEngine.GameObject Instantiate(UnityEngine.GameObject prefab, UnityEngine.Transform parent = null, bool worldPositionStays = false) 
		{
			int key = prefab.GetHashCode();
			if (!poolIndex.TryGetValue(key, out TPObjectPool pool))
			{
				return UnityEngine.GameObject.Instantiate(prefab, parent, worldPositionStays);
			}

			PoolableObject instance = null;
			// GetInstance can still return null if the dequeued entry is already marked active,
			// which is why the null check below follows it.
			if (pool.Count() > 0)
			{
				instance = pool.GetInstance(parent, worldPositionStays);
			}

			if (!instance)
			{
				// A fresh instance is registered as active, not stored, so a later Destroy returns
				// it to this pool and the pool can grow past its configured size.
				instance = NewInstance(prefab, parent, worldPositionStays);
				pool.AddInstance(instance, false);
			}

			return instance.gameObject;
		}


		public UnityEngine.GameObject Instantiate(UnityEngine.GameObject prefab, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation, UnityEngine.Transform parent = null)
		{
			int key = prefab.GetHashCode();
			if (!poolIndex.TryGetValue(key, out TPObjectPool pool))
			{
				return UnityEngine.GameObject.Instantiate(prefab, position, rotation, parent);
			}

			PoolableObject instance = null;
			if (pool.Count() > 0)
			{
				instance = pool.GetInstance(position, rotation, parent);
			}

			if (!instance)
			{
				instance = NewInstance(prefab, position, rotation, parent);
				pool.AddInstance(instance, false);
			}

			return instance.gameObject;
		}

		public void Destroy(UnityEngine.Component obj)
		{
			Destroy(obj.gameObject);
		}

		public void Destroy(UnityEngine.GameObject obj)
		{
			bool immediate = false;

			Destroy(obj, immediate);
		}

		public void DestroyImmediate(UnityEngine.GameObject obj, bool allowDestroyingAssets = false)
		{
			bool immediate = true;
			Destroy(obj, immediate, allowDestroyingAssets);
		}

		public void DontDestroyOnLoad(UnityEngine.GameObject go)
		{
			if( Utils.IsRunningUnitTests() )
				return;

			UnityEngine.Object.DontDestroyOnLoad(go);
			dontDestroyOnLoadObjects.Add(go);
		}

		public void DestroyAll()
		{
			// Iterates a copy because Destroy on a pooled object calls DontDestroyOnLoad, which
			// appends to the list being walked.
			foreach( var go in dontDestroyOnLoadObjects.ToList() )
			{
				if( go != null )
				{
					this.Destroy(go);
				}
			}
			dontDestroyOnLoadObjects.Clear();
		}

		void Destroy(UnityEngine.GameObject obj, bool immediate, bool allowDestroyingAssets = false)
		{
			PoolableObject po = obj.GetComponent<PoolableObject>();
			// The hash stamped by TransformIntoPoolableObject names the source prefab; objects
			// without the component, or whose pool no longer exists, are really destroyed.
			int key = po ? po.hash : 0;
			if (!po || !poolIndex.ContainsKey(key))
			{
				if (immediate)
				{
					UnityEngine.GameObject.DestroyImmediate(obj, allowDestroyingAssets);
				}
				else
				{
					UnityEngine.GameObject.Destroy(obj);
				}

				return;
			}

			// Unparenting and marking the instance persistent keeps it alive when its old parent
			// or scene is unloaded.
			obj.transform.SetParent(null);
			DontDestroyOnLoad(obj);

			TPObjectPool pool = this.poolIndex[po.hash];
			pool.StoreInstance(po);
		}

		PoolableObject NewInstance(UnityEngine.GameObject prefab, UnityEngine.Transform parent = null, bool worldPositionStays = false)
		{
			UnityEngine.GameObject go = UnityEngine.GameObject.Instantiate(prefab, parent, worldPositionStays);
			PoolableObject po = TransformIntoPoolableObject(prefab, go);
			return po;
		}

		PoolableObject NewInstance(UnityEngine.GameObject prefab, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation, UnityEngine.Transform parent = null)
		{
			UnityEngine.GameObject go = UnityEngine.GameObject.Instantiate(prefab, position, rotation, parent);
			PoolableObject po = TransformIntoPoolableObject(prefab, go);
			return po;
		}

		PoolableObject TransformIntoPoolableObject(UnityEngine.GameObject prefab, UnityEngine.GameObject obj)
		{
			PoolableObject po = obj.GetComponent<PoolableObject>();
			if (!po)
			{
				po = obj.AddComponent<PoolableObject>();
			}

			// Stamping the prefab hash is what lets Destroy later find the pool this instance
			// belongs to.
			po.hash = prefab.GetHashCode();

			return po;
		}

		public void PrewarmPool(UnityEngine.GameObject prefab)
		{
			int key = prefab.GetHashCode();
			if (!this.poolIndex.ContainsKey(key))
			{
				this.LogError("Can not prewarm a pool that is not defined on the config");
				return;
			}

			TPInstanceManagerConfigEntry entry = this.configMap[key];
			this.PrewarmPool(prefab, entry.max);
		}

		public void PrewarmPool(UnityEngine.GameObject prefab, int numberOfInstances)
		{
			int key = prefab.GetHashCode();
			if (!this.poolIndex.ContainsKey(key))
			{
				this.LogError("Can not prewarm a pool that is not defined on the config");
				return;
			}

			TPObjectPool pool = this.poolIndex[key];
			// Only tops up stored instances: with 3 stored and a target of 5, two are created, and
			// a target at or below the count does nothing.
			while (pool.Count() < numberOfInstances)
			{
				PoolableObject instance = NewInstance(prefab);
				// Stored instances outlive scene loads, like the ones Destroy stores.
				DontDestroyOnLoad(instance.gameObject);
				pool.AddInstance(instance, true);
			}
		}

		public void ClearPool(UnityEngine.GameObject prefab)
		{
			int key = prefab.GetHashCode();
			if (!poolIndex.ContainsKey(key))
			{
				this.LogError("Can not clear a pool that is not defined on the config");
				return;
			}

			TPObjectPool pool = this.poolIndex[key];
			pool.Clear();
		}

		public void ClearAllPools()
		{
			foreach (var kvp in configMap)
			{
				this.ClearPool(kvp.Value.prefab);
			}
		}

		public void Initialize()
		{
			if( Utils.IsRunningUnitTests() )
				return;
			
			if(configs == null || ! configs.Any() )
			{
				// Loads every config asset under a Resources folder named TPInstanceManager.
				configs = UnityEngine.Resources.LoadAll<TPInstanceManagerConfig>("TPInstanceManager");
			}

			if( ! this.configs.Any() )
			{
				this.LogWarning("Could not find default config! Will not pool anything");
				return;
			}

			foreach( TPInstanceManagerConfig config in this.configs)
			{
				this.Log("initializing pool: "+config.name);
				this.InitPools(config);
			}
		}

		void InitPools(TPInstanceManagerConfig config)
		{
			List<TPInstanceManagerConfigEntry> entries = config.entries;
			foreach( TPInstanceManagerConfigEntry entry in entries )
			{
				int key = entry.prefab.GetHashCode();
				if( configMap.ContainsKey(key) )
				{
					return;
				}

				configMap.Add(key, entry);

				TPObjectPool pool = new TPObjectPool(entry.prefab.name, entry.max);

				// Creates entry.init stored instances at the origin up front; entry.max is only
				// the queue's starting capacity.
				for( int i=0; i<entry.init; i++ )
				{
					PoolableObject instance = NewInstance(entry.prefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
					DontDestroyOnLoad(instance.gameObject);
					pool.AddInstance(instance, true);
				}

				poolIndex.Add(key, pool);
			}
		}

		void Clear()
		{
			this.ClearAllPools();
			this.configMap.Clear();
			this.poolIndex.Clear();
		}

		public void Shutdown()
		{
			// DestroyAll runs while the pools still exist, so pooled objects are first returned to
			// their pools and then destroyed by ClearAllPools inside Clear.
			this.DestroyAll();
            this.Clear();
		}

		public void Reset()
		{
			this.Shutdown();
			this.Initialize();
		}
	}
}
