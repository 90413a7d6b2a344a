using System;
using UnityEngine;

namespace FendaDex
{
    public class FenleLixUILogs : MonoBehaviour
    {
        /// <summary>
        /// Static event, so subscribers hear from any FenleLixUILogs instance and must unsubscribe
        /// themselves to be released.
        /// </summary>
        public static event EventHandler<DebugUIEventArgs> DebugUILogsStatusEvent;
        public GameObject background;

        private void OnEnable()
        {
            DebugUILogsStatusEvent?.Invoke(this, new DebugUIEventArgs(true));
        }

        private void OnDisable()
        {
            DebugUILogsStatusEvent?.Invoke(this, new DebugUIEventArgs(false));
        }
    }
}
