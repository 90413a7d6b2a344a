using UnityEngine;
using System.Collections;

namespace I2
{
	// This is basically a simple Wrapper to
	// call the StartCoroutine function on demand
	public class CoroutineManager : MonoBehaviour
	{
		static CoroutineManager mInstance;

		/// <summary>
		/// Creates the hidden host on first use; every later coroutine runs on that same instance.
		/// </summary>
		public static Coroutine Start( IEnumerator coroutine )
		{
			if (mInstance == null)
			{
				var go = new GameObject ("_Coroutiner");
				go.hideFlags = go.hideFlags | HideFlags.HideAndDontSave;
				mInstance = go.AddComponent<CoroutineManager>();

				if (Application.isPlaying)
					DontDestroyOnLoad (go);
			}
			return mInstance.StartCoroutine (coroutine);
		}
	}
}
