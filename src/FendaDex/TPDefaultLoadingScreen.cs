using UnityEngine;

namespace FendaDex
{
    /// <summary>
    /// The plain loading screen used when no other is given (Resources/TPDefaultLoadingScreen):
    /// shown at once, destroyed when hidden.
    /// </summary>
    public class TPDefaultLoadingScreen : LoadingScreenBase
    {
        public override void Show()
        {
            gameObject.SetActive(true);
        }

        public override void Hide()
        {
            Destroy(gameObject);
        }
    }
}
