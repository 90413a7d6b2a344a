// Stand-in for DOTween (DG.Tweening): Tween, Tweener and Sequence. A tween moves its value from its start to its
// end over its duration as DOTween's runner advances it each frame, loops, and fires its callbacks.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);

    public delegate void DOSetter<in T>(T pNewValue);

    public abstract class Tween
    {
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal Ease ease;
        internal bool autoKill = DOTween.defaultAutoKill;
        internal bool independentUpdate;
        internal TweenCallback onComplete;
        internal TweenCallback onPlay;
        internal Sequence sequence;

        internal bool active = true;
        internal bool playing;
        internal bool playFired;
        internal bool started;
        internal bool complete;
        int completedLoops;
        float position;
        float delayElapsed;

        readonly UnityEngine.Object target;
        readonly bool hasTarget;

        internal Tween(float duration, Ease ease, bool autoPlay, UnityEngine.Object target)
        {
            this.duration = Math.Max(0f, duration);
            this.ease = ease;
            this.target = target;
            hasTarget = !ReferenceEquals(target, null);
            playing = autoPlay;
            DOTween.Add(this);
        }

        /// <summary>Safe mode: a tween whose target was destroyed does nothing more.</summary>
        internal virtual bool TargetLost => hasTarget && target == null;

        internal float FullDuration => delay + duration * Math.Max(1, loops);

        /// <summary>Puts the animated value at loopPosition seconds into one loop.</summary>
        internal abstract void Render(float loopPosition);

        /// <summary>Puts the animated value back where it started (if the tween has started).</summary>
        internal abstract void ResetToStart();

        /// <summary>Advances a tween that runs on its own (not inside a sequence) by dt seconds.</summary>
        internal void Advance(float dt)
        {
            if (!active || !playing || complete)
            {
                return;
            }
            if (TargetLost)
            {
                DOTween.Kill(this);
                return;
            }
            if (!playFired)
            {
                playFired = true;
                onPlay?.Invoke();
            }
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay)
                {
                    return;
                }
                dt = delayElapsed - delay;
                delayElapsed = delay;
            }
            position += dt;
            while (position >= duration)
            {
                completedLoops++;
                if (loops >= 0 && completedLoops >= loops)
                {
                    position = duration;
                    Render(duration);
                    complete = true;
                    playing = false;
                    onComplete?.Invoke();
                    if (autoKill)
                    {
                        DOTween.Kill(this);
                    }
                    return;
                }
                Render(duration);
                if (duration <= 0f)
                {
                    position = 0f;
                    break;
                }
                position -= duration;
            }
            Render(position);
        }

        /// <summary>Puts a tween nested in a sequence at time seconds from its own start (delay included).</summary>
        internal void Goto(float time)
        {
            var local = Math.Max(0f, time - delay);
            var loopCount = Math.Max(1, loops);
            var loop = duration > 0f ? (int)(local / duration) : loopCount;
            if (loop >= loopCount)
            {
                Render(duration);
                if (!complete)
                {
                    complete = true;
                    onComplete?.Invoke();
                }
            }
            else
            {
                complete = false;
                Render(local - loop * duration);
            }
        }

        internal void Play()
        {
            if (active && sequence == null && !complete && !playing)
            {
                playing = true;
                playFired = false;
            }
        }

        internal void Pause()
        {
            playing = false;
        }

        internal void Rewind(bool includeDelay)
        {
            playing = false;
            playFired = false;
            complete = false;
            completedLoops = 0;
            position = 0f;
            delayElapsed = includeDelay ? 0f : delay;
            ResetToStart();
        }
    }

    /// <summary>A tween of one value: its start is read when it first runs, then it moves towards its end.</summary>
    public class Tweener : Tween
    {
        readonly Func<Action<float>> startup;
        Action<float> apply;

        /// <param name="startup">Reads the start value and returns what sets the value at an eased progress (0..1).</param>
        internal Tweener(float duration, Func<Action<float>> startup, UnityEngine.Object target)
            : base(duration, Ease.OutQuad, DOTween.defaultAutoPlay == AutoPlay.All || DOTween.defaultAutoPlay == AutoPlay.AutoPlayTweeners, target)
        {
            this.startup = startup;
        }

        internal override void Render(float loopPosition)
        {
            if (TargetLost)
            {
                return;
            }
            if (!started)
            {
                started = true;
                apply = startup();
            }
            apply(Easing.Evaluate(ease, duration > 0f ? loopPosition / duration : 1f));
        }

        internal override void ResetToStart()
        {
            if (started && !TargetLost)
            {
                apply(0f);
            }
        }
    }

    /// <summary>A timeline of tweens: each nested tween runs at its place in the sequence's time.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        float rendered;

        internal Sequence()
            : base(0f, Ease.Linear, DOTween.defaultAutoPlay == AutoPlay.All || DOTween.defaultAutoPlay == AutoPlay.AutoPlaySequences, null)
        {
        }

        internal override bool TargetLost
        {
            get
            {
                foreach (var item in items)
                {
                    if (item.Value.TargetLost)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            // This stub adds a tween even after the sequence has started playing. DOTween refuses
            // that with an error once the sequence is locked.
            if (t != null && t.sequence == null && t != this)
            {
                t.sequence = this;
                DOTween.Detach(t);
                items.Add(new KeyValuePair<float, Tween>(atPosition, t));
                duration = Math.Max(duration, atPosition + t.FullDuration);
            }
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += Math.Max(0f, interval);
            return this;
        }

        internal override void Render(float loopPosition)
        {
            started = true;
            var time = duration > 0f ? Math.Clamp(Easing.Evaluate(ease, loopPosition / duration), 0f, 1f) * duration : 0f;
            if (time < rendered)
            {
                for (var i = items.Count - 1; i >= 0; i--)
                {
                    if (items[i].Key > time)
                    {
                        items[i].Value.ResetToStart();
                        items[i].Value.complete = false;
                    }
                }
            }
            foreach (var item in items)
            {
                if (item.Key <= time && !item.Value.TargetLost)
                {
                    item.Value.Goto(time - item.Key);
                }
            }
            rendered = time;
        }

        internal override void ResetToStart()
        {
            for (var i = items.Count - 1; i >= 0; i--)
            {
                items[i].Value.ResetToStart();
                items[i].Value.complete = false;
            }
            rendered = 0f;
        }
    }
}
