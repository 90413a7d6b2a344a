using UnityEngine;

namespace Valroren
{
    /// <summary>
    /// App-wide actions: quitting, and the waiting overlay shown while input is locked
    /// (Resources "WaitingScreen" unless set).
    /// </summary>
    public class AppManager : TPSingleton<AppManager>
    {
        public const string WAITING_SCREEN_PATH = "WaitingScreen";

        public GameObject waitingScreenPrefab;

        protected override void Awake()
        {
            base.Awake();
            if (waitingScreenPrefab == null)
            {
                waitingScreenPrefab = Resources.Load<GameObject>(WAITING_SCREEN_PATH);
            }
        }

        public void QuitApp()
        {
            Application.Quit();
        }
    }
}
