/*
 * Keeps a camera rig a fixed distance behind a smoothed focus point that trails the player or a
 * second reverse target, and uses DOTween to move it for gear changes and scripted moves. Each
 * LateUpdate first eases the focus points, then works out the orbit rotation and both candidate
 * positions, which the tween methods read when they are called. While cinematicMode is set,
 * LateUpdate stops placing the rig and tweens drive it. StartCutscene sets that flag, and only the
 * EndCutscene overload taking a bool clears it.
 */
using DG.Tweening;
using UnityEngine;

namespace WheelsOnRun {
    public class OrbitCamera : MonoBehaviour {

        [SerializeField]
        public Transform cam, player, reverseTarget, cinematicTarget, cinematicTargetRotateTo;
        /// <summary>
        /// Smoothed copies of the player and reverse target positions. Awake seeds them and
        /// UpdateFocusPoint eases them every LateUpdate.
        /// </summary>
        private Vector3 focusPoint, reverseFocusPoint;
        [SerializeField, Range(0f, 5f)]
        public float rotateToCinematicSpeed, gearTransitionSpeed, targetTransitionSpeed;
        [SerializeField, Range(1f, 20f)]
        private float distance = 5f;
        [SerializeField, Range(0f, 1f)]
        private float focusCentering = 0.5f, focusRadius = 5f;
        /// <summary>
        /// Pitch (x) and yaw (y) in degrees for the look rotation. RotateOrbit tweens y and
        /// ResetOrbit wraps it.
        /// </summary>
        public Vector2 orbitAngles = new Vector2(45f, 0f);

        public bool cinematicMode, shiftTransitioning, toggle, isTweening, goingReverse;
        /// <summary>
        /// Set when throttle interrupts a shift tween. While it is set, LateUpdate lerps toward the
        /// target instead of snapping, until it comes within 0.1 units.
        /// </summary>
        private bool needCameraTransition;

        private Quaternion lookRotation;
        private Vector3 lookDirection, lookPosition, lookReversePosition;

        public Ease ease;

        public string moveTo, moveTo2;

        [SerializeField, Range(-180, 180)]
        public float orbitTest;

        [SerializeField, Range(-180, 180)]
        public float orbitTest2;

        /// <summary>
        /// Orbit angles from the previous Update, compared each frame to detect a change.
        /// </summary>
        private Vector2 lastOrbit;
        /// <summary>
        /// The running gear-change move tween, kept so a later shift or throttle can kill it.
        /// </summary>
        private Tween currentMoveTween;
        /// <summary>
        /// Read by this class but never assigned by it: throttle ends shift tweens early, and speed
        /// gates MoveTo(int).
        /// </summary>
        public float currentThrottle, currentSpeed;

        private void Awake () {
            focusPoint = player.position;
            reverseFocusPoint = reverseTarget.position;
            cam.localRotation = Quaternion.Euler(orbitAngles);
            lastOrbit = orbitAngles;
        }

        private void LateUpdate () {

            // Must run first, because every position computed below is derived from the eased
            // focus points.
            UpdateFocusPoint();

            lookRotation = Quaternion.Euler(orbitAngles);
            lookDirection = lookRotation * Vector3.forward;
            // Example: orbitAngles (45, 0) gives lookDirection (0, -0.707, 0.707). With distance 5
            // the rig sits at focus + (0, 3.54, -3.54), above and behind.
            lookPosition = focusPoint - lookDirection * distance;
            lookReversePosition = reverseFocusPoint - lookDirection * distance;

            // The values above are still refreshed so that cutscene tweens started later read
            // current positions.
            if (cinematicMode) { return; }

            if (shiftTransitioning) {
                // Applying throttle cuts a shift tween short. From the next frame the rig catches
                // up through the lerp branch instead of jumping.
                if (currentThrottle > 0f) {
                    if (currentMoveTween != null && currentMoveTween.IsActive() && !currentMoveTween.IsComplete()) {
                        currentMoveTween.Kill();
                    }
                    shiftTransitioning = false;
                    needCameraTransition = true;
                }
            }

            else if (needCameraTransition) {
                Vector3 target = goingReverse ? lookReversePosition : lookPosition;
                // Closes a fixed share of the gap each frame. With gearTransitionSpeed 2 at 60
                // fps, that is about 3.3% per frame.
                transform.position = Vector3.Lerp(transform.position, target, Time.deltaTime * gearTransitionSpeed);
                if (Vector3.Distance(transform.position, target) < 0.1f) {
                    needCameraTransition = false;
                }
            }

            else {
                // Normal driving: the rig snaps exactly to the computed position for the current
                // direction.
                transform.position = goingReverse ? lookReversePosition : lookPosition;
            }

            // Rotation is set on every non-cinematic frame, including during shift tweens.
            cam.rotation = lookRotation;

        }

