/*
 * Out-animation step whose group starts 0.8 seconds into the transition, between the grass and
 * bouncing groups, with items 0.1 seconds apart. It plays its sound before firing the base Destroy
 * trigger.
 */
using UnityEngine;

// NAMESPACE
namespace Valroren.MapAnimations
{
    public class RockSticksAndWoodBouncingAnimationController : SingleAnimationController
    {
        const float DEFAULT_CATEGORY_DELAY = 0.8f;
        const float DEFAULT_ANIMATION_DELAY = 0.1f;

        public RockSticksAndWoodBouncingAnimationController()
        {
        }

        void Awake()
        {
            SetDelays(DEFAULT_CATEGORY_DELAY, DEFAULT_ANIMATION_DELAY);
            order = (int)AnimationsOutOrder.RockSticksAndWoodBouncingAnimationController;
        }

        public override void StartTransitionOutAnimation()
        {
            FendaDex.TalriDor.Audio.PlaySound("sfx_narrative_map_clean_rock_sticks_wood");
            base.StartTransitionOutAnimation();
        }

        public override void StartTransitionInAnimation()
        {
            base.StartTransitionInAnimation();
        }
    }
}
