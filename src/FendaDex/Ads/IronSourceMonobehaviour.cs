namespace FendaDex.Ads
{
    using UnityEngine;

    /// <summary>
    /// A monobehavior helper that is used in a dummy game object. This game object is a method to
    /// communicate with IronSourceEvents.
    /// </summary>
    public class IronSourceMonobehaviour : MonoBehaviour
    {
        /// <summary>
        /// Passes the pause state on to the SDK; the SDK needs it when the app goes to the
        /// background or comes back.
        /// </summary>
        private void OnApplicationPause(bool isPaused)
        {
            IronSource.Agent.onApplicationPause(isPaused);
        }
    }
}
