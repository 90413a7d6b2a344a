// Stand-in for TouchScript (TouchScript.TouchManagerInstance, TouchPoint): the touch manager component, created on
// demand; while it is disabled no gesture fires.
using UnityEngine;

namespace TouchScript
{
    public sealed class TouchManagerInstance : MonoBehaviour
    {
        static TouchManagerInstance instance;

        public static TouchManagerInstance Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("TouchManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<TouchManagerInstance>();
                }
                return instance;
            }
        }

        internal static bool InputEnabled => instance == null || instance.isActiveAndEnabled;
    }

    /// <summary>One touch on the screen.</summary>
    public class TouchPoint
    {
    }
}
