/*
 * Spins this object by horizontal drag with decaying momentum, and tilts a camera by gyro rate or
 * mouse motion. Pointer events reach the handlers both through the interfaces and through
 * EventTrigger entries that Start adds to the image. They set _dragging, and while it is true
 * OnDrag turns the object and Update does nothing. Once released, Update applies the wobble and
 * lets the last drag velocity fade each frame. The camera's height follows its pitch.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace WheelsOnRun {

    /// <summary>
    /// Turntable effect: dragging over an image spins this object, while the gyroscope
    /// (or the mouse as fallback) wobbles the camera within the configured limits.
    /// </summary>
    public class WobbleCameraMovement : MonoBehaviour, IPointerDownHandler, IDragHandler, IEndDragHandler {

        public bool enableWobble = true;

        public float initialTurntableRotationY = 0f;
        public float rotationSpeed = 1f;
        public float minCameraRotationX = -10f;
        public float maxCameraRotationX = 10f;
        public float minCameraRotationY = -2f;
        public float maxCameraRotationY = 2f;
        /// <summary>
        /// Height offset at minimum pitch; its negation is used at maximum pitch.
        /// </summary>
        public float minMaxCameraYPositionOffset = -0.5f;
        public float dragSpeed = 100f;
        /// <summary>
        /// Per-frame multiplier on drag velocity: at 0.95, after 60 frames about 4.6% remains
        /// (0.95^60).
        /// </summary>
        public float friction = .95f;
        public float gyroSensitivityMultiplier = 0.1f;

        private float _cameraRotationX = 0;
        private float _cameraRotationY = 0;
        /// <summary>
        /// Accumulated spin, added to the starting angle every time the rotation is written.
        /// </summary>
        private float _turntableRotationY = 0;
        private float _originalTurntableRotationY = 0;
        /// <summary>
        /// Degrees per frame, set by OnDrag and then decayed and applied by Update.
        /// </summary>
        private float _dragVelocityY = 0;
        private bool _gyroEnabled;
        public Camera turnTableCamera;
        public Transform turntableTransform; 
        private Vector3 _initialCameraYPosition;
        private Vector2 _centerPoint;

        public Image dragAreaImage;
        private RectTransform _rectTransform;

        private bool _dragging;
        private float _previousDragX;

        void Start () {
            // Replaces any assigned turntableTransform with this object's own transform.
            turntableTransform = transform;
            _originalTurntableRotationY = initialTurntableRotationY;
            // Only the y of this stored position is used, as the base for the pitch-driven height
            // offset.
            _initialCameraYPosition = turnTableCamera.transform.localPosition;
            if (SystemInfo.supportsGyroscope) {
                Input.gyro.enabled = true;
                _gyroEnabled = true;
            }
            _rectTransform = dragAreaImage.rectTransform;
            UpdateCenterPoint();
            InitializeEventTriggers();
        }

        void Update () {
            if (!enableWobble) return;

            if (!_dragging) {
                ApplyWobble();
            }

            if (!_dragging) {
                // The decay is per frame, not per second, so how fast the spin stops depends on
                // frame rate.
                _dragVelocityY *= friction;
                _turntableRotationY += _dragVelocityY;
                turntableTransform.localRotation = Quaternion.Euler(0, _originalTurntableRotationY + _turntableRotationY, 0);
            }
        }

        public void OnPointerDown (PointerEventData eventData) {
            if (IsPointerOverImage(eventData)) {
                _dragging = true;
                _previousDragX = eventData.position.x;
            }
        }

        public void OnDrag (PointerEventData eventData) {
            if (_dragging) {
                float dragX = eventData.position.x - _previousDragX;
                // Stored as well as applied, so the last drag speed carries on as momentum.
                // Example: 10 px with dragSpeed 100 at dt 0.016 gives -16 degrees.
                _dragVelocityY = -dragX * dragSpeed * Time.deltaTime;
                _turntableRotationY += _dragVelocityY;
                turntableTransform.localRotation = Quaternion.Euler(0, _originalTurntableRotationY + _turntableRotationY, 0);
                _previousDragX = eventData.position.x;
            }
        }

        public void OnEndDrag (PointerEventData eventData) {
            // Also bound to PointerUp, so a tap without a drag still clears _dragging.
            _dragging = false;
        }

        private void ApplyWobble () {
            if (_gyroEnabled) {
                // The gyro rate is added each frame with no deltaTime factor, unlike the mouse
                // path.
                _cameraRotationX -= Input.gyro.rotationRateUnbiased.x * rotationSpeed * gyroSensitivityMultiplier;
                _cameraRotationY += Input.gyro.rotationRateUnbiased.y * rotationSpeed * gyroSensitivityMultiplier;
            } else {
                float mouseX = Input.GetAxis("Mouse X");
                float mouseY = Input.GetAxis("Mouse Y");
                _cameraRotationX -= mouseY * rotationSpeed * Time.deltaTime;
                _cameraRotationY += mouseX * rotationSpeed * Time.deltaTime;
            }

            // Clamping the running totals keeps the tilt within limits, and a later opposite
            // motion moves back at once.
            _cameraRotationX = Mathf.Clamp(_cameraRotationX, minCameraRotationX, maxCameraRotationX);
            _cameraRotationY = Mathf.Clamp(_cameraRotationY, minCameraRotationY, maxCameraRotationY);
            turnTableCamera.transform.localRotation = Quaternion.Euler(_cameraRotationX, _cameraRotationY, 0);
            
            float normalizedCameraX = Mathf.InverseLerp(minCameraRotationX, maxCameraRotationX, _cameraRotationX);
            // Example: limits -10..10 and pitch 5 give normalized 0.75, so an offset of -0.5 turns
            // into +0.25.
            float cameraYOffset = Mathf.Lerp(minMaxCameraYPositionOffset, -minMaxCameraYPositionOffset, normalizedCameraX);
            turnTableCamera.transform.localPosition = new Vector3(turnTableCamera.transform.localPosition.x, _initialCameraYPosition.y + cameraYOffset, turnTableCamera.transform.localPosition.z);
        }

        private bool IsPointerOverImage (PointerEventData eventData) {
            // Uses pressEventCamera, so the hit test works for canvases rendered by a camera.
            return RectTransformUtility.RectangleContainsScreenPoint(dragAreaImage.rectTransform, eventData.position, eventData.pressEventCamera);
        }

        private void UpdateCenterPoint () {
            Vector3[] corners = new Vector3[4];
            _rectTransform.GetWorldCorners(corners);
            Vector3 bottomLeft = corners[0]; 
            Vector3 topRight = corners[2];   

            float width = topRight.x - bottomLeft.x;
            float height = topRight.y - bottomLeft.y;
            // The rect's y is set to the top edge, which is why the center below subtracts half
            // the height.
            Rect rect = new(bottomLeft.x, topRight.y, width, height);

            _centerPoint = new Vector2(rect.x + rect.width * 0.5f, rect.y - rect.height * 0.5f);
        }

        private void InitializeEventTriggers () {
            // Reuses an existing EventTrigger so that a second component is not added.
            EventTrigger eventTrigger = dragAreaImage.gameObject.GetComponent<EventTrigger>();
            if (eventTrigger == null) {
                eventTrigger = dragAreaImage.gameObject.AddComponent<EventTrigger>();
            }

            EventTrigger.Entry entryPointerDown = new() {
                eventID = EventTriggerType.PointerDown
            };
            entryPointerDown.callback.AddListener((data) => { OnPointerDown((PointerEventData)data); });
            eventTrigger.triggers.Add(entryPointerDown);

            EventTrigger.Entry entryDrag = new() {
                eventID = EventTriggerType.Drag
            };
            entryDrag.callback.AddListener((data) => { OnDrag((PointerEventData)data); });
            eventTrigger.triggers.Add(entryDrag);

            EventTrigger.Entry entryPointerUp = new() {
                eventID = EventTriggerType.PointerUp
            };
            // PointerUp, not EndDrag, is what routes to OnEndDrag here.
            entryPointerUp.callback.AddListener((data) => { OnEndDrag((PointerEventData)data); });
            eventTrigger.triggers.Add(entryPointerUp);
        }

    }

}
