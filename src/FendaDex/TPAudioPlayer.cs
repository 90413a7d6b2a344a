using System;
using UnityEngine;

namespace FendaDex
{
    /// <summary>
    /// One pooled AudioSource bound to the handle it plays. It keeps the handle's State in step
    /// and raises OnSoundStop when the sound is stopped or a non-looping clip ends, so TPAudio can
    /// take the player back into its pool. While it plays, its source is muted whenever the
    /// handle's mute check says so.
    /// </summary>
    public class TPAudioPlayer : MonoBehaviour
    {
        public AudioSource AudioSource { get; private set; }

        public event Action OnSoundStop;

        private TPAudioHandle handle;
        private Func<bool> isMuted;

        public void Init()
        {
            AudioSource = gameObject.AddComponent<AudioSource>();
        }

        public void SetAudioHandle(TPAudioHandle audioHandle, Func<bool> isMuted)
        {
            handle = audioHandle;
            this.isMuted = isMuted;
            AudioSource.mute = isMuted();
        }

        public void Pause()
        {
            if (handle == null || handle.State != AudioState.Playing)
            {
                return;
            }

            AudioSource.Pause();
            handle.State = AudioState.Paused;
            handle.OnPause?.Invoke();
        }

        public void Resume()
        {
            if (handle == null || handle.State != AudioState.Paused)
            {
                return;
            }

            AudioSource.UnPause();
            handle.State = AudioState.Playing;
            handle.OnResume?.Invoke();
        }

        /// <summary>
        /// The handle is released before the events fire, so a second Stop does nothing.
        /// </summary>
        public void Stop()
        {
            if (handle == null)
            {
                return;
            }

            TPAudioHandle stoppedHandle = handle;
            handle = null;

            AudioSource.Stop();
            stoppedHandle.State = AudioState.Stopped;
            stoppedHandle.OnStop?.Invoke();
            OnSoundStop?.Invoke();
        }

        private void Update()
        {
            if (handle != null)
            {
                AudioSource.mute = isMuted();
            }

            // A paused source is not playing either, so only a playing handle can end here.
            if (handle != null && handle.State == AudioState.Playing && !AudioSource.loop && !AudioSource.isPlaying)
            {
                Stop();
            }
        }
    }
}
