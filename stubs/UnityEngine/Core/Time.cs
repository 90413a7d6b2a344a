// Stand-in for Unity's engine: Time, advanced by Engine.Frame() by Engine.FrameDeltaTime per frame (the clock is simulated).
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }
}
