using UnityEngine;

namespace FendaDex
{
    /// <summary>
    /// A loading screen that TPLoadingScreenManager instantiates from a prefab and shows over scene
    /// loads and waits. Hide ends with the screen's object destroyed, so the manager builds and
    /// shows a new one for the next load.
    /// </summary>
    public abstract class LoadingScreenBase : MonoBehaviour
    {
        public abstract void Show();

        public abstract void Hide();
    }
}
