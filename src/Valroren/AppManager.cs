using UnityEngine;

namespace Valroren
{
    /// <summary>
    /// App-wide actions: quitting, and the waiting overlay shown while input is locked
    /// (Resources "WaitingScreen").
    /// </summary>
    public class AppManager : TPSingleton<AppManager>
    {
        public const string WAITING_SCREEN_PATH = "WaitingScreen";

        public GameObject waitingScreenPrefab;

        protected override void Awake()
        {
            base.Awake();
            waitingScreenPrefab = Resources.Load<GameObject>(WAITING_SCREEN_PATH);
        }

        public void QuitApp()
        {
            Application.Quit();
        }
    }
}
