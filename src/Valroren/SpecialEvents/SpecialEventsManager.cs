using System.Collections.Generic;
using FendaDex;
using Match3;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Valroren.HUD;
using Valroren.ScreenFlow;

namespace Valroren.SpecialEvents
{
    /// <summary>
    /// Owns the run's special events (the map scene holds one). On wake it takes the first parallel
    /// progression event (parallelProgressionEvents: names of event content bundles) whose time
    /// window is open or that was left started, loads its bundle, makes its
    /// ParallelProgressionEventManager the current one and starts the event if needed; the event
    /// ends when its time is over. An event's content ships with the game: its bundle is every asset
    /// under Resources/SpecialEvents/&lt;event name&gt;/, named as in the downloaded bundle.
    /// </summary>
    public class SpecialEventsManager : TPSingleton<SpecialEventsManager>
    {
        public const string EVENTS_RESOURCES_PATH = "SpecialEvents";
        private const string EVENT_CONFIG_ASSET = "EventConfig.asset";
        private const string EXIT_BUTTON_ELEMENT_ID = "EventExitButton";
        private const float SCENE_LOADING_TIME = 3f;

        public List<string> parallelProgressionEvents = new List<string> { "ParallelProgressionEvent" };

        private ParallelProgressionEventManager _currentParallelEventManager;

        /// <summary>
        /// The manager of the event found at wake (or last checked). It stays after the event ended,
        /// until another event is found, so its state can still be read.
        /// </summary>
        public ParallelProgressionEventManager CurrentParallelEventManager
        {
            get
            {
                return _currentParallelEventManager;
            }
        }

        /// <summary>
        /// The current event's config when it is of type T and running (started, not ended), else null.
        /// </summary>
        public T GetActiveEvent<T>() where T : SpecialEventConfigBase
        {
            if (_currentParallelEventManager == null)
            {
                return null;
            }

            T config = _currentParallelEventManager.eventConfig as T;
            if (config == null || !ParallelProgressionPersistence.GetEventStarted(config.id))
            {
                return null;
            }
            return config;
        }

        public bool IsParallelProgressionEventRunning()
        {
            return GetActiveEvent<ParallelProgressionEvent>() != null;
        }

        /// <summary>
        /// Looks for an event to run when none is running: the first one whose window is open or that
        /// was left started. A new one is started.
        /// </summary>
        public void CheckEvents()
        {
            if (IsParallelProgressionEventRunning())
            {
                return;
            }

            foreach (string eventName in parallelProgressionEvents)
            {
                AssetBundle bundle = LoadEventBundle(eventName);
                ParallelProgressionEvent config = bundle == null ? null : bundle.LoadAsset<ParallelProgressionEvent>(EVENT_CONFIG_ASSET);
                if (config == null)
                {
                    FenleLix.LogError(string.Format("SpecialEventsManager: event {0} has no {1}!", eventName, EVENT_CONFIG_ASSET));
                    continue;
                }

                bool started = ParallelProgressionPersistence.GetEventStarted(config.id);
                if (!started && !config.IsActive())
                {
                    continue;
                }

                // The manager resumes the timeout check of an event left started.
                _currentParallelEventManager = new ParallelProgressionEventManager(bundle);
                _currentParallelEventManager.OnEventTimeout = OnParallelEventTimeout;

                if (!started)
                {
                    _currentParallelEventManager.StartEvent();
                    FenleLix.Log(string.Format("SpecialEventsManager: event {0} started, {1} left", config.id, config.GetRemainingTime()));
                }
                return;
            }
        }

