/*
 * Three playback states for audio: playing, paused or stopped.
 */
namespace FendaDex
{
    public enum AudioState
    {
        Playing,
        Paused,
        Stopped
    }
}
