/*
 * Exercises the garage: turntable drag and mouse wobble, the aspect-ratio fitting of the tab
 * menus, tab selection, the fade between driving and the garage, the switch between cockpit and
 * car customization, the gear lever and the camera mask keys. Each test drives the freshly built
 * scene with commands such as click, drag, mouse, screen and wait, then reads transforms, colours,
 * camera settings and flags by object name. UI exposes the UIManager's own state for the asserts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WheelsOnRun.Example;
using Xunit;

namespace WheelsOnRun.Tests
{
    public class GarageTests : SceneTest
    {
        static UIManager UI => Get<UIManager>("UIManager");
        /// <summary>
        /// activeSelf is the object's own flag, so this reports true even while a parent is
        /// inactive.
        /// </summary>
        static bool Active(string name) => Scene.Find(name).activeSelf;

        [Fact]
        public void DragTurnsTheTurntableAndItCoastsDownByFriction()
        {
            Transform turntable = Scene.Find("Turntable").transform;
            // A drag that starts outside the drag area does nothing.
            Run("set Turntable enableWobble true", "drag 10 10 110 10");
            SameRotation(Quaternion.identity, turntable.rotation);
            // Dragging right turns to negative yaw, 10 px a step at dragSpeed 100, then coasts by 0.95 a frame.
            float step = -10f * 100f * Commands.FrameTime;
            // The 100 px drag is taken 10 px at a time: ten full steps plus one frame coasting at
            // 0.95 give step × 10.95.
            Run("drag 540 960 640 960");
            SameRotation(Quaternion.Euler(0f, step * 10.95f, 0f), turntable.rotation);
            Run("wait 1");
            // The next frame coasts by 0.95 of the last amount, adding 0.95² of a step.
            SameRotation(Quaternion.Euler(0f, step * (10.95f + 0.95f * 0.95f), 0f), turntable.rotation);
        }

        [Fact]
        public void MouseWobblesTheTurntableCameraWithinItsClamps()
        {
            Transform camera = Scene.Find("TurntableCamera").transform;
            // With wobble off, mouse movement leaves the camera at rest.
            Run("mouse 300 -500");
            SameRotation(Quaternion.identity, camera.localRotation);
            Run("set Turntable enableWobble true", "mouse 300 -500");
            // Mouse Y -500 tilts by 500 * deltaTime; X 300 would turn by 5 but clamps at 2.
            SameRotation(Quaternion.Euler(500f * Commands.FrameTime, 2f, 0f), camera.localRotation);
            // The height maps a pitch of -10 to 10 onto 1 to 2 around a centre of 1.5; here the
            // pitch is 500 × FrameTime.
            Assert.Equal(1.5f + Mathf.Lerp(-0.5f, 0.5f, (500f * Commands.FrameTime + 10f) / 20f), camera.localPosition.y, 0.0001f);
            // Mathf.Lerp clamps its t at 1, reached at a pitch of 10, so any pitch of 10 or more
            // gives the top height of 2.
            Run("mouse 0 -5000");
            Assert.Equal(2f, camera.localPosition.y, 0.0001f);
        }

        [Fact]
        public void TabPanelWidthFollowsTheAspectRatio()
        {
            // At the default 9:16 screen the cockpit menu is 3001 wide; at 1080 × 2400, which is
            // 9:20, it narrows to 2900.09 and the tabs move right from 213.9 to 265.01.
            Assert.Equal(3001.0f, Rect("CockpitTabMenu").sizeDelta.x, 0.05f);
            Assert.Equal(213.9f, Rect("CockpitTabs").anchoredPosition.x, 0.05f);
            Run("screen 1080 2400", "wait 1");
            Assert.Equal(2900.09f, Rect("CockpitTabMenu").sizeDelta.x, 0.05f);
            Assert.Equal(265.01f, Rect("CockpitTabs").anchoredPosition.x, 0.05f);
        }

        /// <summary>
        /// Checks every rect the adjuster fits for one screen; right is given as an inset and
        /// compared negated with offsetMax.x, which grows toward the right.
        /// </summary>
        static void CarMenuFits(float width, float childX, float left, float right, float scrollBottom, float actionY, Vector4 padding)
        {
            Assert.Equal(width, Rect("CarTabMenu").sizeDelta.x, 0.01f);
            Assert.Equal(childX, Rect("CarTabs").anchoredPosition.x, 0.01f);
            Assert.Equal(left, Rect("CarBackground").offsetMin.x, 0.01f);
            Assert.Equal(-right, Rect("CarBackground").offsetMax.x, 0.01f);
            Assert.Equal(scrollBottom, Rect("CarScroll").offsetMin.y, 0.01f);
            Assert.Equal(actionY, Rect("CarAction").anchoredPosition.y, 0.01f);
            Assert.Equal(padding, Get<RectMask2D>("CarScroll").padding);
        }

        [Fact]
        public void AspectRatioAdjusterFitsTheCarMenu()
        {
            // 9:16, with the padding that Start set already replaced on the first frame.
            CarMenuFits(2750f, 240f, -27.39999f, -48f, -60f, 30f, new Vector4(-30f, -500f, -50f, 0f));
            // At 9:20 every value changes, the mask padding included.
            Run("screen 1080 2400", "wait 1");
            CarMenuFits(2660f, 280f, 19f, -1f, -300f, -180f, new Vector4(16f, -500f, -4f, 0f));
        }

        [Fact]
        public void AspectRatioValuesClampBelowTheNarrowestTunedRatio()
        {
            // 1000 × 2500 is a ratio of 0.4, narrower than the 0.45 of 1080 × 2400.
            Run("screen 1000 2500", "wait 1");
            Assert.Equal(2640f, Rect("CarTabMenu").sizeDelta.x, 0.01f);
        }

        [Fact]
        public void TabClickSelectsTheTabAndSwapsItsContent()
        {
            // Clicking the tab already selected leaves its content where it is.
            Run("set CarTabMenu switchToInactivePos 0,-3000", "click CarTab0", "wait 30");
            Assert.True(Active("CarContent0"));
            Assert.Equal(Vector2.zero, Rect("CarContent0").anchoredPosition);

            Run("click CarTab1", "wait 30");
            // The selected tab gets a green normal colour, height 400 and an icon scaled 1.4 and
            // lowered to -140; the deselected one returns to white, 300 and scale 1 at -110.
            Assert.Equal(Color.green, Get<Button>("CarTab1").colors.normalColor);
            Assert.Equal(Color.white, Get<Button>("CarTab0").colors.pressedColor);
            Assert.Equal(400f, Rect("CarTab1").sizeDelta.y, 0.01f);
            Assert.Equal(300f, Rect("CarTab0").sizeDelta.y, 0.01f);
            Near(new Vector3(1.4f, 1.4f, 1.4f), Rect("CarTab1Icon").localScale);
            Assert.Equal(-140f, Rect("CarTab1Icon").anchoredPosition.y, 0.01f);
            Near(Vector3.one, Rect("CarTab0Icon").localScale);
            Assert.Equal(-110f, Rect("CarTab0Icon").anchoredPosition.y, 0.01f);
            Assert.Equal("Car tab 1", Get<TextMeshProUGUI>("CarLabel").text);
            // The old content is deactivated and parked at the inactive spot with its item scaled
            // to zero, while the new one becomes the scroll view's content.
            Assert.False(Active("CarContent0"));
            Assert.Equal(new Vector2(0f, -3000f), Rect("CarContent0").anchoredPosition);
            Near(Vector3.zero, Rect("CarContent0Cell6Item").localScale);
            Assert.True(Active("CarContent1"));
            Assert.Same(Rect("CarContent1"), Get<ScrollRect>("CarScroll").content);

            // A button that is not one of this menu's tabs is ignored.
            Run("call CarTabMenu OnTabClicked CockpitTab0", "wait 30");
            Assert.Equal("Car tab 1", Get<TextMeshProUGUI>("CarLabel").text);
            Assert.True(Active("CarContent1"));
        }

        [Fact]
        public void TabContentIsLaidOutForTheScreen()
        {
            // At 9:16 the quadratic cell size is 550, plus spacing 10; each child advances by cell + spacing.
            Near(new Vector3(560f, 560f, 0f), Rect("CockpitContent0Cell2").sizeDelta, 0.05f);
            Near(new Vector3(560f, 560f, 0f), Rect("CockpitContent0Cell2Item").sizeDelta, 0.05f);
            Near(new Vector3(3f * 570f + 20f, 800f, 0f), Rect("CockpitContent1").sizeDelta, 0.1f);
            Near(new Vector3(3f * 570f, 550f, 0f), Rect("CockpitContent1").anchoredPosition, 0.1f);
            // 7 cells in rows of 3 make 3 rows of 320, plus one cell and two spacings.
            Near(new Vector3(0f, 1300f, 0f), Rect("CarContent1").sizeDelta);
            Near(Vector3.zero, Rect("CarContent1").anchoredPosition);
        }

        [Fact]
        public void FadeScreenSwapsDrivingAndTheGarage()
        {
            // The first click starts the fade and locks both the back and switch buttons until it
            // ends.
            Run("click BackButton");
            Assert.False(Get<Button>("BackButton").interactable || Get<Button>("SwitchButton").interactable);
            // A second click during the fade is ignored.
            Run("click BackButton", "wait 90");
            // After 90 frames the garage shows: the UI camera draws above the driving camera,
            // which now renders no layers.
            Assert.True(Active("UICamera") && Active("SwitchButton"));
            Assert.False(Active("InGameCamera"));
            Assert.Equal(1f, Get<Camera>("UICamera").depth);
            Assert.Equal(0, Get<Camera>("InGameCamera").cullingMask);
            Assert.Equal(0f, Get<Camera>("InGameCamera").depth);
            // The cockpit panel slides on screen to x 540, the car panel waits off to the left at
            // -1500, and the driving sprites move up to their garage spots.
            Assert.Equal(540f, Rect("CockpitPanel").anchoredPosition.x, 0.01f);
            Assert.Equal(-1500f, Rect("CarPanel").anchoredPosition.x, 0.01f);
            Assert.Equal(718.4f, Rect("SwitchButton").anchoredPosition.x, 0.01f);
            Assert.Equal(new Vector2(200f, 150f), Rect("WheelSprite").anchoredPosition);
            Assert.Equal(new Vector2(880f, 215f), Rect("GearSprite").anchoredPosition);
            // The fade ends fully clear and both buttons are enabled again.
            Assert.Equal(0f, Get<Image>("Fade").color.a);
            Assert.True(Get<Button>("BackButton").interactable && Get<Button>("SwitchButton").interactable);

            // Leaving from the car view brings back the cockpit view's sprites.
            Run("click SwitchButton", "wait 70", "click BackButton", "wait 90");
            Assert.True(Active("InGameCamera") && Active("WheelSprite") && Active("GearSprite"));
            Assert.False(Active("UICamera") || Active("TurntableCamera") || Active("SwitchButton") || Active("TurntableSprite"));
            Assert.False(UI.isCarSelecting);
            Assert.Equal(0f, UI.cockpitModel.localPosition.x);
            Assert.Equal(0f, Get<Camera>("UICamera").depth);
            Assert.Equal(1f, Get<Camera>("InGameCamera").depth);
            // The restored driving mask is layers 0, 8, 9 and 10: 1 + 256 + 512 + 1024 = 1793.
            Assert.Equal(1 | 1 << 8 | 1 << 9 | 1 << 10, Get<Camera>("InGameCamera").cullingMask);
            // Back in driving, both panels are parked off screen at x 1500.
            Assert.Equal(1500f, Rect("CockpitPanel").anchoredPosition.x, 0.01f);
            Assert.Equal(1500f, Rect("CarPanel").anchoredPosition.x, 0.01f);
            Assert.Equal(new Vector2(200f, -306.5f), Rect("WheelSprite").anchoredPosition);
            Assert.Equal(new Vector2(880f, -207f), Rect("GearSprite").anchoredPosition);
        }

        [Fact]
        public void SwitchCustomizationMovesBetweenCockpitAndCar()
        {
            // Switch is pressed once the garage fade has finished, and both buttons lock again for
            // the switch.
            Run("click BackButton", "wait 90", "click SwitchButton");
            Assert.False(Get<Button>("SwitchButton").interactable || Get<Button>("BackButton").interactable);
            // A second click or a back click mid-switch is ignored.
            Run("click SwitchButton", "click BackButton", "wait 70");
            // After 70 frames the car view is up: wobble is on, the cockpit model has moved aside
            // to x -5 and the car model sits at the origin.
            Assert.True(UI.isCarSelecting && UI.wobble.enableWobble && !UI.isInGame);
            Assert.False(Active("WheelSprite") || Active("GearSprite") || Active("UICamera"));
            Assert.True(Active("TurntableSprite") && Active("TurntableCamera"));
            Assert.Equal(-5f, UI.cockpitModel.localPosition.x);
            Assert.Equal(0f, UI.carModel.position.x);
            Assert.Equal(1500f, Rect("CockpitPanel").anchoredPosition.x, 0.01f);
            Assert.Equal(540f, Rect("CarPanel").anchoredPosition.x, 0.01f);
            Assert.True(Get<Button>("SwitchButton").interactable && Get<Button>("BackButton").interactable);

            // Offsetting CarContent0 to y 500 before switching back gives the reset checked at the
            // end something to undo; the models then return to cockpit 0 and car 5.
            Run("set CarContent0 anchoredPosition 0,500", "click SwitchButton", "wait 70");
            Assert.False(UI.isCarSelecting || UI.wobble.enableWobble);
            Assert.True(Active("WheelSprite") && Active("GearSprite") && Active("UICamera"));
            Assert.False(Active("TurntableSprite") || Active("TurntableCamera"));
            Assert.Equal(0f, UI.cockpitModel.localPosition.x);
            Assert.Equal(5f, UI.carModel.position.x);
            Assert.Equal(540f, Rect("CockpitPanel").anchoredPosition.x, 0.01f);
            Assert.Equal(-1500f, Rect("CarPanel").anchoredPosition.x, 0.01f);
            // The car tab's content is put back at its inactive spot.
            Assert.Equal(Vector2.zero, Rect("CarContent0").anchoredPosition);
        }

        [Fact]
        public void GearLeverAlternatesBetweenMinus45AndZero()
        {
            // Each click flips the lever, and 40 frames let it settle: -45° on x after the first,
            // back to rest after the second.
            Run("click GearSprite", "wait 40");
            SameRotation(Quaternion.Euler(-45f, 0f, 0f), UI.gearModel.localRotation);
            Run("click GearSprite", "wait 40");
            SameRotation(Quaternion.identity, UI.gearModel.localRotation);
        }

        [Fact]
        public void KeysEAndFSetTheDrivingCameraMask()
        {
            // E sets layers 0 and 5, 1 + 32 = 33; F clears the mask so the camera renders nothing.
            Run("key E");
            Assert.Equal(1 | 1 << 5, Get<Camera>("InGameCamera").cullingMask);
            Run("key F");
            Assert.Equal(0, Get<Camera>("InGameCamera").cullingMask);
        }

        [Fact]
        public void TestFaderFadesTheScreenOut()
        {
            // TestFader leaves the fade image fully opaque after 20 frames.
            Run("call UIManager TestFader", "wait 20");
            Assert.Equal(1f, Get<Image>("Fade").color.a);
        }
    }
}
