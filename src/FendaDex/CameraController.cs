/*
 * Pans an orthographic camera from touch gestures, with fling inertia, and keeps its view inside a
 * movement box. Awake reads the screen aspect, finds or adds the gesture components, takes the box
 * from an IBoundsGenerator on the same object and fits the starting size. A drag moves the camera
 * by its screen delta; its end starts inertia unless a long press came first, and a new press
 * stops it. Update plays the inertia, then LateUpdate rejects any size outside the limits and
 * pushes the view back inside the box. _lastCameraSize is the last accepted size and the value
 * restored.
 */
using System;
using TouchScript.Gestures;
using TouchScript.Layers;
using UnityEngine;

namespace FendaDex
{
    public class CameraController : MonoBehaviour
    {
        /// <summary>
        /// All size checks use orthographicSize, which is half the view height in world units.
        /// </summary>
        public Camera targetCamera;

        /// <summary>
        /// A fling starts at this speed plus up to maxVelocityIncrement; with the defaults a
        /// 50-pixel final drag delta gives 0.2 + 50 / 100 * 0.2 = 0.3 screen pixels per frame.
        /// </summary>
        public float baseVelocity = 0.2f;

        public float maxVelocityIncrement = 0.2f;

        /// <summary>
        /// Fling speed falls linearly by this much per second of inertia, so 0.3 with drag 1 stops
        /// after about 0.3 s.
        /// </summary>
        public float drag = 1f;

        /// <summary>
        /// Drag deltas longer than this count as this length, which caps fling speed at
        /// baseVelocity + maxVelocityIncrement.
        /// </summary>
        public float maxDistance = 100f;

        public float minCamSize;

        public float maxCamSize = float.MaxValue;

        public float targetDPI = 113.5f;

        private float _velocity;

        private IBoundsGenerator _boundsGenerator;

        /// <summary>
        /// Extents are half-sizes; without a bounds generator the box is infinite.
        /// </summary>
        private Bounds _movementBoundBox;

        private Vector2 _movementDirection;

        /// <summary>
        /// Half width and half height of the view in world units, kept in step with the size by
        /// SetCameraBoundBox.
        /// </summary>
        private Vector3 _cameraExtents;

        private float _movementDistance;

        private ScreenTransformGesture _transformGesture;

        private LongPressGesture _longPressGesture;

        private PressGesture _pressGesture;

        private bool _playInertia;

        private float _aspectRatio;

        private float _cameraHeight;

        private float _cameraWidth;

        private bool _longPressed;

        private FullscreenButUILayer _fullscreenButUILayer;

        /// <summary>
        /// Seconds of inertia played so far; reset when a drag starts and advanced only in
        /// DoMovement.
        /// </summary>
        private float _accumulatedTime;

        private float _lastCameraSize;

        /// <summary>
        /// Scratch copy of the position, edited by ClampCameraMovement before being written back.
        /// </summary>
        private Vector3 cameraPosition;

        public UnityEngine.UI.Text debugText;

        /// <summary>
        /// Turns the touch layer added in InitializeDependencies on or off.
        /// </summary>
        public void SetDrag(bool setValue)
        {
            this._fullscreenButUILayer.enabled = setValue;
        }

        /// <summary>
        /// Runs each LateUpdate and returns early while the size matches the last accepted one. A
        /// changed size is rejected when outside the min and max or when the view would be wider or
        /// taller than the box: with box extents 10 by 6 and aspect 16:9, size 5.7 gives half-width
        /// 10.13 &gt; 10 and is restored, while 5.6 is kept.
        /// </summary>
        public void ClampCameraToBounds()
        {
            if (MathUtils.IsNearlyEqualTo(this._lastCameraSize, this.targetCamera.orthographicSize, 0.00001f))
            {
                return;
            }

            var camSize = this.targetCamera.orthographicSize;
            if (camSize > this.maxCamSize || camSize < this.minCamSize || camSize * this._aspectRatio > this._movementBoundBox.extents.x || camSize > this._movementBoundBox.extents.y)
            {
                this.targetCamera.orthographicSize = this._lastCameraSize;
                this.SetCameraBoundBox();
                return;
            }

            this.targetCamera.orthographicSize = camSize;
            this.SetCameraBoundBox();
            this._lastCameraSize = this.targetCamera.orthographicSize;
        }

        /// <summary>
        /// Checks the limits before applying, so an increment that would break them is dropped
        /// without any change; a negative increment zooms in.
        /// </summary>
        public void IncrementCameraSize(float inc)
        {
            var camSize = this.targetCamera.orthographicSize + inc;
            if (camSize > this.maxCamSize || camSize < this.minCamSize || camSize * this._aspectRatio > this._movementBoundBox.extents.x || camSize > this._movementBoundBox.extents.y)
            {
                return;
            }

            this.targetCamera.orthographicSize = camSize;
            this._lastCameraSize = camSize;
            this.SetCameraBoundBox();
        }

