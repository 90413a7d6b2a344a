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
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    public enum AnimatorControllerParameterType
    {
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
    }

    /// <summary>
    /// The controller asset. Stand-in layout of a state machine: each clip is a state of the same name, entered by
    /// a trigger of that name; defaultState is entered when the Animator is enabled; the behaviours hear every
    /// state's exit.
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
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Animator : Behaviour
    {
        StateMachineBehaviour[] behaviourInstances;
        RuntimeAnimatorController controller;
        string stateName;
        AnimationClip stateClip;
        float stateTime;
        bool stateStarted;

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

        /// <summary>Enters the state of the trigger's name when the animator runs and has that clip.</summary>
        public void SetTrigger(string name)
        {
            if (isActiveAndEnabled && FindClip(name) != null)
            {
                Play(name);
            }
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            return Behaviours().OfType<T>().FirstOrDefault();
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

        /// <summary>Leaves the current state (behaviours hear OnStateExit) and enters the named one from its start.</summary>
        void Play(string stateName)
        {
            if (this.stateName != null)
            {
                ExitState();
            }
            this.stateName = stateName;
            stateClip = FindClip(stateName);
            stateTime = 0f;
            stateStarted = false;
        }

        /// <summary>Runs the current clip: its events fire as their time passes; at its end the state is left.</summary>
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
            stateTime += Time.deltaTime;
            var to = Math.Min(stateTime, clip.length);
            foreach (var evt in clip.events.OrderBy(e => e.time))
            {
                if ((evt.time > from || (first && evt.time == from)) && evt.time <= to)
                {
                    foreach (var c in gameObject.GetComponents<MonoBehaviour>())
                    {
                        Engine.SendMessage(c, evt.functionName);
                    }
                    if (stateClip != clip)
                    {
                        return;
                    }
                }
            }
            if (stateTime >= clip.length)
            {
                ExitState();
                stateName = null;
                stateClip = null;
            }
        }

        void ExitState()
        {
            foreach (var b in Behaviours())
            {
                b.OnStateExit(this, new AnimatorStateInfo(), 0);
            }
        }

        AnimationClip FindClip(string name)
        {
            return controller?.animationClips.FirstOrDefault(c => c != null && c.name == name);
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
