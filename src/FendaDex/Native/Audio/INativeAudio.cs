/*
 * Queries device audio state: earphones, volume, and whether background sound is playing.
 */
namespace FendaDex.Native.Audio
{
    public interface INativeAudio
    {
        bool IsUsingEarphones();
        double GetVolume();
        bool HasBackGroundSoundPlaying();
    }
}