        /// <summary>
        /// Into the running event: its configs are loaded (once) and the game plays the event's
        /// progression with the event's skins.
        /// </summary>
        public bool EnterParallelProgressionEvent()
        {
            if (!IsParallelProgressionEventRunning())
            {
                FenleLix.LogError("SpecialEventsManager: no running event to enter!");
                return false;
            }

            _currentParallelEventManager.LoadConfigs();
            // The event's popups; EndEvent removes them again.
            ParallelProgressionDLC dlc = _currentParallelEventManager.dlc;
            ScreenManager.instance.AddConfig(dlc.GetEventStartPopupConfig());
            ScreenManager.instance.AddConfig(dlc.GetInfoPopupConfig());
            ScreenManager.instance.AddConfig(dlc.GetRewardPopupConfig());
            ScreenManager.instance.AddConfig(dlc.GetEndOfEventPopupConfig());
            _currentParallelEventManager.EnterEvent();
            ParallelProgressionPersistence.SetPlayerAccessed(true);
            return true;
        }

        /// <summary>
        /// Back to the default progression; the event's configs stay loaded for the next visit.
        /// </summary>
        public void ExitParallelProgressionEvent()
        {
            if (_currentParallelEventManager != null)
            {
                _currentParallelEventManager.ExitEvent();
            }
            GameContextController.instance.SetProgressionContext(GameContext.DEFAULT);
        }

        /// <summary>
        /// Ends the running event: its configs are unloaded and the game is back in the default
        /// context.
        /// </summary>
        public void EndParallelProgressionEvent()
        {
            if (!IsParallelProgressionEventRunning())
            {
                return;
            }

            if (GameContextController.instance.IsContextActive(GameContext.EVENT_PARALLEL_PROGRESSION))
            {
                GameContextController.instance.SetProgressionContext(GameContext.DEFAULT);
            }

            _currentParallelEventManager.EndEvent();
        }

        /// <summary>
        /// The first manager lives for the whole run; a copy that a later scene brings is dropped.
        /// </summary>
        protected override void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }

            base.Awake();
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);
            SceneManager.sceneLoaded += OnSceneLoaded;
            CheckEvents();
        }

        /// <summary>
        /// While the event runs, the map shows the event's access button, which enters the event
        /// and loads the event map; there the event's exit button (one of its HUD elements) leaves
        /// the event and loads the map.
        /// </summary>
        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == ParallelProgressionMatch3ToMap.MAP_SCENE_NAME && IsParallelProgressionEventRunning())
            {
                GameObject button = Instantiate(_currentParallelEventManager.dlc.GetEventMapButton(), ScreenManager.instance.GetCanvas(CanvasLayer.DEFAULT).transform);
                button.GetComponent<Button>().onClick.AddListener(() =>
                {
                    if (EnterParallelProgressionEvent())
                    {
                        ScreenManager.instance.LoadScene(ParallelProgressionMatch3ToMap.MAP_EVENT_SCENE_NAME, SCENE_LOADING_TIME);
                    }
                });
            }
            else if (scene.name == ParallelProgressionMatch3ToMap.MAP_EVENT_SCENE_NAME)
            {
                HUDController.instance.GetInstantiatedElement(EXIT_BUTTON_ELEMENT_ID).GetComponent<Button>().onClick.AddListener(() =>
                {
                    ExitParallelProgressionEvent();
                    ScreenManager.instance.LoadScene(ParallelProgressionMatch3ToMap.MAP_SCENE_NAME, SCENE_LOADING_TIME);
                });
            }
        }

        private void OnParallelEventTimeout()
        {
            FenleLix.Log("SpecialEventsManager: the event's time is over");
            EndParallelProgressionEvent();
        }

        /// <summary>
        /// The event's content bundle: every asset under Resources/SpecialEvents/eventName. Null when
        /// there is none.
        /// </summary>
        private static AssetBundle LoadEventBundle(string eventName)
        {
            UnityEngine.Object[] assets = Resources.LoadAll(FendaDex.Utils.MergePath(EVENTS_RESOURCES_PATH, eventName), typeof(UnityEngine.Object));
            if (assets.Length == 0)
            {
                return null;
            }

            AssetBundle bundle = new AssetBundle();
            bundle.name = eventName;
            bundle.assets.AddRange(assets);
            return bundle;
        }
    }
}
