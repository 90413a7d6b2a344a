/*
 * Shows a loading screen while Unity scenes load asynchronously, or for a wait ended by time or by
 * ForceFinish. The static entry points resolve one shared manager, either found in the scene or
 * created and kept across loads. They create the screen on the first request, reuse it for later
 * ones, and start one coroutine per request. Each scene coroutine holds back activation until
 * FinishCondition ends, then activates the scene and waits for it to finish. A counter of pending
 * scene loads makes the screen hide and back-key handling return only after the last load. All
 * running coroutines share the force-finish flag.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FendaDex
{
    public class TPLoadingScreenManager : MonoBehaviour
    {
        /// <summary>
        /// Resources path used by Init when no default prefab is assigned on the component.
        /// </summary>
        private const string TP_DEFAULT_LOADING_SCREEN_PATH = "TPDefaultLoadingScreen";

        private static TPLoadingScreenManager _instance = null;

        public LoadingScreenBase defaultLoadingPrefab;

        /// <summary>
        /// Read by every running FinishCondition, so one ForceFinish call ends all current waits.
        /// Each Load coroutine clears it when it starts and when it ends, so the flag does not leak
        /// into the next wait.
        /// </summary>
        private bool _forceFinished = false;
        /// <summary>
        /// Count of scene-load coroutines still running. It is raised when a load starts and
        /// lowered after the scene is done.
        /// </summary>
        private int _totalLoadSceneOps = 0;

        /// <summary>
        /// The single screen instance, created under this transform by the first request and reused
        /// by later ones.
        /// </summary>
        private LoadingScreenBase _instantiatedScreen = null;

        /// <summary>
        /// The getter looks for an existing component in the scene, and otherwise creates a
        /// GameObject kept across scene loads and adds the component, whose Awake runs Init. The
        /// setter keeps an existing instance and only logs an error.
        /// </summary>
        public static TPLoadingScreenManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType( typeof(TPLoadingScreenManager) ) as TPLoadingScreenManager;

                    if (_instance == null)
                    {
                        var obj = new GameObject();
                        obj.name = "TPLoadingScreenManager";
                        DontDestroyOnLoad(obj);

                        _instance = obj.AddComponent<TPLoadingScreenManager>();
                    }
                }

                return _instance;
            }
            set
            {
                if (_instance != null)
                {
                    Debug.LogError( "TPLoadingManager: should not create another instance" );
                    return;
                }

                _instance = value;
            }
        }

        /// <summary>
        /// A null or empty name logs a warning and returns null without loading. A null prefab
        /// falls back to defaultLoadingPrefab. The return value is the shared screen, not a new one
        /// per call.
        /// </summary>
        public static LoadingScreenBase LoadScene(string targetSceneName, LoadingScreenBase loadingPrefab, float minWaitTime = 0.0f)
        {
            if (string.IsNullOrEmpty(targetSceneName))
            {
                FenleLix.LogWarning("TPLoadingScreenManager: null/empty scene name cannot be loaded!");
                return null;
            }

            if (loadingPrefab == null)
            {
                return instance.LoadSceneInternal(targetSceneName, instance.defaultLoadingPrefab, minWaitTime);
            }

            return instance.LoadSceneInternal(targetSceneName, loadingPrefab, minWaitTime);
        }

        public static LoadingScreenBase LoadScene(string targetSceneName, float minWaitTime = 0.0f)
        {
            if (string.IsNullOrEmpty(targetSceneName))
            {
                FenleLix.LogWarning("TPLoadingScreenManager: null/empty scene name cannot be loaded!");
                return null;
            }
            
            return LoadScene(targetSceneName, instance.defaultLoadingPrefab, minWaitTime);
        }

        /// <summary>
        /// Negative indices are rejected with a warning and null. Every other index goes straight
        /// to SceneManager.
        /// </summary>
        public static LoadingScreenBase LoadScene(int sceneIndex, LoadingScreenBase loadingPrefab = null, float minWaitTime = 0.0f)
        {
            if (sceneIndex < 0)
            {
                FenleLix.LogWarning("TPLoadingScreenManager: not acceptable scene index - " + sceneIndex);
                return null;
            }

            if (loadingPrefab == null)
            {
                return instance.LoadSceneInternal(sceneIndex, instance.defaultLoadingPrefab, minWaitTime);
            }

            return instance.LoadSceneInternal(sceneIndex, loadingPrefab, minWaitTime);
        }

        /// <summary>
        /// Shows the screen without loading a scene. With minWaitTime at zero or below, it stays
        /// until ForceFinish is called; otherwise it counts the time down.
        /// </summary>
        public static LoadingScreenBase WaitScreen(float minWaitTime = 0.0f, LoadingScreenBase loadingPrefab = null)
        {
            if (loadingPrefab == null)
            {
                return instance.WaitScreenInternal(minWaitTime, instance.defaultLoadingPrefab);
            }
            
            return instance.WaitScreenInternal(minWaitTime, loadingPrefab);
        }

        /// <summary>
        /// Reads _instance directly, so the manager must already exist or this throws. It has no
        /// effect while no screen has been created. Passing false clears the flag.
        /// </summary>
        public static void ForceFinish(bool value = true)
        {
            if (_instance._instantiatedScreen != null)
            {
                _instance._forceFinished = value;
            }
        }

        /// <summary>
        /// loadingPrefab is dereferenced only when no screen exists yet, so a null prefab matters
        /// only on the first request.
        /// </summary>
        private LoadingScreenBase LoadSceneInternal(string targetSceneName, LoadingScreenBase loadingPrefab, float minWaitTime = 0.0f)
        {
            FenleLix.Log("LoadingScreen: Started loading " + targetSceneName);

            if (_instantiatedScreen == null)
            {
                _instantiatedScreen = TalriDor.InstanceManager.InstantiateAs<LoadingScreenBase>(loadingPrefab.gameObject, transform);
                _instantiatedScreen.Show();
            }

            StartCoroutine(Load(targetSceneName, minWaitTime));

            return _instantiatedScreen;
        }

        private LoadingScreenBase LoadSceneInternal(int targetSceneIndex, LoadingScreenBase loadingPrefab, float minWaitTime = 0.0f)
        {
            FenleLix.Log("TPLoadingScreenManager: Started loading " + targetSceneIndex);

            if (_instantiatedScreen == null)
            {
                _instantiatedScreen = TalriDor.InstanceManager.InstantiateAs<LoadingScreenBase>(loadingPrefab.gameObject, transform);
                _instantiatedScreen.Show();
            }

            StartCoroutine(Load(targetSceneIndex, minWaitTime));

            return _instantiatedScreen;
        }

        private LoadingScreenBase WaitScreenInternal(float minWaitTime, LoadingScreenBase loadingPrefab)
        {
            if (_instantiatedScreen == null)
            {
                _instantiatedScreen = TalriDor.InstanceManager.InstantiateAs<LoadingScreenBase>(loadingPrefab.gameObject, transform);
                _instantiatedScreen.Show();
            }

            StartCoroutine(Load(minWaitTime));

            return _instantiatedScreen;
        }

        /// <summary>
        /// Blocks back-key handling, then starts the async load in Single mode, which replaces the
        /// current scenes.
        /// </summary>
        private IEnumerator Load(string targetSceneName, float minWaitTime)
        {
            _totalLoadSceneOps++;
            _forceFinished = false;

            TPBackKeyManager.EnableHandleBackKey(false);

            var newLoadSceneOp = SceneManager.LoadSceneAsync(targetSceneName, LoadSceneMode.Single);
            // With activation held back, Unity loads the scene in the background but does not
            // switch to it or report isDone. This lets the screen's minimum time or ForceFinish
            // decide when the switch happens.
            newLoadSceneOp.allowSceneActivation = false;

            // Yielding the started coroutine suspends this one until FinishCondition completes.
            yield return StartCoroutine(FinishCondition(minWaitTime));

            newLoadSceneOp.allowSceneActivation = true;

            // isDone becomes true only after activation has been allowed.
            yield return new WaitUntil(()=> newLoadSceneOp.isDone);

            FenleLix.Log("TPLoadingScreenManager: Finished loading scene: " + targetSceneName);

            _totalLoadSceneOps--;

            // Hides only when no other load is pending. For example, with two overlapping loads
            // the first to finish leaves the count at 1, so the screen stays up.
            if (_instantiatedScreen != null && _totalLoadSceneOps == 0)
            {
                TPBackKeyManager.EnableHandleBackKey(true);
                _instantiatedScreen.Hide();
            }

            newLoadSceneOp = null;
            _forceFinished = false;
        }

        /// <summary>
        /// Same sequence as the name-based Load, addressed by build index.
        /// </summary>
        private IEnumerator Load(int targetSceneIndex, float minWaitTime)
        {
            _totalLoadSceneOps++;
            _forceFinished = false;

            TPBackKeyManager.EnableHandleBackKey(false);

            var newLoadSceneOp = SceneManager.LoadSceneAsync(targetSceneIndex, LoadSceneMode.Single);
            newLoadSceneOp.allowSceneActivation = false;

            yield return StartCoroutine(FinishCondition(minWaitTime));

            newLoadSceneOp.allowSceneActivation = true;

            yield return new WaitUntil(()=> newLoadSceneOp.isDone);

            FenleLix.Log("TPLoadingScreenManager: Finished loading scene at index: " + targetSceneIndex);

            _totalLoadSceneOps--;

            if (_instantiatedScreen != null && _totalLoadSceneOps == 0)
            {
                TPBackKeyManager.EnableHandleBackKey(true);
                _instantiatedScreen.Hide();
            }

            newLoadSceneOp = null;
            _forceFinished = false;
        }

        /// <summary>
        /// This wait-only path does not touch the counter. It also skips hiding while scene loads
        /// are pending, so a finished wait never removes the screen from under a running load.
        /// </summary>
        private IEnumerator Load(float waitTime)
        {
            TPBackKeyManager.EnableHandleBackKey(false);

            yield return StartCoroutine(FinishCondition(waitTime, true));

            FenleLix.Log("TPLoadingScreenManager: finished loading process");

            if (_instantiatedScreen != null && _totalLoadSceneOps == 0)
            {
                TPBackKeyManager.EnableHandleBackKey(true);
                _instantiatedScreen.Hide();
            }

            _forceFinished = false;
        }

        /// <summary>
        /// With time at zero or below and useForceFinished set, it waits with no limit until
        /// ForceFinish. Otherwise it counts down by each frame's deltaTime and stops early if the
        /// flag is set. A scene load with minWaitTime 0 therefore ends at once, while 1.0 at about
        /// 60 fps lasts about 60 frames.
        /// </summary>
        private IEnumerator FinishCondition(float time, bool useForceFinished = false)
        {
            if (time <= 0.0f && useForceFinished == true)
            {
                FenleLix.Log("TPLoadingScreenManager: Started loading process - wait for force finish");

                yield return new WaitUntil(()=> { return _forceFinished; });
            }
            else
            {
                FenleLix.Log("TPLoadingScreenManager: Started loading process - wait for " + time + "s");

                for (float countDown = time; countDown > 0.0f && !_forceFinished; countDown -= Time.deltaTime)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        /// <summary>
        /// Registers this component as the shared instance, resets the pending-load count, and
        /// loads the default prefab from Resources if the inspector field is empty.
        /// </summary>
        void Init()
        {
            _instance = this;
            _totalLoadSceneOps = 0;

            if (defaultLoadingPrefab == null)
            {
                defaultLoadingPrefab = Resources.Load<LoadingScreenBase>(TP_DEFAULT_LOADING_SCREEN_PATH);
            }
        }

        void Awake()
        {
            Init();
        }
    }
}
