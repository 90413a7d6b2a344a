// Stand-in for Unity's engine (UnityEngine.SceneManagement): scenes by build index or name. Scene content is
// not written: the host registers a builder per scene (Engine.RegisterScene), run when the scene loads.
// Loads happen on the frame loop (the next Engine.Frame), as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        readonly int sceneHandle;
        readonly string sceneName;
        readonly int sceneBuildIndex;

        internal Scene(int handle, string name, int buildIndex)
        {
            sceneHandle = handle;
            sceneName = name;
            sceneBuildIndex = buildIndex;
        }

        internal int handle => sceneHandle;
        public string name => sceneName;
        public int buildIndex => sceneBuildIndex;
    }

    public static class SceneManager
    {
        sealed class Registration
        {
            public int buildIndex;
            public string name;
            public Action build;
        }

        sealed class PendingLoad
        {
            public int buildIndex = -1;
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation operation;
        }

        static readonly List<Registration> registrations = new List<Registration>();
        static readonly List<PendingLoad> queue = new List<PendingLoad>();
        static readonly List<Scene> loaded = new List<Scene>();
        static Scene active;
        static int nextHandle = 1;
        static int building;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        // At start one empty untitled scene is loaded and active.
        static SceneManager()
        {
            active = new Scene(nextHandle++, "", -1);
            loaded.Add(active);
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Enqueue(new PendingLoad { buildIndex = sceneBuildIndex, mode = mode });
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Enqueue(new PendingLoad { name = sceneName, mode = mode });
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            return Enqueue(new PendingLoad { buildIndex = sceneBuildIndex, mode = mode });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Enqueue(new PendingLoad { name = sceneName, mode = mode });
        }

        /// <summary>Destroys the objects of a loaded scene at once; false if no such scene is loaded.</summary>
        public static bool UnloadScene(string sceneName)
        {
            var index = loaded.FindIndex(s => s.name == sceneName);
            if (index < 0)
            {
                return false;
            }
            var scene = loaded[index];
            loaded.RemoveAt(index);
            foreach (var go in Engine.gameObjects.ToArray())
            {
                if (go.transform.parent == null && !go.dontDestroyOnLoad && go.sceneHandle == scene.handle)
                {
                    Engine.DestroyNow(go);
                }
            }
            if (active.handle == scene.handle && loaded.Count > 0)
            {
                active = loaded[0];
            }
            return true;
        }

        internal static void Register(int buildIndex, string name, Action build)
        {
            registrations.RemoveAll(r => r.buildIndex == buildIndex || r.name == name);
            registrations.Add(new Registration { buildIndex = buildIndex, name = name, build = build });
        }

        internal static int SceneForNewObjects()
        {
            return building != 0 ? building : active.handle;
        }

        static AsyncOperation Enqueue(PendingLoad load)
        {
            load.operation = new AsyncOperation();
            queue.Add(load);
            return load.operation;
        }

        // Called by Engine.Frame: activates the queued loads in order, stopping at one that may not activate yet.
        internal static void ProcessLoads()
        {
            while (queue.Count > 0)
            {
                var load = queue[0];
                if (!load.operation.allowSceneActivation)
                {
                    load.operation.progress = 0.9f;
                    return;
                }
                queue.RemoveAt(0);
                Activate(load);
            }
        }

        static void Activate(PendingLoad load)
        {
            var registration = load.name != null
                ? registrations.FirstOrDefault(r => r.name == load.name)
                : registrations.FirstOrDefault(r => r.buildIndex == load.buildIndex);
            var name = registration?.name ?? load.name ?? "Scene" + load.buildIndex;
            var buildIndex = registration?.buildIndex ?? (load.name != null ? -1 : load.buildIndex);
            // An unregistered name or index still loads an empty scene here, with a warning, while
            // Unity logs an error and loads nothing.
            if (registration == null)
            {
                Debug.LogWarning("SceneManager: scene '" + (load.name ?? load.buildIndex.ToString()) + "' is not registered; loading an empty scene.");
            }
            if (load.mode == LoadSceneMode.Single)
            {
                foreach (var go in Engine.gameObjects.ToArray())
                {
                    if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad)
                    {
                        Engine.DestroyNow(go);
                    }
                }
                loaded.Clear();
            }
            var scene = new Scene(nextHandle++, name, buildIndex);
            loaded.Add(scene);
            if (load.mode == LoadSceneMode.Single)
            {
                active = scene;
            }
            Debug.Log("SceneManager: loaded scene '" + name + "' (" + load.mode + ")");
            if (registration?.build != null)
            {
                building = scene.handle;
                try
                {
                    Engine.Guard(registration.build);
                }
                finally
                {
                    building = 0;
                }
            }
            var handlers = sceneLoaded;
            if (handlers != null)
            {
                foreach (UnityAction<Scene, LoadSceneMode> handler in handlers.GetInvocationList())
                {
                    Engine.Guard(() => handler(scene, load.mode));
                }
            }
            load.operation.Complete();
        }
    }
}
