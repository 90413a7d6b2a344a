using System;
using System.Collections.Generic;

namespace FendaDex.GarroNor.Thread
{
    /// <summary>
    /// Runs actions queued from any thread (SDK callbacks) on the main thread, in its next Update,
    /// in the order they were queued. Init must be called on the main thread before other threads
    /// queue; the object lives across scene loads.
    /// </summary>
    public class UnityMainThread : TPSingleton<UnityMainThread>
    {
        private readonly Queue<Action> queue = new Queue<Action>();

        public static void Init()
        {
            // Finds or creates the component now, on the main thread.
            _ = Instance;
        }

        protected override void Awake()
        {
            base.Awake();
            DontDestroyOnLoad(gameObject);
        }

        public void QueueEvent(Action action)
        {
            action.ThrowIfNull(nameof(action));

            lock (queue)
            {
                queue.Enqueue(action);
            }
        }

        private void Update()
        {
            // Actions queued while these run wait for the next frame.
            Action[] actions;
            lock (queue)
            {
                if (queue.Count == 0)
                {
                    return;
                }

                actions = queue.ToArray();
                queue.Clear();
            }

            foreach (var action in actions)
            {
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    FenleLix.LogError("[UnityMainThread] Queued action failed: " + exception);
                }
            }
        }
    }
}
