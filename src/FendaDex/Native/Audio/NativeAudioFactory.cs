namespace FendaDex.Native.Audio
{
    /// <summary>
    /// Picks the device audio reader for the platform. Off-device there is no native audio
    /// plugin, so the reader answers as a phone on its speaker would: no earphones, full volume, no
    /// other app playing.
    /// </summary>
    public static class NativeAudioFactory
    {
        public static INativeAudio CreateNativeAudio()
        {
            return new DefaultNativeAudio();
        }

        private class DefaultNativeAudio : INativeAudio
        {
            public bool IsUsingEarphones()
            {
                return false;
            }

            public double GetVolume()
            {
                return 1.0d;
            }

            public bool HasBackGroundSoundPlaying()
            {
                return false;
            }
        }
    }
}
