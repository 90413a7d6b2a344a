// Stand-in for Unity's engine: the SDK callback queue of the ad/billing stand-ins.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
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
