/*
 * Checks the chase camera rig by driving the freshly built scene with text commands and comparing
 * the rig with Look, which sets it 5 units back from a focus at a 45° pitch and the given yaw.
 * Tests cover focus lag, the reverse and forward framing on gear changes, throttle during a shift,
 * the cinematic GUI buttons and orbit yaw. Expected values count each wait step as one frame of
 * Commands.FrameTime.
 */
using UnityEngine;
using WheelsOnRun.Example;
using Xunit;

namespace WheelsOnRun.Tests
{
    public class ChaseCameraTests : SceneTest
    {
        /// <summary>
        /// Each getter looks its object up by name on every use, so it always sees the scene
        /// rebuilt for the current test.
        /// </summary>
        static OrbitCamera Chase => Get<OrbitCamera>("ChaseRig");
        static Transform Rig => Scene.Find("ChaseRig").transform;
        static Transform Cam => Scene.Find("InGameCamera").transform;

        /// <summary>Where the rig stands for a focus: focusPoint - lookDirection * distance at the orbit angles.</summary>
        static Vector3 Look(Vector3 focus, float yaw = 0f) => focus - Quaternion.Euler(45f, yaw, 0f) * Vector3.forward * 5f;

        [Fact]
        public void RigFollowsThePlayerWithTheFocusLagging()
        {
            Run("set Player position 0,0,10", "wait 1");
            // 10 units is beyond focusRadius 5, so the cap leaves the focus halfway.
            Near(Look(new Vector3(0f, 0f, 5f)), Rig.position);
            Run("wait 1");
            // Within the radius the gap shrinks to (1 - focusCentering) ^ deltaTime of itself.
            Near(Look(new Vector3(0f, 0f, 10f - 5f * System.MathF.Pow(0.5f, Commands.FrameTime))), Rig.position);
        }

        [Fact]
        public void GearChangesFrameTheReverseAndForwardSpots()
        {
            // MoveTo 2 starts the shift to reverse; after 30 frames the focus is at z -2, halfway
            // to the reverse spot at -4, and the shift is still flagged.
            Run("call ChaseRig MoveTo 2", "wait 30");
            Assert.True(Chase.goingReverse && Chase.shiftTransitioning);
            Near(Look(new Vector3(0f, 0f, -2f)), Rig.position);
            // By frame 61 the focus has reached -4 and the shift flag is clear.
            Run("wait 31");
            Near(Look(new Vector3(0f, 0f, -4f)), Rig.position);
            Assert.False(Chase.shiftTransitioning);
            // MoveTo 1 brings the focus back from -4 to the forward spot at the origin and clears
            // goingReverse.
            Run("call ChaseRig MoveTo 1", "wait 61");
            Near(Look(Vector3.zero), Rig.position);
            Assert.False(Chase.goingReverse);
            // Above targetTransitionSpeed a gear change leaves the framing alone.
            Run("set ChaseRig currentSpeed 5", "call ChaseRig MoveTo 2", "wait 61");
            Assert.False(Chase.goingReverse);
            Near(Look(Vector3.zero), Rig.position);
        }

        [Fact]
        public void ThrottleDuringAShiftHandsOverToThePerFrameLerp()
        {
            // Throttle set ten frames into the shift clears shiftTransitioning within one frame.
            Run("call ChaseRig MoveTo 2", "wait 10", "set ChaseRig currentThrottle 1", "wait 1");
            Assert.False(Chase.shiftTransitioning);
            Vector3 before = Rig.position, target = Look(new Vector3(0f, 0f, -4f));
            Run("wait 1");
            // Each frame then moves the rig FrameTime × 2 of the remaining way to the reverse
            // spot, so after 200 more frames it is within 0.0001 of it.
            Near(Vector3.Lerp(before, target, Commands.FrameTime * 2f), Rig.position, 0.0001f);
            Run("wait 200");
            Near(target, Rig.position, 0.0001f);
        }

        [Fact]
        public void TransitionToCurrentEndsAShiftInATenthOfASecond()
        {
            // TransitionToCurrent 2, issued one frame into the shift, finishes it within seven
            // frames on the reverse spot.
            Run("call ChaseRig MoveTo 2", "wait 1", "call ChaseRig TransitionToCurrent 2", "wait 7");
            Assert.False(Chase.shiftTransitioning);
            Assert.True(Chase.goingReverse);
            Near(Look(new Vector3(0f, 0f, -4f)), Rig.position);
        }

        [Fact]
        public void GuiButtonsMoveAndTurnTheCameraInCinematicMode()
        {
            // Move to the trigger; the rotate button is ignored while that tween runs.
            Run("gui 20 20", "gui 20 60");
            Assert.True(Chase.cinematicMode && Chase.isTweening);
            Run("wait 60");
            // After 60 frames the rig frames the trigger at (10, 0, 10) and the camera keeps its
            // 45° pitch, so the move did not turn it.
            Near(Look(new Vector3(10f, 0f, 10f)), Rig.position);
            SameRotation(Quaternion.Euler(45f, 0f, 0f), Cam.rotation);
            Assert.True(Chase.cinematicMode);
            Assert.False(Chase.isTweening);
            // Pressed again after the tween, the rotate button turns the camera toward the point
            // (10, 2, 20).
            Run("gui 20 60", "wait 61");
            SameRotation(Quaternion.LookRotation(new Vector3(10f, 2f, 20f) - Rig.position), Cam.rotation);
            // The button at y 100 ends cinematic mode and returns the rig to the chase spot.
            Run("gui 20 100", "wait 61");
            Assert.False(Chase.cinematicMode);
            Near(Look(Vector3.zero), Rig.position);
            // The button at y 180 enters cinematic mode for its tween and leaves it when done,
            // with the camera back at its chase pitch.
            Run("gui 20 180");
            Assert.True(Chase.cinematicMode);
            Run("wait 61");
            Assert.False(Chase.cinematicMode);
            SameRotation(Quaternion.Euler(45f, 0f, 0f), Cam.rotation);
            // A turn to the player after a move to the trigger also hands the rig back to the chase.
            Run("gui 20 20", "wait 61", "gui 20 140", "wait 61");
            Assert.False(Chase.cinematicMode);
            Near(Look(Vector3.zero), Rig.position);
        }

        [Fact]
        public void OrbitTurnsTheShortWayAndKeepsTheYawInRange()
        {
            // The button at y 220 turns to the yaw in orbitTest, 170, and the one at y 260 then
            // turns to orbitTest2, -170.
            Run("set ChaseRig orbitTest 170", "gui 20 220", "wait 61", "set ChaseRig orbitTest2 -170", "gui 20 260", "wait 30");
            // From 170 to -170 the short way passes 180.
            Assert.InRange(Chase.orbitAngles.y, 170f, 190f);
            Run("wait 31");
            // Once the turn ends the yaw reads -170, not 190, so it is wrapped back rather than
            // left past 180.
            Assert.Equal(-170f, Chase.orbitAngles.y, 0.001f);
            // RotateOrbit takes an absolute yaw: -10 then -100 ends at -100, not at their sum.
            Run("call ChaseRig RotateOrbit -10", "wait 61", "call ChaseRig RotateOrbit -100", "wait 61");
            Assert.Equal(-100f, Chase.orbitAngles.y, 0.001f);
            SameRotation(Quaternion.Euler(45f, -100f, 0f), Cam.rotation);
            Near(Look(Vector3.zero, -100f), Rig.position);
        }
    }
}
