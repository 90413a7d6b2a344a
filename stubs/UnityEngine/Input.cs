// Stand-in for Unity's engine: Input (keys, mouse, touches) and Screen. Tests feed input through the public Simulate*/Set* hooks.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly List<KeyCode> pendingDown = new List<KeyCode>();
        static readonly HashSet<KeyCode> downNow = new HashSet<KeyCode>();
        static int downFrame = -1;
        static int pendingFrame = -1;
        static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static bool touchSupported => true;
        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount => touchList.Length;
        public static Touch[] touches => (Touch[])touchList.Clone();

        /// <summary>Test hook: the key reads as pressed down (GetKeyDown) during the next frame only, as in Unity: a press that
        /// no one reads in that frame is gone.</summary>
        public static void SimulateKeyDown(KeyCode key)
        {
            pendingDown.Add(key);
            pendingFrame = Time.frameCount;
        }

        /// <summary>Test hook: the key (or mouse button Mouse0..Mouse2) stays held for GetKey until released here.</summary>
        public static void SetKey(KeyCode key, bool isHeld)
        {
            if (isHeld)
            {
                held.Add(key);
            }
            else
            {
                held.Remove(key);
            }
        }

        /// <summary>Test hook: the touches on the screen from now on (none after SetTouches()).</summary>
        public static void SetTouches(params Touch[] touches)
        {
            touchList = touches == null ? new Touch[0] : (Touch[])touches.Clone();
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
            return held.Contains(key) || downNow.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static Touch GetTouch(int index)
        {
            return touchList[index];
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static bool fullScreen { get; set; } = true;

        /// <summary>Sets the size that width and height report (1080 x 1920 portrait by default).</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }
}
