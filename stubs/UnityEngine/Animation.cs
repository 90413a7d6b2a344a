// Stand-in for Unity's engine: Animator with its controller, parameters, clips, clip events and state machine behaviours; states are played on the frame loop, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>A call to a method on the animated GameObject at a time of a clip.</summary>
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public bool isLooping { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];

        public void AddEvent(AnimationEvent evt)
        {
            events = events.Concat(new[] { evt }).ToArray();
        }
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
        public int nameHash => Animator.StringToHash(name);
    }

    /// <summary>
    /// The controller asset. Stand-in layout of a state machine: each clip is a state of the same name, entered by
    /// Play(name) or by a trigger of that name; defaultState is entered when the Animator is enabled; the
    /// behaviours hear every state's enter and exit.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
        public AnimatorControllerParameter[] parameters { get; set; } = new AnimatorControllerParameter[0];
        public string defaultState { get; set; }
        public StateMachineBehaviour[] behaviours { get; set; } = new StateMachineBehaviour[0];
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;

        public int shortNameHash => Animator.StringToHash(stateName ?? string.Empty);
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool loop { get; internal set; }

        public bool IsName(string name)
        {
            return stateName != null && stateName == name;
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        StateMachineBehaviour[] behaviourInstances;
        RuntimeAnimatorController controller;
        string stateName;
        AnimationClip stateClip;
        float stateTime;
        bool stateStarted;

        public float speed { get; set; } = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                behaviourInstances = null;
                stateName = null;
                stateClip = null;
                if (gameObject != null && isActiveAndEnabled)
                {
                    EnterDefaultState();
                }
            }
        }

        public AnimatorControllerParameter[] parameters => controller == null ? new AnimatorControllerParameter[0] : controller.parameters;

        public static int StringToHash(string name)
        {
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var ch in name)
                {
                    hash = (hash ^ ch) * 16777619;
                }
                return hash;
            }
        }

        public void SetTrigger(string name)
        {
            var clip = FindClip(name);
            if (clip != null && isActiveAndEnabled)
            {
                values.Remove(name);
                Play(name);
            }
            else
            {
                values[name] = true;
            }
        }

        public void ResetTrigger(string name)
        {
            values.Remove(name);
        }

        public void SetBool(string name, bool value)
        {
            values[name] = value;
        }

        /// <summary>A bool parameter, or whether a trigger is set and not yet used.</summary>
        public bool GetBool(string name)
        {
            return values.TryGetValue(name, out var v) ? (bool)v : DefaultOf(name)?.defaultBool ?? false;
        }

        public void SetInteger(string name, int value)
        {
            values[name] = value;
        }

        public int GetInteger(string name)
        {
            return values.TryGetValue(name, out var v) ? (int)v : DefaultOf(name)?.defaultInt ?? 0;
        }

        public void SetFloat(string name, float value)
        {
            values[name] = value;
        }

        public float GetFloat(string name)
        {
            return values.TryGetValue(name, out var v) ? (float)v : DefaultOf(name)?.defaultFloat ?? 0f;
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, 0f);
        }

        public void Play(string stateName, int layer)
        {
            Play(stateName, layer, 0f);
        }

        /// <summary>Leaves the current state (behaviours hear OnStateExit) and enters the named one at the given normalized time.</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (this.stateName != null)
            {
                ExitState();
            }
            this.stateName = stateName;
            stateClip = FindClip(stateName);
            stateTime = stateClip == null ? 0f : normalizedTime * stateClip.length;
            stateStarted = false;
            var info = GetCurrentAnimatorStateInfo(0);
            foreach (var b in Behaviours())
            {
                b.OnStateEnter(this, info, 0);
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var length = stateClip == null ? 0f : stateClip.length;
            return new AnimatorStateInfo
            {
                stateName = stateName,
                length = length,
                loop = stateClip != null && stateClip.isLooping,
                normalizedTime = length > 0f ? stateTime / length : 1f
            };
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            return Behaviours().OfType<T>().FirstOrDefault();
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            return Behaviours().OfType<T>().ToArray();
        }

        void OnEnable()
        {
            EnterDefaultState();
        }

        void EnterDefaultState()
        {
            if (controller != null && !string.IsNullOrEmpty(controller.defaultState))
            {
                Play(controller.defaultState);
            }
        }

        void OnDisable()
        {
            stateName = null;
            stateClip = null;
        }

        /// <summary>Runs the current clip: its events fire as their time passes; a clip that does not loop ends its state.</summary>
        void Update()
        {
            if (stateClip == null)
            {
                return;
            }
            var clip = stateClip;
            var from = stateTime;
            var first = !stateStarted;
            stateStarted = true;
            stateTime += Time.deltaTime * speed;
            var to = clip.isLooping ? stateTime : Math.Min(stateTime, clip.length);
            foreach (var evt in clip.events.OrderBy(e => e.time))
            {
                var cycle = clip.isLooping && clip.length > 0f ? clip.length : float.PositiveInfinity;
                var t = evt.time;
                if (!float.IsPositiveInfinity(cycle) && from > t)
                {
                    t += (float)Math.Floor((from - t) / cycle) * cycle;
                }
                for (; t <= to; t += cycle)
                {
                    if (t > from || (first && t == from))
                    {
                        Fire(evt);
                        if (stateClip != clip)
                        {
                            return;
                        }
                    }
                }
            }
            if (!clip.isLooping && stateTime >= clip.length)
            {
                ExitState();
                stateName = null;
                stateClip = null;
            }
        }

        void Fire(AnimationEvent evt)
        {
            if (string.IsNullOrEmpty(evt.functionName) || gameObject == null)
            {
                return;
            }
            foreach (var c in gameObject.GetComponents<MonoBehaviour>())
            {
                for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    var m = t.GetMethod(evt.functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                    if (m == null)
                    {
                        continue;
                    }
                    var ps = m.GetParameters();
                    object[] args = null;
                    if (ps.Length == 1)
                    {
                        var p = ps[0].ParameterType;
                        args = new[] { p == typeof(string) ? evt.stringParameter : p == typeof(float) ? evt.floatParameter : p == typeof(int) ? evt.intParameter : p == typeof(AnimationEvent) ? (object)evt : null };
                    }
                    m.Invoke(c, args);
                    break;
                }
            }
        }

        void ExitState()
        {
            var info = GetCurrentAnimatorStateInfo(0);
            foreach (var b in Behaviours())
            {
                b.OnStateExit(this, info, 0);
            }
        }

        AnimationClip FindClip(string name)
        {
            return controller?.animationClips.FirstOrDefault(c => c != null && c.name == name);
        }

        AnimatorControllerParameter DefaultOf(string name)
        {
            return parameters.FirstOrDefault(p => p.name == name);
        }

        /// <summary>The animator's own copies of the controller's behaviours (public fields copied), made on first use.</summary>
        StateMachineBehaviour[] Behaviours()
        {
            if (behaviourInstances == null)
            {
                var list = new List<StateMachineBehaviour>();
                foreach (var source in controller == null ? new StateMachineBehaviour[0] : controller.behaviours)
                {
                    if (source == null)
                    {
                        continue;
                    }
                    var copy = (StateMachineBehaviour)Activator.CreateInstance(source.GetType(), true);
                    for (var t = source.GetType(); t != typeof(StateMachineBehaviour); t = t.BaseType)
                    {
                        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            f.SetValue(copy, f.GetValue(source));
                        }
                    }
                    copy.name = source.name;
                    list.Add(copy);
                }
                behaviourInstances = list.ToArray();
            }
            return behaviourInstances;
        }
    }
}