        /// <summary>
        /// The fitted size is only recorded as the last accepted size. The first
        /// ClampCameraToBounds then finds the camera out of limits, restores it and its extents.
        /// </summary>
        private void InitializeCamSize()
        {
            var camSize = this.targetCamera.orthographicSize;
            camSize = camSize <= this.maxCamSize ? camSize : this.maxCamSize;
            camSize = camSize >= this.minCamSize ? camSize : this.minCamSize;
            if (camSize * this._aspectRatio > this._movementBoundBox.extents.x || camSize > this._movementBoundBox.extents.y)
            {
                // Picks the largest size that fits both axes, 5.625 for box extents 10 by 6 at
                // 16:9, and centres the camera on the box keeping its depth.
                camSize = Mathf.Min(this._movementBoundBox.extents.x / this._aspectRatio, this._movementBoundBox.extents.y);
                var newCamPos = this._movementBoundBox.center;
                newCamPos.z = this.targetCamera.transform.position.z;
                this.targetCamera.transform.position = newCamPos;
            }

            this._lastCameraSize = camSize;
        }

        private void InitializeDependencies()
        {
            // Reuses components already on the object and adds only the missing ones. The checks
            // use the engine's == null, which also catches the editor's stand-in for a missing
            // component, where ?? would not.
            this._fullscreenButUILayer = this.gameObject.GetComponent<FullscreenButUILayer>();
            if (this._fullscreenButUILayer == null)
            {
                this._fullscreenButUILayer = this.gameObject.AddComponent<FullscreenButUILayer>();
            }

            this._transformGesture = this.gameObject.GetComponent<ScreenTransformGesture>();
            if (this._transformGesture == null)
            {
                this._transformGesture = this.gameObject.AddComponent<ScreenTransformGesture>();
            }

            this._longPressGesture = this.gameObject.GetComponent<LongPressGesture>();
            if (this._longPressGesture == null)
            {
                this._longPressGesture = this.gameObject.AddComponent<LongPressGesture>();
            }

            this._pressGesture = this.gameObject.GetComponent<PressGesture>();
            if (this._pressGesture == null)
            {
                this._pressGesture = this.gameObject.AddComponent<PressGesture>();
            }

            // Friendly gestures let the press and long press be recognised while the transform
            // gesture is active, so they can stop or suppress inertia mid-drag.
            if (!this._transformGesture.IsFriendly(this._longPressGesture))
            {
                this._transformGesture.AddFriendlyGesture(this._longPressGesture);
            }

            if (!this._transformGesture.IsFriendly(this._pressGesture))
            {
                this._transformGesture.AddFriendlyGesture(this._pressGesture);
            }
        }

        /// <summary>
        /// Must follow any size change, since ClampCameraMovement reads these extents.
        /// </summary>
        private void SetCameraBoundBox()
        {
            this._cameraHeight = this.targetCamera.orthographicSize;
            this._cameraWidth = this._cameraHeight * this._aspectRatio;
            this._cameraExtents.x = this._cameraWidth;
            this._cameraExtents.y = this._cameraHeight;
            this._cameraExtents.z = 0f;
        }

        private void InitializeMovementBounds()
        {
            // Without a bounds generator the box is unbounded, so only the size limits apply, and
            // ClampCameraMovement returns at once.
            this._boundsGenerator = this.GetComponent<IBoundsGenerator>();
            if (this._boundsGenerator != null)
            {
                // The box is read only here, at Awake.
                this._movementBoundBox = this._boundsGenerator.GetBoundBox();
                this.SetCameraBoundBox();
            }
            else
            {
                this._movementBoundBox = new Bounds(Vector3.zero, Vector3.one * float.PositiveInfinity);
            }
        }

        private void InitializeCameraInfo()
        {
            // The aspect is read only at Awake and feeds every width check.
            this._aspectRatio = (float)Screen.width / (float)Screen.height;
        }

        /// <summary>
        /// The aspect comes first because both the bounds and size steps use it, and the box must
        /// exist before the size is fitted to it.
        /// </summary>
        private void Init()
        {
            this.InitializeCameraInfo();
            this.InitializeDependencies();
            this.InitializeMovementBounds();
            this.InitializeCamSize();
        }

        private void DoMovement()
        {
            // Speed is computed before time is added, so the first frame uses the full launch
            // speed; once it turns negative, inertia ends.
            var velocity = this._velocity - this.drag * this._accumulatedTime;
            this._accumulatedTime += Time.deltaTime;
            if (velocity < 0f)
            {
                this._playInertia = false;
                return;
            }

            // Moving through screen space shifts the camera against the fling direction, so the
            // scene keeps travelling the way the finger went.
            var screenPos = this.targetCamera.WorldToScreenPoint(this.targetCamera.transform.position);
            var newScreenPos = screenPos - (Vector3)(this._movementDirection * velocity);
            this.targetCamera.transform.position = this.targetCamera.ScreenToWorldPoint(newScreenPos);
        }

