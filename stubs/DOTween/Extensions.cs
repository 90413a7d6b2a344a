// Stand-in for DOTween (DG.Tweening): the settings, control and shortcut extension methods the game calls.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>-1 loops forever; a looping tween fires OnComplete only after its last loop.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops < 0 ? -1 : Math.Max(1, loops);
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetRecyclable<T>(this T t, bool recyclable) where T : Tween
        {
            return t;
        }

        /// <summary>true: the tween runs on unscaled time (ignores Time.timeScale).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.independentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>Fires on the first frame the tween runs after each Play.</summary>
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onPlay = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            t.Play();
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            t.Pause();
            return t;
        }

        /// <summary>Back to the start values, then playing again; changeDelayTo >= 0 replaces the delay.</summary>
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
        {
            if (!t.active)
            {
                return;
            }
            if (changeDelayTo >= 0f)
            {
                t.delay = changeDelayTo;
            }
            t.Rewind(includeDelay);
            t.Play();
        }

        /// <summary>Back to the start values, paused.</summary>
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t.active)
            {
                t.Rewind(includeDelay);
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new Tweener(duration, () =>
            {
                var from = target.position;
                return p =>
                {
                    var x = from.x + (endValue.x - from.x) * p;
                    var y = from.y + (endValue.y - from.y) * p;
                    var z = from.z + (endValue.z - from.z) * p;
                    target.position = snapping ? new Vector3(MathF.Round(x), MathF.Round(y), MathF.Round(z)) : new Vector3(x, y, z);
                };
            }, target);
        }

        /// <summary>Shakes the scale around its start by punch, fading out, and ends where it started.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return new Tweener(duration, () =>
            {
                var from = target.localScale;
                return p => target.localScale = Offset(from, punch, Punch(p, vibrato, elasticity));
            }, target);
        }

        /// <summary>Shakes the local rotation (euler angles) around its start by punch, and ends where it started.</summary>
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return new Tweener(duration, () =>
            {
                var from = target.localEulerAngles;
                return p => target.localEulerAngles = Offset(from, punch, Punch(p, vibrato, elasticity));
            }, target);
        }

        static Vector3 Offset(Vector3 from, Vector3 punch, float amount)
        {
            return new Vector3(from.x + punch.x * amount, from.y + punch.y * amount, from.z + punch.z * amount);
        }

        /// <summary>A decaying oscillation: 0 at the start and at the end, vibrato swings, backswings scaled by elasticity.</summary>
        static float Punch(float p, int vibrato, float elasticity)
        {
            var wave = MathF.Sin(p * MathF.PI * Math.Max(1, vibrato));
            if (wave < 0f)
            {
                wave *= Math.Clamp(elasticity, 0f, 1f);
            }
            return (1f - p) * wave;
        }
    }
}
