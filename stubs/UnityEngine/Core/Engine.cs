// Stand-in for Unity's engine: the player's runtime behind the object model (live objects, messages,
// coroutines, the frame loop). Tests and stubs/Player drive it through Engine.Frame().
// SKELETON: the frame loop, coroutine scheduling and scenes are filled in by the engine-core work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Object> assets = new List<Object>();

        internal static void Register(GameObject go)
        {
            gameObjects.Add(go);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            c.name = go.name;
            go.components.Add(c);
            SendMessage(c, "Awake");
            SendMessage(c, "OnEnable");
            return c;
        }

        internal static Transform TransformOf(Object o)
        {
            return (o as GameObject)?.transform ?? (o as Component)?.transform;
        }

        internal static void Destroy(Object obj, float delay)
        {
            DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform)
                {
                    DestroyNow(child.gameObject);
                }
                foreach (var c in go.components.ToArray())
                {
                    SendMessage(c, "OnDestroy");
                    c.destroyed = true;
                }
                gameObjects.Remove(go);
            }
            else if (obj is Component c)
            {
                SendMessage(c, "OnDestroy");
                c.owner.components.Remove(c);
            }
            obj.destroyed = true;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var t = TransformOf(target);
            if (t != null)
            {
                t.root.gameObject.dontDestroyOnLoad = true;
            }
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            throw new NotImplementedException();
        }

        internal static IEnumerable<Object> FindObjectsOfType(Type type)
        {
            if (type == typeof(GameObject))
            {
                return gameObjects.Where(g => g.activeInHierarchy).ToArray();
            }
            return gameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
        }

        internal static void SetActive(GameObject go, bool value)
        {
            go.activeSelfFlag = value;
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            b.EnabledFlag = value;
        }

        internal static void SendMessage(Component c, string method, params object[] args)
        {
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (m != null && m.GetParameters().Length == args.Length)
                {
                    var result = m.Invoke(c, args);
                    if (result is IEnumerator routine && c is MonoBehaviour mb)
                    {
                        StartCoroutine(mb, routine);
                    }
                    return;
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            throw new NotImplementedException();
        }

        internal static void StopCoroutine(Coroutine routine)
        {
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeatRate)
        {
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
        }

        /// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, end of frame, destroy queue.</summary>
        public static void Frame()
        {
        }
    }
}
