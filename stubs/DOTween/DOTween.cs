// Stand-in for DOTween (DG.Tweening.DOTween, DOVirtual): global settings and the list of live tweens, advanced each
// frame by a hidden runner object (created on demand, DontDestroyOnLoad) with Time.deltaTime, or
// Time.unscaledDeltaTime for tweens set to SetUpdate(true).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum AutoPlay
    {
        None,
        AutoPlaySequences,
        AutoPlayTweeners,
        All
    }

    public enum LogBehaviour
    {
        Default,
        Verbose,
        ErrorsOnly
    }

    public interface IDOTweenInit
    {
        IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenRunner runner;

        public static bool showUnityEditorReport;
        public static bool defaultAutoKill = true;
        public static AutoPlay defaultAutoPlay = AutoPlay.All;

        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
            EnsureRunner();
            return new DOTweenInit();
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>A tween of a value that only the setter knows of, from startValue to endValue.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return new Tweener(duration, () => p => setter(startValue + (endValue - startValue) * p), null);
        }

        public static int PauseAll()
        {
            var count = 0;
            foreach (var t in tweens)
            {
                if (t.playing)
                {
                    t.Pause();
                    count++;
                }
            }
            return count;
        }

        /// <summary>Kills the tweens whose targets were destroyed; answers how many.</summary>
        public static int Validate()
        {
            var count = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.TargetLost)
                {
                    Kill(t);
                    count++;
                }
            }
            return count;
        }

        internal static void Add(Tween t)
        {
            EnsureRunner();
            tweens.Add(t);
        }

        /// <summary>A tween put into a sequence is advanced by the sequence, no longer on its own.</summary>
        internal static void Detach(Tween t)
        {
            tweens.Remove(t);
        }

        internal static void Kill(Tween t)
        {
            t.active = false;
            t.playing = false;
            tweens.Remove(t);
        }

        internal static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                t.Advance(t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        static void EnsureRunner()
        {
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenRunner>();
            }
        }

        sealed class DOTweenInit : IDOTweenInit
        {
            public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity)
            {
                return this;
            }
        }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return new Tweener(duration, () => p => onVirtualUpdate(from + (to - from) * p), null);
        }
    }

    /// <summary>The hidden object whose Update advances every live tween.</summary>
    sealed class DOTweenRunner : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update();
        }
    }
}
