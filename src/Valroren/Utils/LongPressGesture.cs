using System;
using TouchScript.Gestures;
using UnityEngine;

namespace Valroren.Utils
{
    /// <summary>
    /// Base of a map object that tells a tap from a press-and-hold, over the TouchScript gestures
    /// on the same object (added when missing): a press (PressGesture.Pressed) is a tap and goes
    /// to HandlePress; a hold (TouchScript's LongPressGesture.LongPressed) starts a long press
    /// and goes to HandleOnPress. The long press lasts until CancelGesture.
    /// </summary>
    public class LongPressGesture : MonoBehaviour
    {
        protected PressGesture pressGesture;
        protected TouchScript.Gestures.LongPressGesture longPressGesture;

        /// <summary>
        /// Screen position of the last press or hold.
        /// </summary>
        protected Vector2 pressedPosition;
        protected bool isLongPressing;

        /// <summary>
        /// Whether subclasses run their long-press feedback on a hold (on by default).
        /// </summary>
        public bool IsLongPressEnabled { get; set; } = true;

        protected virtual void Awake()
        {
            pressGesture = GetComponent<PressGesture>();
            if (pressGesture == null)
            {
                pressGesture = gameObject.AddComponent<PressGesture>();
            }

            longPressGesture = GetComponent<TouchScript.Gestures.LongPressGesture>();
            if (longPressGesture == null)
            {
                longPressGesture = gameObject.AddComponent<TouchScript.Gestures.LongPressGesture>();
            }
        }

        protected virtual void OnEnable()
        {
            pressGesture.Pressed += OnPressed;
            longPressGesture.LongPressed += OnLongPressed;
        }

        protected virtual void OnDisable()
        {
            pressGesture.Pressed -= OnPressed;
            longPressGesture.LongPressed -= OnLongPressed;
            if (isLongPressing)
            {
                CancelGesture();
            }
        }

        /// <summary>
        /// A tap counts while no long press is going on.
        /// </summary>
        protected bool IsValidGesture()
        {
            return isActiveAndEnabled && !isLongPressing;
        }

        /// <summary>
        /// The hold began.
        /// </summary>
        protected virtual void HandleOnPress()
        {
        }

        /// <summary>
        /// A tap.
        /// </summary>
        protected virtual void HandlePress()
        {
        }

        /// <summary>
        /// Ends the long press.
        /// </summary>
        protected virtual void CancelGesture()
        {
            isLongPressing = false;
        }

        private void OnPressed(object sender, EventArgs e)
        {
            pressedPosition = pressGesture.ScreenPosition;
            HandlePress();
        }

        private void OnLongPressed(object sender, EventArgs e)
        {
            pressedPosition = longPressGesture.ScreenPosition;
            // With long press off a hold is no long press, so it must not block the taps after it.
            isLongPressing = IsLongPressEnabled;
            HandleOnPress();
        }
    }
}
