// Stand-in for Unity's engine: pieces the ad/billing stand-ins need before stubs/UnityEngine has them (Sprite, UI.Button, SDK callback queue).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    /// <summary>
    /// Runs SDK callbacks on the main thread on the next frame, as the real SDKs deliver them through the
    /// player. Until the engine offers Engine.Post(Action), a hidden object's Update drains the queue;
    /// once it does, Post should hand on to it.
    /// </summary>
    internal static class SdkMainThread
    {
        static readonly Queue<Action> pending = new Queue<Action>();
        static Pump pump;

        internal static void Post(Action action)
        {
            if (pump == null)
            {
                var go = new GameObject("SdkMainThread");
                go.hideFlags = HideFlags.HideAndDontSave;
                Object.DontDestroyOnLoad(go);
                pump = go.AddComponent<Pump>();
            }
            pending.Enqueue(action);
        }

        sealed class Pump : MonoBehaviour
        {
            void Update()
            {
                // Only what was queued before this frame runs now; what those callbacks queue waits a frame.
                for (int count = pending.Count; count > 0; count--)
                {
                    pending.Dequeue()();
                }
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
    }
}