        private void ClampCameraMovement()
        {
            if (this._boundsGenerator == null)
            {
                return;
            }

            this.cameraPosition = this.targetCamera.transform.position;
            // Pins the view edges to the box edges: with box centre 0 and half-width 10, view
            // half-width 5 and camera x -7, the left edge -12 lies past -10, so x becomes -5.
            if (this.cameraPosition.x - this._cameraExtents.x < this._movementBoundBox.center.x - this._movementBoundBox.extents.x)
            {
                this.cameraPosition.x = this._movementBoundBox.center.x - this._movementBoundBox.extents.x + this._cameraExtents.x;
            }
            else if (this.cameraPosition.x + this._cameraExtents.x > this._movementBoundBox.center.x + this._movementBoundBox.extents.x)
            {
                this.cameraPosition.x = this._movementBoundBox.center.x + this._movementBoundBox.extents.x - this._cameraExtents.x;
            }

            if (this.cameraPosition.y - this._cameraExtents.y < this._movementBoundBox.center.y - this._movementBoundBox.extents.y)
            {
                this.cameraPosition.y = this._movementBoundBox.center.y - this._movementBoundBox.extents.y + this._cameraExtents.y;
            }
            else if (this.cameraPosition.y + this._cameraExtents.y > this._movementBoundBox.center.y + this._movementBoundBox.extents.y)
            {
                this.cameraPosition.y = this._movementBoundBox.center.y + this._movementBoundBox.extents.y - this._cameraExtents.y;
            }

            this.targetCamera.transform.position = this.cameraPosition;
        }

        private void OnLongPressed(object sender, EventArgs e)
        {
            Debug.Log("Long press");
            // Keeps the release of this drag from starting inertia.
            this._longPressed = true;
        }

        private void OnPressed(object sender, EventArgs e)
        {
            // Any new touch stops a running fling.
            if (this._playInertia)
            {
                this._playInertia = false;
            }
        }

        /// <summary>
        /// A new drag clears the long-press flag and the fling timer, so an earlier fling cannot
        /// carry over.
        /// </summary>
        private void OnTransformStarted(object sender, EventArgs e)
        {
            this._longPressed = false;
            this._playInertia = false;
            this._accumulatedTime = 0f;
        }

        private void OnTransformed(object sender, EventArgs e)
        {
            // DeltaPosition is in screen pixels; subtracting it makes the scene follow the finger.
            var deltaPos = this._transformGesture.DeltaPosition;
            var screenPos = this.targetCamera.WorldToScreenPoint(this.targetCamera.transform.position);
            var newScreenPos = screenPos - deltaPos;
            this.targetCamera.transform.position = this.targetCamera.ScreenToWorldPoint(newScreenPos);
        }

        private void OnTransformCompleted(object sender, EventArgs e)
        {
            // The last frame's delta sets both the fling direction and its speed, capped at
            // maxDistance.
            this._movementDirection = this._transformGesture.DeltaPosition;
            var distance = this._movementDirection.magnitude;
            this._movementDistance = distance < this.maxDistance ? distance : this.maxDistance;
            this._velocity = this.baseVelocity + this._movementDistance / this.maxDistance * this.maxVelocityIncrement;
            this._playInertia = true && !this._longPressed;
            // Normalised only after its length was used for the speed.
            this._movementDirection.Normalize();
        }

        private void Awake()
        {
            this.Init();
        }

        private void OnEnable()
        {
            // These fields are filled by Init in Awake, which the engine runs before the first
            // OnEnable.
            this._transformGesture.Transformed += this.OnTransformed;
            this._transformGesture.TransformCompleted += this.OnTransformCompleted;
            this._transformGesture.TransformStarted += this.OnTransformStarted;
            this._longPressGesture.LongPressed += this.OnLongPressed;
            this._pressGesture.Pressed += this.OnPressed;
        }

        private void OnDisable()
        {
            this._transformGesture.Transformed -= this.OnTransformed;
            this._transformGesture.TransformCompleted -= this.OnTransformCompleted;
            this._longPressGesture.LongPressed -= this.OnLongPressed;
            this._transformGesture.TransformStarted -= this.OnTransformStarted;
            this._pressGesture.Pressed -= this.OnPressed;
        }

        private void Update()
        {
            if (!this._playInertia)
            {
                return;
            }

            this.DoMovement();
        }

        private void LateUpdate()
        {
            // The size is settled first so the extents are current when the position is clamped.
            this.ClampCameraToBounds();
            this.ClampCameraMovement();
        }
    }

    public static class MathUtils
    {
        /// <summary>
        /// Compares with an absolute tolerance; the sign of delta is ignored.
        /// </summary>
        public static bool IsNearlyEqualTo(this float num1, float num2, float delta = 0.00001f)
        {
            return Math.Abs(num1 - num2) <= Math.Abs(delta);
        }
    }
}
