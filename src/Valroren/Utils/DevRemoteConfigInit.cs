using FendaDex;
using UnityEngine;

namespace Valroren.Utils
{
    public class DevRemoteConfigInit : MonoBehaviour
    {

        /// <summary>
        /// On Start, removes its own game object through TalriDor.InstanceManager.
        /// </summary>
        void Start()
        {
            TalriDor.InstanceManager.Destroy(gameObject);
        }
    }
}
