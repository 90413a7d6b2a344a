/*
 * Out-animation step that starts its group 1.2 seconds into the transition and spaces its items
 * 0.1 seconds apart. It plays a bouncing sound before firing the base Destroy trigger.
 */
using UnityEngine;

// NAMESPACE
namespace Valroren.MapAnimations
{
    public class BouncingOutAnimationController : SingleAnimationController
    {
        const float DEFAULT_CATEGORY_DELAY = 1.2f;
        const float DEFAULT_ANIMATION_DELAY = 0.1f;

        public BouncingOutAnimationController()
        {
        }

        void Awake()
        {
            SetDelays(DEFAULT_CATEGORY_DELAY, DEFAULT_ANIMATION_DELAY);
            // Places this controller in the BouncingOut slot of the out sequence.
            order = (int)AnimationsOutOrder.BouncingOutAnimationController;
        }

        public override void StartTransitionOutAnimation()
        {
            FendaDex.TalriDor.Audio.PlaySound("sfx_narrative_map_clean_bouncing");
            base.StartTransitionOutAnimation();
        }

        public override void StartTransitionInAnimation()
        {
            base.StartTransitionInAnimation();
        }
    }
}