        void Update () {

            // Update runs before LateUpdate, so lookRotation here is still the value from the
            // previous frame.
            if (orbitAngles.x != lastOrbit.x || orbitAngles.y != lastOrbit.y) {
                cam.DORotateQuaternion(lookRotation, rotateToCinematicSpeed).SetEase(ease);
            }

            lastOrbit = orbitAngles;

       }

        /// <summary>
        /// Tweens the rig and the camera back to the follow view together. Only the rotation
        /// tween's completion ends cinematic mode.
        /// </summary>
        private void MoveAndRotate () {

            StartCutscene();

            transform.DOMove(lookPosition, rotateToCinematicSpeed).SetEase(Ease.InOutQuad);
            cam
              .DORotateQuaternion(lookRotation, rotateToCinematicSpeed)
              .SetEase(Ease.InOutQuad)
              .OnComplete(() => {
                  EndCutscene(true);
              });

        }

        /// <summary>
        /// Starts a gear-change move: gear 1 goes to the forward position and any other value to
        /// the reverse one. The destination is fixed when the call is made. Does nothing while
        /// currentSpeed exceeds targetTransitionSpeed.
        /// </summary>
        public void MoveTo (int gear) {

            if (currentSpeed > targetTransitionSpeed) { return; }

            // If currentMoveTween is not null && is active && has not yet completed, kill tween and set shiftTransitioning to false
            if (currentMoveTween != null && currentMoveTween.IsActive() && !currentMoveTween.IsComplete()) {
                currentMoveTween.Kill();
                shiftTransitioning = false;
            }

            // Set shiftTransitioning = true
            shiftTransitioning = true;

            // Execute transition to forward car target 
            if (gear == 1) {
                currentMoveTween = transform.DOMove(lookPosition, rotateToCinematicSpeed).SetEase(Ease.InOutQuad).OnComplete(() => {
                    shiftTransitioning = false;
                });
                // Tells LateUpdate which position to hold once the shift is over.
                goingReverse = false;
                Debug.Log("go forward");
            }

            // Execute transition to reverse car target 
            else {
                currentMoveTween = transform.DOMove(lookReversePosition, rotateToCinematicSpeed).SetEase(Ease.InOutQuad).OnComplete(() => {
                    shiftTransitioning = false;
                });
                goingReverse = true;
                Debug.Log("go backward");
            }

        }

        /// <summary>
        /// A 0.1-second move to the position for the given gear. Unlike MoveTo(int), it has no
        /// speed check and sets neither shiftTransitioning nor goingReverse before starting.
        /// </summary>
        public void TransitionToCurrent (int gear) {

            if (currentMoveTween != null && currentMoveTween.IsActive() && !currentMoveTween.IsComplete()) {
                currentMoveTween.Kill();
            }

            // Execute transition to forward car target 
            if (gear == 1) {
                currentMoveTween = transform.DOMove(lookPosition, 0.1f).SetEase(Ease.InOutQuad).OnComplete(() => {
                    shiftTransitioning = false;
                });
            }

            // Execute transition to reverse car target 
            else {
                currentMoveTween = transform.DOMove(lookReversePosition, 0.1f).SetEase(Ease.InOutQuad).OnComplete(() => {
                    shiftTransitioning = false;
                });
            }

        }

        /// <summary>
        /// Move-only cutscene. EndCutscene() clears isTweening but leaves cinematicMode set, so
        /// LateUpdate still does not reposition the rig.
        /// </summary>
        private void MoveTo (Vector3 m) {
            StartCutscene();
            transform.DOMove(m, rotateToCinematicSpeed).SetEase(Ease.InOutQuad).OnComplete(EndCutscene);
        }

