// Stand-in for Unity's engine: the player's runtime behind the object model (live objects, messages,
// coroutines, Invoke, Destroy, the frame loop). The host (stubs/Player) and the tests drive it through
// Engine.Frame / RunFrames / RunUntil, send application events and post work from other threads.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly AutoResetEvent postedSignal = new AutoResetEvent(false);
        static readonly Dictionary<(Type, string, int), MethodInfo> messageCache = new Dictionary<(Type, string, int), MethodInfo>();
        static int backgroundWork;
        static bool inEndOfFrame;
        static readonly object logLock = new object();

        /// <summary>Seconds of game time per frame (unscaled). Default 1/30 s.</summary>
        public static float FrameDeltaTime { get; set; } = 1f / 30f;

        /// <summary>Every Debug.Log* line (also from other threads), with its kind. Tests read the log here.</summary>
        public static event Action<LogType, string> LogWritten;

        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
        }

        // ---------------------------------------------------------------- the frame loop

        /// <summary>Runs one frame: time, posted work, scene loads, Start, Update, Invoke, coroutines,
        /// LateUpdate, end-of-frame waiters, Destroy.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameDeltaTime;
            // deltaTime is set to the same fixed step as unscaledDeltaTime, so no time scale ever
            // applies to it, unlike Unity, which multiplies deltaTime by Time.timeScale.
            Time.deltaTime = FrameDeltaTime;
            Time.unscaledTime += Time.unscaledDeltaTime;
            Time.time += Time.deltaTime;

            // While requests run on other threads, give them a moment so that frames do not race past them.
            if (posted.IsEmpty && Volatile.Read(ref backgroundWork) > 0)
            {
                postedSignal.WaitOne(10);
            }
            RunPosted();
            SceneManagement.SceneManager.ProcessLoads();
            RunStarts();
            SendToAll("Update");
            RunInvokes();
            RunCoroutines(false);
            SendToAll("LateUpdate");
            inEndOfFrame = true;
            RunCoroutines(true);
            inEndOfFrame = false;
            RunDestroys();
            coroutines.RemoveAll(c => c.done);
        }

        public static void RunFrames(int count)
        {
            for (var i = 0; i < count; i++)
            {
                Frame();
            }
        }

        /// <summary>Runs frames until the condition holds (checked before each frame) or maxFrames ran;
        /// returns whether it holds.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (var i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                Frame();
            }
            return condition();
        }

        /// <summary>Queues work for the main thread (the next frame); safe from any thread.</summary>
        public static void Post(Action action)
        {
            posted.Enqueue(action);
            postedSignal.Set();
        }

        internal static void BeginBackgroundWork()
        {
            Interlocked.Increment(ref backgroundWork);
        }

        internal static void EndBackgroundWork()
        {
            Interlocked.Decrement(ref backgroundWork);
            postedSignal.Set();
        }

        static void RunPosted()
        {
            for (var i = 0; i < 100000 && posted.TryDequeue(out var action); i++)
            {
                Guard(action);
            }
        }

        static void RunStarts()
        {
            for (var round = 0; round < 100; round++)
            {
                var pending = behaviours.Where(b => !b.destroyed && b.awoken && !b.started && b.isActiveAndEnabled).ToList();
                if (pending.Count == 0)
                {
                    return;
                }
                foreach (var b in pending)
                {
                    if (!b.destroyed && !b.started && b.isActiveAndEnabled)
                    {
                        b.started = true;
                        SendMessage(b, "Start");
                    }
                }
            }
        }

        static void SendToAll(string message)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (!b.destroyed && b.started && b.isActiveAndEnabled)
                {
                    SendMessage(b, message);
                }
            }
        }

        // ---------------------------------------------------------------- application events

        public static void SendApplicationPause(bool paused)
        {
            SendToLive("OnApplicationPause", paused);
        }

        public static void SendApplicationFocus(bool focused)
        {
            SendToLive("OnApplicationFocus", focused);
        }

        public static void SendApplicationQuit()
        {
            SendToLive("OnApplicationQuit");
        }

        static void SendToLive(string message, params object[] args)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (!b.destroyed && b.awoken && b.owner.activeInHierarchy)
                {
                    SendMessage(b, message, args);
                }
            }
        }

        // ---------------------------------------------------------------- scenes

        /// <summary>Registers the builder of a scene (it creates the scene's objects when the scene loads by
        /// index or name). Scenes not registered load empty.</summary>
        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            SceneManagement.SceneManager.Register(buildIndex, name, build);
        }

        // ---------------------------------------------------------------- the object model

        internal static void Register(GameObject go)
        {
            gameObjects.Add(go);
            go.sceneHandle = SceneManagement.SceneManager.SceneForNewObjects();
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type))
            {
                throw new ArgumentException("AddComponent: " + type + " is not a Component");
            }
            if (typeof(Transform).IsAssignableFrom(type) && go.components.Count > 0)
            {
                if (type == typeof(RectTransform))
                {
                    EnsureRectTransform(go);
                }
                return go.transform;
            }
            if (NeedsRectTransform(type))
            {
                EnsureRectTransform(go);
            }
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            c.owner = go;
            go.components.Add(c);
            if (go.isTemplate || !(c is Behaviour b))
            {
                return c;
            }
            behaviours.Add(b);
            if (go.activeInHierarchy)
            {
                b.awoken = true;
                SendMessage(b, "Awake");
                if (!b.destroyed && b.enabledFlag && !b.enableSent && go.activeInHierarchy)
                {
                    b.enableSent = true;
                    SendMessage(b, "OnEnable");
                }
            }
            return c;
        }

        // UI components live on a RectTransform in Unity.
        static bool NeedsRectTransform(Type type)
        {
            if (type.Namespace == "UnityEngine.UI")
            {
                return true;
            }
            foreach (var data in type.GetCustomAttributesData())
            {
                if (data.AttributeType.Name == "RequireComponent"
                    && data.ConstructorArguments.Any(a => (a.Value as Type) == typeof(RectTransform)))
                {
                    return true;
                }
            }
            return false;
        }

        static void EnsureRectTransform(GameObject go)
        {
            var old = go.transform;
            if (old is RectTransform)
            {
                return;
            }
            var rect = new RectTransform();
            rect.owner = go;
            rect.CopyFrom(old);
            var parent = old.parent;
            if (parent != null)
            {
                var index = parent.children.IndexOf(old);
                parent.children[index] = rect;
                rect.SetParentField(parent);
            }
            foreach (var child in old.children)
            {
                rect.children.Add(child);
                child.SetParentField(rect);
            }
            old.children.Clear();
            old.destroyed = true;
            go.components[0] = rect;
        }

        internal static Transform TransformOf(Object o)
        {
            return (o as GameObject)?.transform ?? (o as Component)?.transform;
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelfFlag == value)
            {
                return;
            }
            var was = go.activeInHierarchy;
            go.activeSelfFlag = value;
            ActiveInHierarchyChanged(go, was);
        }

        internal static void ActiveInHierarchyChanged(GameObject go, bool wasActive)
        {
            if (go.isTemplate || go.destroyed)
            {
                return;
            }
            var now = go.activeInHierarchy;
            if (now == wasActive)
            {
                return;
            }
            if (now)
            {
                Activate(go);
            }
            else
            {
                Deactivate(go);
            }
        }

        static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!(c is Behaviour b) || b.destroyed)
                {
                    continue;
                }
                if (!b.awoken)
                {
                    b.awoken = true;
                    SendMessage(b, "Awake");
                }
                if (!b.destroyed && b.enabledFlag && !b.enableSent && go.activeInHierarchy)
                {
                    b.enableSent = true;
                    SendMessage(b, "OnEnable");
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelfFlag && go.activeInHierarchy)
                {
                    Activate(child.gameObject);
                }
            }
        }

        // Unity sends OnDisable and stops the coroutines of a GameObject that becomes inactive.
        static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is Behaviour b && !b.destroyed)
                {
                    if (b.enableSent)
                    {
                        b.enableSent = false;
                        SendMessage(b, "OnDisable");
                    }
                    if (b is MonoBehaviour mb)
                    {
                        StopAllCoroutines(mb);
                    }
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                Deactivate(child.gameObject);
            }
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.enabledFlag == value)
            {
                return;
            }
            b.enabledFlag = value;
            if (b.owner == null || b.owner.isTemplate || b.destroyed || !b.awoken || !b.owner.activeInHierarchy)
            {
                return;
            }
            if (value && !b.enableSent)
            {
                b.enableSent = true;
                SendMessage(b, "OnEnable");
            }
            else if (!value && b.enableSent)
            {
                b.enableSent = false;
                SendMessage(b, "OnDisable");
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var t = TransformOf(target);
            if (t == null)
            {
                return;
            }
            if (t.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            t.gameObject.dontDestroyOnLoad = true;
        }

        internal static IEnumerable<Object> FindObjectsOfType(Type type)
        {
            var live = gameObjects.Where(g => !g.destroyed && g.activeInHierarchy);
            if (type == typeof(GameObject))
            {
                return live.ToArray();
            }
            return live.SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        // ---------------------------------------------------------------- Destroy

        internal static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed || RefuseAsset(obj))
            {
                return;
            }
            if (!destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        static void RunDestroys()
        {
            for (var round = 0; round < 100 && destroyQueue.Count > 0; round++)
            {
                var batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        // Assets (what Resources loaded, prefab templates) are not destroyed by Destroy, as in Unity.
        internal static bool RefuseAsset(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.owner;
            if (obj.isAsset || (go != null && go.isTemplate))
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss: " + obj.name);
                return true;
            }
            return false;
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy && !go.isTemplate)
                {
                    Deactivate(go);
                }
                SendDestroy(go);
                go.transform.Detach();
                MarkDestroyed(go);
            }
            else if (obj is Transform t && t.owner != null && t.owner.transform == t)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    if (b.enableSent)
                    {
                        b.enableSent = false;
                        SendMessage(b, "OnDisable");
                    }
                    if (b.awoken)
                    {
                        SendMessage(b, "OnDestroy");
                    }
                }
                KillComponent(c);
                c.owner?.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void SendDestroy(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is Behaviour b && b.awoken && !b.destroyed)
                {
                    SendMessage(b, "OnDestroy");
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                SendDestroy(child.gameObject);
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray())
            {
                MarkDestroyed(child.gameObject);
            }
            foreach (var c in go.components.ToArray())
            {
                KillComponent(c);
            }
            go.destroyed = true;
            gameObjects.Remove(go);
        }

        static void KillComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopAllCoroutines(mb);
                invokes.RemoveAll(i => i.owner == (object)mb);
            }
            if (c is Behaviour b)
            {
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }

        // ---------------------------------------------------------------- messages

        /// <summary>Calls the message method by name (private or public, base classes included, most
        /// derived first); logs its exception; starts a returned IEnumerator as a coroutine.</summary>
        internal static bool SendMessage(Component c, string method, params object[] args)
        {
            var m = FindMessage(c.GetType(), method, args.Length);
            if (m == null)
            {
                return false;
            }
            object result = null;
            try
            {
                result = m.Invoke(c, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            if (result is IEnumerator routine && c is MonoBehaviour mb)
            {
                StartCoroutine(mb, routine);
            }
            return true;
        }

        static MethodInfo FindMessage(Type type, string method, int argCount)
        {
            var key = (type, method, argCount);
            lock (messageCache)
            {
                if (messageCache.TryGetValue(key, out var cached))
                {
                    return cached;
                }
            }
            MethodInfo found = null;
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == method && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount)
                    {
                        found = m;
                        break;
                    }
                }
            }
            lock (messageCache)
            {
                messageCache[key] = found;
            }
            return found;
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: the routine is null.");
                co.done = true;
                return co;
            }
            if (owner.destroyed || owner.owner == null || owner.owner.isTemplate || !owner.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co == null || co.done)
            {
                return;
            }
            co.done = true;
            if (co.child != null)
            {
                StopCoroutine(co.child);
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.owner == (object)owner)
                {
                    co.done = true;
                }
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (!co.done && co.endOfFrame == endOfFrame && IsReady(co))
                {
                    Step(co);
                }
            }
        }

        static bool IsReady(Coroutine co)
        {
            var waiting = co.waitingFor;
            try
            {
                switch (waiting)
                {
                    case WaitForEndOfFrame _:
                        return co.yieldFrame < Time.frameCount || !co.yieldedAtEndOfFrame;
                    case WaitForSeconds _:
                        return co.yieldFrame < Time.frameCount && Time.time >= co.resumeTime;
                    case CustomYieldInstruction instruction:
                        return !instruction.keepWaiting;
                    case Coroutine other:
                        return other.done;
                    case AsyncOperation operation:
                        return operation.isDone;
                    default:
                        return co.yieldFrame < Time.frameCount;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                co.done = true;
                return false;
            }
        }

        // Runs the routine up to its next wait; waits already over (a finished nested routine, a true
        // WaitUntil, a done operation) continue at once, as in Unity.
        static void Step(Coroutine co)
        {
            // Unlike Unity, which sets no such limit, one step follows at most 10000 waits that
            // are already over; past that the routine stays at its last yield until a later frame
            // resumes it.
            for (var guard = 0; guard < 10000; guard++)
            {
                if (co.done)
                {
                    return;
                }
                bool more;
                try
                {
                    more = co.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    Finish(co);
                    return;
                }
                var yielded = co.routine.Current;
                co.waitingFor = yielded;
                co.yieldFrame = Time.frameCount;
                co.yieldedAtEndOfFrame = inEndOfFrame;
                co.endOfFrame = yielded is WaitForEndOfFrame;
                co.child = null;
                switch (yielded)
                {
                    case WaitForSeconds wait:
                        co.resumeTime = Time.time + wait.seconds;
                        return;
                    case CustomYieldInstruction instruction:
                        bool keep;
                        try
                        {
                            keep = instruction.keepWaiting;
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                            co.done = true;
                            return;
                        }
                        if (keep)
                        {
                            return;
                        }
                        continue;
                    case Coroutine other:
                        if (!other.done)
                        {
                            WaitFor(other, co);
                            return;
                        }
                        continue;
                    case AsyncOperation operation:
                        if (!operation.isDone)
                        {
                            return;
                        }
                        continue;
                    case IEnumerator nested:
                        var child = new Coroutine { owner = co.owner, routine = nested };
                        coroutines.Add(child);
                        co.child = child;
                        co.waitingFor = child;
                        Step(child);
                        if (!child.done)
                        {
                            WaitFor(child, co);
                            return;
                        }
                        continue;
                    default:
                        return;
                }
            }
        }

        static void WaitFor(Coroutine awaited, Coroutine waiter)
        {
            if (awaited.waiters == null)
            {
                awaited.waiters = new List<Coroutine>();
            }
            awaited.waiters.Add(waiter);
        }

        // A routine ran to its end: the routines waiting for it go on at once.
        static void Finish(Coroutine co)
        {
            co.done = true;
            var waiters = co.waiters;
            co.waiters = null;
            if (waiters == null)
            {
                return;
            }
            foreach (var waiter in waiters)
            {
                if (!waiter.done && waiter.waitingFor == (object)co)
                {
                    Step(waiter);
                }
            }
        }

        // ---------------------------------------------------------------- Invoke

        internal static void Invoke(MonoBehaviour owner, string method, float time)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time });
        }

        static void RunInvokes()
        {
            foreach (var entry in invokes.ToArray())
            {
                if (entry.owner.destroyed)
                {
                    invokes.Remove(entry);
                    continue;
                }
                if (Time.time < entry.time)
                {
                    continue;
                }
                invokes.Remove(entry);
                if (!SendMessage(entry.owner, entry.method))
                {
                    Debug.LogError("Trying to Invoke method: " + entry.owner.GetType().Name + "." + entry.method + " couldn't be called.");
                }
            }
        }

        // ---------------------------------------------------------------- log

        internal static void WriteLog(LogType type, string text)
        {
            lock (logLock)
            {
                Console.WriteLine(text);
                var handler = LogWritten;
                if (handler != null)
                {
                    try
                    {
                        handler(type, text);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("LogWritten handler failed: " + e);
                    }
                }
            }
        }
    }
}
