/*
 * Shows a placeholder home-screen popup while the next required story content downloads, and
 * drives the shared initialization progress bar from the downloader's progress and status text.
 * Downloading starts only once the popup's OnShow fires. On success it loads the content, hides
 * the bar and the placeholder, and loads the map scene. On failure it hides the placeholder and
 * opens or reuses a connection-error popup. That popup's retry hides it, shows the placeholder
 * again and reruns the mandatory downloads. The popup field, downloader and status handler are
 * shared across all of these steps.
 */
using Valroren;
using Match3;
using Valroren.CityBuilding;
using Valroren.ScreenFlow;
using Valroren.Utils;
using FendaDex.Persistence;
using UnityEngine;
using FendaDex;

namespace Match3
{
    public class FakeHomeScreenFlow
    {
        /// <summary>
        /// Holds the most recently shown placeholder. HideFakeHome hides this instance, so it is
        /// reassigned on every show.
        /// </summary>
        private PopupBase fakeHomeScreenPopup;
        private const string ERROR_POPUP_NAME = "dlcTabletConnectionError";
        private const string FAKE_HOME = "fakeHomeScreen";
        public DLCDownloader DlcDownloader;
        public ProgressBarStatusHandler StatusHandler;
        public StoryDLCManager StoryDlcManager;

        /// <summary>
        /// Wraps the single InitializationProgressBar.instance and takes the story manager
        /// singleton, so every instance drives the same bar.
        /// </summary>
        public FakeHomeScreenFlow()
        {
            DlcDownloader = new DLCDownloader();
            StatusHandler = new ProgressBarStatusHandler(InitializationProgressBar.instance);
            StoryDlcManager = StoryDLCManager.Instance;
        }

        /// <summary>
        /// The request is wired to the popup's OnShow rather than started here, so downloading
        /// begins only after the popup appears.
        /// </summary>
        public void StartFakeHome()
        {
            fakeHomeScreenPopup = ScreenManager.instance.ShowPopup<PopupBase>(FAKE_HOME, null);
            fakeHomeScreenPopup.OnShow += InitDLCRequests;
            StartStatusBarFlow();
        }

        /// <summary>
        /// On the retry path no new request is enqueued; instead the downloader's
        /// RetryMandatoryDownloads runs once the new placeholder is shown.
        /// </summary>
        private void RestartFakeHomeOnRetry()
        {
            fakeHomeScreenPopup = ScreenManager.instance.ShowPopup<PopupBase>(FAKE_HOME, null);
            fakeHomeScreenPopup.OnShow += DlcDownloader.RetryMandatoryDownloads;
            StartStatusBarFlow();
        }

        private void StartStatusBarFlow()
        {
            StatusHandler.InitProgressBar.InitializationBarVisibility = true;
            // Assigning with = rather than += keeps exactly one progress callback, even when the
            // flow restarts after a retry.
            StatusHandler.OnSetProgress = StatusHandlerOnSetProgress;
            StatusHandler.Reset();
        }

        private void StatusHandlerOnSetProgress()
        {
            var initProgressBar = StatusHandler.InitProgressBar;
            initProgressBar.InitializationProgress = DlcDownloader.Progress;
            initProgressBar.InitializationTextLocale = DlcDownloader.DLCDownloaderStatusLocale;
        }

        /// <summary>
        /// If the error popup is already up, only the placeholder is hidden. Otherwise the bar
        /// stops and the error popup opens after the placeholder has finished hiding.
        /// </summary>
        private void OnDownloadFailed()
        {
            if (ScreenManager.instance.GetShownPopup(ERROR_POPUP_NAME) != null)
            {
                HideFakeHome();
            }
            else
            {
                StatusHandler.Stop();
                HideFakeHome(ShowErrorPopup);
            }
        }

        private void ShowErrorPopup()
        {
            var popup = ScreenManager.instance.GetShownPopup(ERROR_POPUP_NAME);
            // A new error popup gets its retry handler only once it is shown. An already shown one
            // has its handler replaced directly.
            if (!popup)
            {
                var errorPopup = ScreenManager.instance.ShowPopup<DLCConnectionErrorPopup>(ERROR_POPUP_NAME, null);
                errorPopup.OnShow += () =>
                {
                    errorPopup.OnRetry = HidePopupAndRetryDownload;
                };
            }
            else
            {
                var errorPopupAlreadyOpened = popup as DLCConnectionErrorPopup;
                errorPopupAlreadyOpened.OnRetry = () =>
                {
                    HidePopupAndRetryDownload();
                };
            }
        }

        private void InitDLCRequests()
        {
            var nextDLCRequired = StoryDlcManager.GetNextRequiredDLC();

            // When no content is required, nothing is enqueued and no handlers are attached, so
            // the placeholder stays shown.
            if (nextDLCRequired != null)
            {
                // On success the bundle is loaded into the story manager, and the current chapter
                // plus one is stored under LAST_DOWNLOADED_CHAPTER (chapter 2 stores 3). Other
                // statuses do nothing in this callback.
                DlcDownloader.EnqueueRequest(nextDLCRequired, string.Empty, true, (assetBundle, status, requestInfo) =>
                {
                    if (status == DLCDownloader.CallbackStatus.Success)
                    {
                        StoryDlcManager.LoadStoryDLC(assetBundle);
                        TPPlayerPrefs.Instance.Set("LAST_DOWNLOADED_CHAPTER", PlayerStatus.GetCurrentChapter()+1);
                    } 
                });
                // The failure and completion handlers are attached after the request is queued and
                // before StartRequests.
                DlcDownloader.OnFailedDownload += OnDownloadFailed;
                DlcDownloader.OnCompleteDownload += CloseFakeHomeAndReloadScene;
                DlcDownloader.StartRequests();  
            }
        }

        private void HidePopupAndRetryDownload()
        {
            HideErrorPopup(RestartFakeHomeOnRetry);
        }

        private void HideErrorPopup(System.Action onHide = null)
        {
            var dlcConnectionErrorPopup = ScreenManager.instance.GetShownPopup(ERROR_POPUP_NAME) as DLCConnectionErrorPopup;
            if (dlcConnectionErrorPopup != null)
            {
                if (onHide != null)
                {
                    dlcConnectionErrorPopup.OnHide += onHide;   
                }

                dlcConnectionErrorPopup.Hide();   
            }
        }


        private void CloseFakeHomeAndReloadScene()
        {
            StatusHandler.Stop();
            StatusHandler.ResetWithoutTimer(2.5f);
            StatusHandler.InitProgressBar.InitializationBarVisibility = false;
            HideFakeHome();
            ScreenManager.instance.LoadScene("MapScene", 3f);
        }

        /// <summary>
        /// When the placeholder is not shown, onHide runs at once, so the failure path still
        /// reaches its error popup.
        /// </summary>
        private void HideFakeHome(System.Action onHide = null)
        {
            if (ScreenManager.instance.GetShownPopup(FAKE_HOME) != null)
            {
                if (onHide != null)
                {
                    fakeHomeScreenPopup.OnHide += onHide;
                }
                fakeHomeScreenPopup.Hide();
            }
            else
            {
                if (onHide != null)
                {
                    onHide();
                }
            }
        }
    }
}
