/*
 * Base for one map animation step. It fires the Destroy or Create trigger on its Animator, records
 * completion in OnEnded, and exposes an order plus two delays that StateAnimationController uses
 * for scheduling. A delay of -1 means unset, so a subclass's Awake defaults fill only the values
 * left unset in the inspector.
 */
using System;
using UnityEngine;

// NAMESPACE
namespace Valroren.MapAnimations
{
    public abstract class SingleAnimationController : MonoBehaviour
    {
        // update when adding an in animation
        public enum AnimationsInOrder
        {
            LightPostAnimationController, // should be first
            GardenAnimationController,
        };

        // update when adding an out animation
        public enum AnimationsOutOrder
        {
            FadeOutAnimationController, // should be first
            GrassBouncingOutAnimationController,
            RockSticksAndWoodBouncingAnimationController,
            BouncingOutAnimationController,
            SweepOutAnimationController,
            FadeOutLastAnimationController
        };

        public const string DESTROY_ANIMATION_TRIGGER = "Destroy";
        public const string CREATE_ANIMATION_TRIGGER = "Create";

        public bool animationEnded;
        public Action OnAnimationEnded;
        public float categoryDelay = -1f;
        public float animationDelay = -1f;

        /// <summary>
        /// Set in each subclass's Awake from one of the two enums. In and out values both start at
        /// 0.
        /// </summary>
        public int order { get; protected set; }

        public virtual void StartTransitionOutAnimation()
        {
            Animator animator = GetComponent<Animator>();
            animator.SetTrigger(DESTROY_ANIMATION_TRIGGER);
        }

        public virtual void StartTransitionInAnimation()
        {
            Animator animator = GetComponent<Animator>();
            // The object is activated first so that its Animator is running when the trigger is
            // set.
            gameObject.SetActive(true);
            animator.SetTrigger(CREATE_ANIMATION_TRIGGER);
        }

        public void OnEnded()
        {
            // Marks completion and then notifies OnAnimationEnded if a handler is set.
            animationEnded = true;
            if (OnAnimationEnded != null)
            {
                OnAnimationEnded();
            }
        }

        public virtual void ApplyInitialState()
        {
        }

        protected void SetDelays(float newCategoryDelay, float newAnimationDelay)
        {
            // delays already set in the inspector are kept
            if (categoryDelay == -1f)
            {
                categoryDelay = newCategoryDelay;
            }
            if (animationDelay == -1f)
            {
                animationDelay = newAnimationDelay;
            }
        }
    }
}