        private void MoveTo (Vector3 m, Quaternion q) {

            StartCutscene();

            transform.DOMove(m, rotateToCinematicSpeed)
                      .SetEase(Ease.InOutQuad)
                      .OnComplete(()=> {
                           // Runs only after the move finishes, and its completion clears
                           // isTweening.
                           RotateTo(q);
                       });

        }

        private void MoveTo (Vector3 m, Vector3 r) {

            StartCutscene();

            transform.DOMove(m, rotateToCinematicSpeed)
                      .SetEase(Ease.InOutQuad)
                      .OnComplete(() => {
                          // RotateTo(r) measures from the rig's position when the move ends, so
                          // the camera faces r from the new spot.
                          RotateTo(r);
                      });

        }

        /// <summary>
        /// "player" returns to the follow position and leaves cinematic mode. "trigger" moves in
        /// line behind cinematicTarget and stays cinematic. Any other string only logs, after
        /// StartCutscene has already set both flags.
        /// </summary>
        private void MoveTo (string s) {

            StartCutscene();

            if (s == "player") {

                transform.DOMove(lookPosition, rotateToCinematicSpeed).SetEase(Ease.InOutQuad).OnComplete(() => {
                    EndCutscene(true);
                });

                Debug.Log("move to player");

            }

            else if (s == "trigger") {

                // Uses the same offset as the follow view, so the trigger is framed from the
                // current orbit angle.
                transform.DOMove(cinematicTarget.position - lookDirection * distance, rotateToCinematicSpeed).SetEase(Ease.InOutQuad).OnComplete(EndCutscene);

                Debug.Log("move to trigger");

            }

            else {

                Debug.Log("nothing");

            }


        }

        /// <summary>
        /// Sets isTweening but not cinematicMode; its caller has already called StartCutscene.
        /// </summary>
        private void RotateTo (Quaternion q) {

            isTweening = true;

            cam.DORotateQuaternion(q, rotateToCinematicSpeed).SetEase(Ease.InOutQuad).OnComplete(EndCutscene);

        }

        public void RotateTo (Vector3 r) {

            isTweening = true;
            // Faces r from wherever the rig is at call time.
            cam.DORotateQuaternion(Quaternion.LookRotation(r - transform.position), rotateToCinematicSpeed).SetEase(Ease.InOutQuad).OnComplete(EndCutscene);

        }

        public void RotateTo (string s) {

            StartCutscene();

            if (s == "player") {
                cam.DORotateQuaternion(lookRotation, rotateToCinematicSpeed).SetEase(Ease.InOutQuad).OnComplete(() => {
                    EndCutscene(true);
                });
                Debug.Log("rotate to player");
            }

            else if (s == "trigger") {
                // Looks at cinematicTargetRotateTo from the rig's current position, and leaves
                // cinematic mode set afterward.
                cam.DORotateQuaternion(Quaternion.LookRotation(cinematicTargetRotateTo.position - transform.position), rotateToCinematicSpeed).SetEase(Ease.InOutQuad).OnComplete(EndCutscene);
                Debug.Log("rotate to trigger");
            }

            else {
                Debug.Log("nothing");
            }

        }

        private void StartCutscene () {
            isTweening = true;
            cinematicMode = true;
        }

        private void EndCutscene () {
            isTweening = false;
        }

        /// <summary>
        /// The bool is not read. This overload exists to also hand the rig back to LateUpdate.
        /// </summary>
        private void EndCutscene (bool player) {
            isTweening = false;
            cinematicMode = false;
        }

