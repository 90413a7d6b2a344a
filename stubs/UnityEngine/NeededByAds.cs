// Stand-in for Unity's engine: the queue through which the ad and billing stand-ins deliver SDK callbacks on the main thread.
using System;

namespace UnityEngine
{
    /// <summary>Runs SDK callbacks on the main thread on the next frame, as the real SDKs deliver them through the player.</summary>
    internal static class SdkMainThread
    {
        internal static void Post(Action action)
        {
            Engine.Post(action);
        }
    }
}
