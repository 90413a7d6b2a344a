/*
 * Builds and drives the map's changeable objects at runtime. Awake registers the singleton, opens
 * the map database, creates the background manager and shows the loading screen. Start runs
 * InitChangeableObjects, which fills ChangeableObjectPool from each loaded DLC, either
 * synchronously or through async requests. It then creates one ChangeableObject per pooled id in
 * its saved or initial state, and Start afterwards hides the loading screen and sets Initialized.
 * ChangeObjectState later validates an id and state, records it in the database and forwards it to
 * the live instance kept in activeInstances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CityBuilding;
using FendaDex;
using UnityEngine;

namespace Valroren.CityBuilding
{
    public class MapManager : MonoBehaviour
    {
        /// <summary>
        /// Set to true only after Start's coroutine has finished creating every object.
        /// </summary>
        public bool Initialized { get; private set; }

        public LoadingScreen loadingScreenPrefab;
        MapDB database;
        /// <summary>
        /// Filled only by InitChangeableObjects and keyed by object id. Ids missing here make
        /// ChangeObjectState log an error and stop.
        /// </summary>
        Dictionary<string, ChangeableObject> activeInstances = new Dictionary<string, ChangeableObject>();
        private BGManager bgManager;
        public GameObject Bound;

        private static MapManager instance;
        public static MapManager Instance 
        {
            get
            {
                if (instance == null)
                {
                    // Reuses a MapManager found in the scene or creates an empty GameObject,
                    // adding the component if missing. The object is renamed either way.
                    var obj = FindObjectOfType<MapManager>()?.gameObject ?? new GameObject();
                    instance = obj.GetComponent<MapManager>();
                    if (instance == null)
                    {
                        instance = obj.AddComponent<MapManager>();
                    }
                    obj.name = "MapManager";
                }
                return instance;
            }
            private set
            {
                // A second assignment is refused with an error, so the first registered MapManager
                // stays the Instance.
                if (instance != null)
                {
                    Debug.LogError("MapManager: Should not create another instance");
                    return;
                }

                instance = value;
            }
        }

        LoadingScreen loadingScreen;

        /// <summary>
        /// Each of the three checks logs and returns without touching the database or the instance.
        /// For example, a valid object with an unknown stateId saves nothing.
        /// </summary>
        public void ChangeObjectState(string objectId, string stateId, bool persist = true, bool showFx = true, Action onStateChangeCallback = null)
        {
            var config = ChangeableObjectPool.GetChangeableObject(objectId);
            if (config == null)
            {
                FenleLix.LogError($"MapManager: Invalid object id! {objectId}");
                return;
            }

            if (!activeInstances.TryGetValue(objectId, out var instance))
            {
                FenleLix.LogError($"MapManager: ChangeableObject is not instantiated!  {objectId}");
                return;
            }

            // When merged packages repeat a state id, the first match is used.
            var targetState = config.States.Find(changeState => changeState.stateId.Equals(stateId));
            if (targetState == null)
            {
                FenleLix.LogError($"MapManager: Invalid state id! obj: {objectId} state: {stateId}");
                return;
            }

            // Saved only once the state id is known valid; with persist false it waits for
            // CommitMapElements.
            database.UpdateOrCreateMapElement(objectId, stateId, null, persist);

            // Here instance is the out variable taken from activeInstances, not the static
            // singleton field.
            instance.ChangeState(targetState, showFx, onStateChangeCallback);
        }

        public void CommitMapElements()
        {
            database.CommitMapElements();
        }

        IEnumerator InitChangeableObjects()
        {
            var loadedDLCs = StoryDLCManager.Instance.LoadedDLCs;
            List<AsyncOperation> requests = new List<AsyncOperation>();
            // The pool is reset first so that stale entries from an earlier load are not mixed in.
            ChangeableObjectPool.Reset();

            foreach (var story in loadedDLCs)
            {
                // When no async request is returned, the config is fetched synchronously and
                // merged at once.
                var request = story.GetChangeableObjectDlcConfigAsync();
                if (request == null)
                {
                    var changeableObjectList = story.GetChangleableObjectDlcConfig();
                    ChangeableObjectPool.AddChangeableObjects(changeableObjectList);
                }
                else
                {
                    requests.Add(request);
                }
            }

            // Requests are awaited one after another, so synchronous configs merge first and async
            // ones follow in DLC order. That order decides whose Position and InitialState are
            // kept.
            foreach (var request in requests)
            {

                yield return request;
                MapElementConfigsList config = null;
                // Other AsyncOperation kinds are skipped. A null asset reaches
                // AddChangeableObjects as null and is ignored there.
                if (request is AssetBundleRequest bundleRequest)
                {
                    config = (MapElementConfigsList)bundleRequest.asset;
                    ChangeableObjectPool.AddChangeableObjects(config);

                }
                else if (request is ResourceRequest resourceRequest)
                {
                    config = (MapElementConfigsList)resourceRequest.asset;
                    ChangeableObjectPool.AddChangeableObjects(config);

                }
            }

            var keys = ChangeableObjectPool.ChangeableObjs.Keys;
            foreach (var key in keys)
            {
                //Create all objects and setup their positions and states
                var changeableObject = ChangeableObjectPool.ChangeableObjs[key];
                var elementState = database.FindMapElementByObjectId(key);
                // A saved state takes priority over the configured initial state. For example, a
                // stored CurrentStateId of "built" is applied instead of InitialState.
                var actualElementState = elementState == null ? changeableObject.InitialState : elementState.CurrentStateId;

                var go = new GameObject();
                go.name = changeableObject.ObjId;
                var co = go.AddComponent<ChangeableObject>();
                go.transform.position = changeableObject.Position;

                var changeState = changeableObject.States.Find(state => state.stateId.Equals(actualElementState));

                // With showFx false, no animations or effects run, so the state is applied
                // immediately. Nothing is written to the database here.
                co.ChangeState(changeState, false);
                activeInstances.Add(key, co);
            }
        }

        /// <summary>
        /// Passes each loaded DLC's background config to bgManager, which exists only after Awake.
        /// </summary>
        public void AddBGPieces()
        {
            var loadedDLCs = StoryDLCManager.Instance.LoadedDLCs;

            foreach (var story in loadedDLCs)
            {
                var bgConfigList = story.GetBGDlcConfig();
                bgManager.AddBGPieceConfig(bgConfigList);
            }
        }

        IEnumerator Start()
        {
            // Yielding the nested IEnumerator runs the whole initialisation before the loading
            // screen is hidden.
            yield return InitChangeableObjects();
            loadingScreen.Hide();
            Initialized = true;
        }

        void Awake()
        {
            Instance = this;

            Initialized = false;

            // The database must be ready here because InitChangeableObjects reads saved states
            // from it during Start.
            database = MapDB.GetDB();
            // The BGManager places every loaded package's background pieces itself.
            bgManager = new BGManager(Bound);

            loadingScreen = TalriDor.InstanceManager.InstantiateAs<LoadingScreen>(loadingScreenPrefab);

            var cg = loadingScreen.GetComponentInChildren<CanvasGroup>();
            // Full alpha keeps the loading screen visible until Start hides it.
            cg.alpha = 1f;
        }
    }
}