        /// <summary>
        /// Eases both focus points with one shared factor t, which is worked out from the player's
        /// distance alone.
        /// </summary>
        private void UpdateFocusPoint () {

            Vector3 target = player.position;
            Vector3 reverseTargetPosition = reverseTarget.position;

            if (focusRadius > 0f) {
                // This local hides the orbit distance field inside this method.
                float distance = Vector3.Distance(target, focusPoint);
                float t = 1f;
                if (distance > 0.01f && focusCentering > 0f) {
                    // Smoothing based on unscaled time. Example: focusCentering 0.5 and dt 0.016
                    // give t ≈ 0.989, so about half the gap closes per second, whatever the
                    // timeScale.
                    t = Mathf.Pow(1f - focusCentering, Time.unscaledDeltaTime);
                }
                if (distance > focusRadius) {
                    // Caps the lag: with radius 5 and distance 10, t becomes 0.5 and the focus
                    // ends exactly 5 units from the player.
                    t = Mathf.Min(t, focusRadius / distance);
                }
                // t weights the old point: 1 keeps it and 0 snaps to the target.
                focusPoint = Vector3.Lerp(target, focusPoint, t);
                reverseFocusPoint = Vector3.Lerp(reverseTargetPosition, reverseFocusPoint, t);
            }

            else {
                // A focusRadius of zero or less turns smoothing off.
                focusPoint = target;
                reverseFocusPoint = reverseTargetPosition;
            }

        }

        void UpdateValue () {
            if (toggle) {
                Debug.Log("Current value: " + orbitAngles.ToString());
            }
        }

        /// <summary>
        /// Chooses a yaw target reached the short way round. Example: y = 170 and to = -170 give
        /// difference 340, so newTo = 170 + 20 = 190, a 20° turn; ResetOrbit then wraps 190 to
        /// -170.
        /// </summary>
        public void RotateOrbit (float to) {

            float difference;
            if (to > orbitAngles.y) {
                difference = to - orbitAngles.y;
            }
            else {
                difference = orbitAngles.y - to;
            }

            float newTo;
            if (difference >= 180) {

                if (orbitAngles.y < 0) {
                    // Mirror case: y = -170 and to = 170 give newTo = -170 - 20 = -190, which
                    // wraps to 170.
                    newTo = orbitAngles.y - (360 - difference);
                }

                else {
                    newTo = orbitAngles.y + Mathf.Abs(difference - 360);
                }

            }

            else {
                newTo = to;
            }

            // Each tween step changes orbitAngles.y, which Update detects and LateUpdate applies
            // to the rig position.
            DOTween.To(()=> orbitAngles.y, y => orbitAngles.y = y, newTo, rotateToCinematicSpeed).SetEase(ease).OnComplete(ResetOrbit);

        }

        /// <summary>
        /// Brings the yaw back into -180..180 after each orbit tween, so that the next RotateOrbit
        /// finds the short way from there.
        /// </summary>
        private void ResetOrbit () {

            if (orbitAngles.y > 180f) {
                orbitAngles.y -= 360f;
            }
            else if (orbitAngles.y < -180f) {
                orbitAngles.y += 360f;
            }

        }

        /// <summary>
        /// Debug buttons, drawn only when toggle is set. Each one is ignored while isTweening, and
        /// moveTo and moveTo2 supply the strings.
        /// </summary>
        private void OnGUI () {
            if (toggle) {
                if (GUI.Button(new Rect(10, 10, 120, 25), "MOVE -> trigger")) {
                    if (isTweening) { return; }
                    MoveTo(moveTo);
                }
                if (GUI.Button(new Rect(10, 50, 120, 25), "ROTATE -> trigger")) {
                    if (isTweening) { return; }
                    RotateTo(moveTo);
                }
                if (GUI.Button(new Rect(10, 90, 120, 25), "MOVE -> player")) {
                    if (isTweening) { return; }
                    MoveTo(moveTo2);
                }
                if (GUI.Button(new Rect(10, 130, 120, 25), "ROTATE -> player")) {
                    if (isTweening) { return; }
                    RotateTo(moveTo2);
                }

                if (GUI.Button(new Rect(10, 170, 120, 25), "move and rotate")) {
                    if (isTweening) { return; }
                    MoveAndRotate();
                }

                if (GUI.Button(new Rect(10, 210, 120, 25), "orbit test")) {
                    if (isTweening) { return; }
                    RotateOrbit(orbitTest);
                }

                if (GUI.Button(new Rect(10, 250, 120, 25), "orbit test2")) {
                    if (isTweening) { return; }
                    RotateOrbit(orbitTest2);
                }
            }
        }

    }
}
