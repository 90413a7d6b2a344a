/*
 * Collects the SingleAnimationController components under this object once, in Init (Start also
 * calls it). It sorts them by order, then by world x, and schedules their in or out animations
 * with staggered delays through FenviZo.RunWithDelay. It also reports whether any Animator has a
 * Create or Destroy parameter, applies initial states, and checks whether every animation has
 * ended. _animations is filled only when at least one controller is found.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Events;
using Valroren.Utils;
using FendaDex;

namespace Valroren.MapAnimations
{
    public class StateAnimationController : MonoBehaviour
    {
        public float animationsDelayTime = 0.2f;

        bool _initialized = false;

        SingleAnimationController[] _animations;

        public bool hasInAnimations { get; private set; }
        public bool hasOutAnimations { get; private set; }

        void SortAnimations()
        {
            IComparer sc = new SortAnimationComparer();                 // init Comparer
            Array.Sort(_animations, sc);                      // Sorting using Comparer
        }

        public void StateTransitionOut()
        {
            // Example for out animations: two fades start at 0 and 0.1, the grass group restarts
            // at its own 0.4, and the rock group at 0.8. A category delay counts from the start of
            // the transition, and items within a group step by animationDelay.
            SingleAnimationController currentController = _animations[0];
            float delay = currentController.categoryDelay;

            foreach (var animationController in _animations)
            {
                if (currentController.order != animationController.order)
                {
                    // A new group resets the running delay rather than adding to it.
                    delay = animationController.categoryDelay;
                }
                // An end reported by an earlier (in) animation must not count for this one.
                animationController.animationEnded = false;
                FenviZo.RunWithDelay(delay, animationController.StartTransitionOutAnimation);
                delay += animationController.animationDelay;

                currentController = animationController;
            }
        }

        public void StateTransitionIn()
        {
            SingleAnimationController currentController = _animations[0];
            float delay = currentController.categoryDelay;

            foreach (var animationController in _animations)
            {
                if (currentController.order != animationController.order)
                {
                    delay = animationController.categoryDelay;
                }
                // Unlike the out transition, animationEnded flags are not cleared here.
                FenviZo.RunWithDelay(delay, animationController.StartTransitionInAnimation);
                delay += animationController.animationDelay;

                currentController = animationController;
            }
        }

        public void ApplyInAnimationStartState()
        {
            if (_animations != null)
            {
                foreach (var animationController in _animations)
                {
                    animationController.ApplyInitialState();
                }
            }
        }

        public bool AllAnimationsEnded()
        {
            // Returns true only when every collected controller has reported its end.
            foreach (var animationController in _animations)
            {
                if (!animationController.animationEnded)
                {
                    return false;
                }
            }
            return true;
        }

        private bool HasOutAnimations()
        {
            if (_animations == null)
                return false;
            foreach (var animationController in _animations)
            {
                // Each controller's object needs an Animator. A single matching parameter on any
                // of them is enough.
                foreach (var param in animationController.gameObject.GetComponent<Animator>().parameters)
                {
                    if (param.name.Equals(SingleAnimationController.DESTROY_ANIMATION_TRIGGER))
                        return true;
                }
            }
            return false;
        }

        private bool HasInAnimations()
        {
            if (_animations == null)
                return false;
            foreach (var animationController in _animations)
            {
                foreach (var param in animationController.gameObject.GetComponent<Animator>().parameters)
                {
                    if (param.name.Equals(SingleAnimationController.CREATE_ANIMATION_TRIGGER))
                        return true;
                }
            }
            return false;
        }

        public void Init()
        {
            // Init runs only once, so controllers added later are not picked up.
            if (_initialized)
                return;

            // get animations sorted by order
            if (GetComponentsInChildren<SingleAnimationController>().Length > 0)
            {
                _animations = GetComponentsInChildren<SingleAnimationController>();
                SortAnimations();
            }

            hasInAnimations = HasInAnimations();
            hasOutAnimations = HasOutAnimations();

            _initialized = true;
        }

        public void Start()
        {
            Init();
        }

        private class SortAnimationComparer : Comparer<SingleAnimationController>
        {
            // Compares by Order, then by x.
            public override int Compare(SingleAnimationController controller1, SingleAnimationController controller2)
            {
                if (controller1.order > controller2.order)
                {
                    return 1;
                }

                if (controller1.order < controller2.order)
                {
                    return -1;
                }

                /* default by x */
                return controller1.transform.position.x.CompareTo(controller2.transform.position.x);
            }
        }
    }
}
