/*
 * Long-press gesture for a map element. A press, when long press is enabled, spawns a progress
 * animation at the tap point on the popup canvas and starts a press sound. A tap fires OnTap. When
 * the animation's state-exit trigger calls OnAnimationEnd while the press is still held, the
 * release sound plays and OnLongPress runs. Every path ends in CancelGesture, which destroys the
 * animation, resets finishedAnimation and stops the press sound if it is still playing.
 */
using Valroren.Utils;
using System;
using UnityEngine;

namespace Valroren.CityBuilding
{
    [RequireComponent(typeof(Animator))]
    public class CustomizableMapElement : LongPressGesture
    {
        /// <summary>
        /// Set in OnAnimationEnd and cleared in CancelGesture.
        /// </summary>
        private bool finishedAnimation;
        private GameObject currentLongPressAnimation;

        private static readonly string CUSTOMIZATION_INPUT_ANIMATION_PATH = "Customization/CustomizationLongPress";

        public Action OnTap;

        public Action OnLongPress;

        private const string SFX_MAP_CUSTOMIZATION_PRESSANDHOLD_PRESS = "sfx_map_customization_pressandhold_press";
        private const string SFX_MAP_CUSTOMIZATION_PRESSANDHOLD_RELEASE = "sfx_map_customization_pressandhold_release";
        /// <summary>
        /// Kept so CancelGesture can stop the press sound early.
        /// </summary>
        private FendaDex.TPAudioHandle pressSFX;
        
        protected override void HandleOnPress()
        {
            base.HandleOnPress();
            if (IsLongPressEnabled)
            {
                SetupAnimation();
                pressSFX = FendaDex.TalriDor.Audio.PlaySound(SFX_MAP_CUSTOMIZATION_PRESSANDHOLD_PRESS);
            }
        }

        protected override void HandlePress()
        {
            base.HandlePress();
            
            // OnTap fires only when the base class judges the gesture valid and a handler is set.
            if (IsValidGesture() && OnTap != null) {
                OnTap();
            }
        }

        protected override void CancelGesture()
        {
            base.CancelGesture();
            DestroyCurrentAnimation();
            finishedAnimation = false;
            // The sound is stopped only while it is still playing.
            if(pressSFX != null && pressSFX.IsPlaying())
                FendaDex.TalriDor.Audio.StopSound(pressSFX);
        }

        private void DestroyCurrentAnimation()
        {
            if (currentLongPressAnimation != null)
            {
                FendaDex.TalriDor.InstanceManager.Destroy(currentLongPressAnimation);
            }
        }

        private void SetupAnimation() {


            GameObject objPrefab = Resources.Load<GameObject>(CUSTOMIZATION_INPUT_ANIMATION_PATH);
            // Without the prefab there is no animation, so OnAnimationEnd and OnLongPress are
            // never reached from this press.
            if (objPrefab == null)
            {
                FendaDex.FenleLix.LogError("CustomizableMapElementInput: Could not load animation prefab");
                return;
            }

            Canvas popupsCanvas = Valroren.ScreenFlow.ScreenManager.instance.popupCanvas;
            RectTransform popupsCanvasRect = popupsCanvas.GetComponent<RectTransform>();

            // The animation is parented to the popup canvas so it is drawn above the map.
            Animator objInstance = FendaDex.TalriDor.InstanceManager.InstantiateAs<Animator>(objPrefab, popupsCanvasRect);

            if (objInstance == null)
            {
                FendaDex.FenleLix.LogError("CustomizableMapElementInput: Could not find an animator");
                return;
            }

            Vector2 tapWorldLocalPos;
            //This is a hack to put the customization animation in the right spot...
            //Some gameobjects get their screen position in the HandleOnPress, but others don't
            //OnLongPress continuous gesture testing has no valid screenPosition
            var screenTapPos = float.IsNaN(pressGesture.ScreenPosition.x) || float.IsNaN(pressGesture.ScreenPosition.y)
                ? pressedPosition
                : pressGesture.ScreenPosition;
            // Converts the screen point to the canvas's local space using the canvas camera, so
            // anchoredPosition lands under the finger.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(popupsCanvasRect,
                screenTapPos,
                popupsCanvas.worldCamera,
                out tapWorldLocalPos);
            RectTransform rectTransform = objInstance.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = tapWorldLocalPos;

            // Without this behaviour on the animator, OnAnimationEnd is never called.
            OnStateExitTrigger onAnimationEndTrigger = objInstance.GetBehaviour<OnStateExitTrigger>();
            if (onAnimationEndTrigger != null)
            {
                onAnimationEndTrigger.OnStateExitEvent = OnAnimationEnd;
            }


            currentLongPressAnimation = objInstance.gameObject;
        }

        private void OnAnimationEnd()
        {
            finishedAnimation = true;
            DestroyCurrentAnimation();

            // finishedAnimation was set just above, so only isLongPressing decides here.
            if (isLongPressing && finishedAnimation)
            {
                if (OnLongPress != null)
                {
                    FendaDex.TalriDor.Audio.PlaySound(SFX_MAP_CUSTOMIZATION_PRESSANDHOLD_RELEASE);
                    OnLongPress();
                } 
            }

            // Also runs after a successful long press, tearing down state and stopping the press
            // sound.
            CancelGesture();

        }
    }
} // NAMESPACE
