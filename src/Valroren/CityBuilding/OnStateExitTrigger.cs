using System;
using UnityEngine;

namespace Valroren.CityBuilding
{
    /// <summary>
    /// Animator behaviour that calls OnStateExitEvent when a state of its animator is left, e.g.
    /// when the long-press animation's clip has played to its end.
    /// </summary>
    public class OnStateExitTrigger : StateMachineBehaviour
    {
        public Action OnStateExitEvent;

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (OnStateExitEvent != null)
            {
                OnStateExitEvent();
            }
        }
    }
}
