// Stand-in for Unity's engine: AudioClip and AudioSource; a source records what it plays and for how long, no sound is made.
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Seconds; 0 (unknown) makes a play last until the next frame.</summary>
        public float length { get; set; }
    }

    /// <summary>Plays in unscaled time: a clip that does not loop stops after its length divided by the pitch.</summary>
    public class AudioSource : Behaviour
    {
        bool playing;
        float startTime;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public bool playOnAwake { get; set; } = true;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying
        {
            get
            {
                if (playing && !loop && clip != null)
                {
                    var elapsed = Time.unscaledTime - startTime;
                    var length = clip.length / System.Math.Max(System.Math.Abs(pitch), 0.01f);
                    if (length > 0f ? elapsed >= length : elapsed > 0f)
                    {
                        playing = false;
                    }
                }
                return playing;
            }
        }

        public float time => playing ? Time.unscaledTime - startTime : 0f;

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

        float pausedAt = -1f;
    }
}
