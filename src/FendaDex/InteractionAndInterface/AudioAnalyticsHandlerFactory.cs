/*
 * Builds an AudioAnalyticsHandler with a platform audio object from NativeAudioFactory, so callers
 * supply only the session, audio config and user property dependencies.
 */
using FendaDex.Native.Audio;

namespace FendaDex.InteractionAndInterface
{
    using App;

    internal static class AudioAnalyticsHandlerFactory
    {
        public static AudioAnalyticsHandler Create(ISession sessionManager, IPlayerAudioConfigProvider playerAudioConfigProvider, IUserPropertyManager userPropertyManager)
        {
            INativeAudio nativeAudio = NativeAudioFactory.CreateNativeAudio();
            return new AudioAnalyticsHandler(sessionManager, playerAudioConfigProvider, nativeAudio, userPropertyManager);
        }
    }
}
