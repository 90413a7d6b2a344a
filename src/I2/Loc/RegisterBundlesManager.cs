/*
 * Registers itself as a bundle manager while enabled and unregisters when disabled; its loader
 * returns null for every path.
 */
using UnityEngine;
using System.Collections.Generic;

namespace I2.Loc
{
	public class RegisterBundlesManager : MonoBehaviour, IResourceManager_Bundles 
	{
		public T LoadFromBundle<T>( string path ) where T : UnityEngine.Object
		{
			return null;
		}

		public void OnEnable()
		{
			// Checks first so that enabling again does not add a duplicate entry.
			if (!ResourceManager.pInstance.mBundleManagers.Contains(this))
				ResourceManager.pInstance.mBundleManagers.Add( this );
		}

		public void OnDisable()
		{
			ResourceManager.pInstance.mBundleManagers.Remove(this);
		}
	}
}
