using UnityEngine;

namespace FendaDex.Ads.Networks.IS
{
	#if SUPERVERSION
	internal class IronSourceMonobehaviour : MonoBehaviour 
	{
		void OnApplicationPause (bool isPaused)
		{
			IronSource.Agent.onApplicationPause(isPaused);
		}
	}
	#endif
}
