/*
 * Holds one sound's name, loop flag and playback state, and forwards pause, resume and stop
 * requests for that sound to TalriDor.Audio, passing itself along.
 */
using System;

namespace FendaDex
{
    public class TPAudioHandle
    {
        public string Name { private set; get; }
        public bool IsLoop { private set; get; }
        /// <summary>
        /// Starts as Stopped; IsPlaying, IsPaused and IsStopped read only this field.
        /// </summary>
        public AudioState State = AudioState.Stopped;

        public Action OnPause;
        public Action OnStop;
        public Action OnResume;

        public TPAudioHandle(TPAudioConfigEntry config)
        {
            // A null config gives a placeholder handle named "Invalid handle" that stays Stopped
            // and non-looping.
            if (config == null)
            {
                Name = "Invalid handle";
                State = AudioState.Stopped;
                return;
            }

            Name = config.soundName;
            IsLoop = config.isLoop;
        }

        public bool IsPlaying()
        {
            return State == AudioState.Playing;
        }

        public bool IsPaused()
        {
            return State == AudioState.Paused;
        }

        public bool IsStopped()
        {
            return State == AudioState.Stopped;
        }

        public void Resume()
        {
            TalriDor.Audio.ResumeSound(this);
        }

        public void Pause()
        {
            TalriDor.Audio.PauseSound(this);
        }

        public void Stop()
        {
            TalriDor.Audio.StopSound(this);
        }
    }
}
