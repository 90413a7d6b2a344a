// Stand-in for Unity's engine: Input (keys, mouse, touches) and Screen. Tests feed input through the public SimulateKeyDown hook.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        Mouse0 = 323
    }

    public struct Touch
    {
        public Vector2 position { get; }
    }

    public static class Input
    {
        static readonly List<KeyCode> pendingDown = new List<KeyCode>();
        static readonly HashSet<KeyCode> downNow = new HashSet<KeyCode>();
        static int downFrame = -1;
        static int pendingFrame = -1;

        /// <summary>No mouse moves and no screen is touched here.</summary>
        public static Vector3 mousePosition => Vector3.zero;
        public static int touchCount => 0;

        /// <summary>Test hook: the key reads as pressed down (GetKeyDown) during the next frame only, as in Unity: a press that
        /// no one reads in that frame is gone.</summary>
        public static void SimulateKeyDown(KeyCode key)
        {
            pendingDown.Add(key);
            pendingFrame = Time.frameCount;
        }

        /// <summary>Keys simulated during the previous frame become the pressed-down keys of the current frame.</summary>
        static void Refresh()
        {
            if (downFrame != Time.frameCount)
            {
                downNow.Clear();
                if (pendingDown.Count > 0 && pendingFrame < Time.frameCount)
                {
                    if (pendingFrame == Time.frameCount - 1)
                    {
                        downNow.UnionWith(pendingDown);
                    }
                    pendingDown.Clear();
                }
                downFrame = Time.frameCount;
            }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            Refresh();
            return downNow.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            Refresh();
            return downNow.Contains(key);
        }

        public static Touch GetTouch(int index)
        {
            throw new IndexOutOfRangeException("No touch " + index + ": the screen is not touched.");
        }
    }

    public static class Screen
    {
        /// <summary>1080 x 1920 portrait.</summary>
        public static int width => 1080;
        public static int height => 1920;
    }
}
