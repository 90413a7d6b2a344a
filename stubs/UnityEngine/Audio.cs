// Stand-in for Unity's engine: AudioClip and AudioSource; a source records what it plays and for how long, no sound is made.
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    /// <summary>Plays in unscaled time: a clip (of unknown length) that does not loop stops after the frame it started in.</summary>
    public class AudioSource : Behaviour
    {
        bool playing;
        float startTime;
        float pausedAt = -1f;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float spatialBlend { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying
        {
            get
            {
                if (playing && !loop && clip != null && Time.unscaledTime - startTime > 0f)
                {
                    playing = false;
                }
                return playing;
            }
        }

        public void Play()
        {
            playing = clip != null;
            startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
            pausedAt = -1f;
        }

        /// <summary>Holds the clip where it is; UnPause plays on from there.</summary>
        public void Pause()
        {
            if (isPlaying)
            {
                pausedAt = Time.unscaledTime - startTime;
                playing = false;
            }
        }

        public void UnPause()
        {
            if (pausedAt >= 0f)
            {
                startTime = Time.unscaledTime - pausedAt;
                playing = true;
                pausedAt = -1f;
            }
        }
    }
}
