// Stand-in for TouchScript (TouchScript.Gestures): the gesture components the game listens to. There is no touch
// input here: a test makes a gesture happen through its Test* methods, which raise the gesture's events (only
// while the gesture is active and enabled and the TouchManagerInstance is not disabled).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript.Gestures
{
    public abstract class Gesture : MonoBehaviour
    {
        readonly List<Gesture> friendlyGestures = new List<Gesture>();

        /// <summary>Where the gesture's touch is; NaN, NaN while there is none.</summary>
        public Vector2 ScreenPosition { get; protected set; } = new Vector2(float.NaN, float.NaN);

        /// <summary>Friendly gestures may be recognized at the same time as this one.</summary>
        public bool IsFriendly(Gesture gesture)
        {
            return friendlyGestures.Contains(gesture);
        }

        public void AddFriendlyGesture(Gesture gesture)
        {
            if (gesture == null || gesture == this || IsFriendly(gesture))
            {
                return;
            }
            friendlyGestures.Add(gesture);
            gesture.AddFriendlyGesture(this);
        }

        internal bool CanFire => isActiveAndEnabled && TouchManagerInstance.InputEnabled;
    }

    public class PressGesture : Gesture
    {
        public event EventHandler<EventArgs> Pressed;

        /// <summary>Test hook: a finger goes down at screenPosition and lifts; answers whether Pressed fired.</summary>
        public bool TestPress(Vector2 screenPosition)
        {
            if (!CanFire)
            {
                return false;
            }
            ScreenPosition = screenPosition;
            Pressed?.Invoke(this, EventArgs.Empty);
            ScreenPosition = new Vector2(float.NaN, float.NaN);
            return true;
        }
    }

    public class LongPressGesture : Gesture
    {
        public event EventHandler<EventArgs> LongPressed;

        /// <summary>Test hook: a finger is held at screenPosition long enough and lifts; answers whether LongPressed fired.</summary>
        public bool TestLongPress(Vector2 screenPosition)
        {
            if (!CanFire)
            {
                return false;
            }
            ScreenPosition = screenPosition;
            LongPressed?.Invoke(this, EventArgs.Empty);
            ScreenPosition = new Vector2(float.NaN, float.NaN);
            return true;
        }
    }

    public class ScreenTransformGesture : Gesture
    {
        bool transforming;

        public event EventHandler<EventArgs> TransformStarted;
        public event EventHandler<EventArgs> Transformed;
        public event EventHandler<EventArgs> TransformCompleted;

        /// <summary>The move of the last Transformed step (kept through TransformCompleted).</summary>
        public Vector3 DeltaPosition { get; private set; }

        /// <summary>Test hook: a drag starts at screenPosition; answers whether TransformStarted fired.</summary>
        public bool TestTransformStart(Vector2 screenPosition)
        {
            if (!CanFire || transforming)
            {
                return false;
            }
            transforming = true;
            ScreenPosition = screenPosition;
            DeltaPosition = Vector3.zero;
            TransformStarted?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>Test hook: the started drag moves by deltaPosition; answers whether Transformed fired.</summary>
        public bool TestTransform(Vector3 deltaPosition)
        {
            if (!CanFire || !transforming)
            {
                return false;
            }
            DeltaPosition = deltaPosition;
            ScreenPosition = new Vector2(ScreenPosition.x + deltaPosition.x, ScreenPosition.y + deltaPosition.y);
            Transformed?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>Test hook: the finger of the started drag lifts; answers whether TransformCompleted fired.</summary>
        public bool TestTransformEnd()
        {
            if (!transforming)
            {
                return false;
            }
            transforming = false;
            TransformCompleted?.Invoke(this, EventArgs.Empty);
            ScreenPosition = new Vector2(float.NaN, float.NaN);
            return true;
        }
    }
}
