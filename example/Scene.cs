/*
 * Builds the example's scene in code and then runs its first frame. It makes a chase rig with the
 * in-game camera and its target points, a turntable camera with a drag area, the UIManager with
 * its models, cameras, panels, buttons and fade image, two tab menus, and two layout adjusters on
 * the menus. Make, Point and UI create the objects with their names, parents, positions and sizes,
 * and Find, which Commands also uses, looks them up by name in Engine.objects. Every field is set
 * before the single Engine.Frame call at the end, because that frame runs Awake and Start for
 * every behaviour then active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace WheelsOnRun.Example
{
    /// <summary>
    /// The example's one scene, built in code as the engine would load it: every script of the game on it,
    /// every field that they read set, and the buttons wired to their handlers.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// A name is only reachable by commands if it is unique, which is why Menu prefixes every
        /// name it gives with the menu's prefix.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name);

        /// <summary>A fresh scene at 1080x1920 in the state that UIManager's flags say (driving), after its first frame.</summary>
        public static void Build()
        {
            // Clearing first lets Build run again, dropping the old objects, input and tweens
            // before anything is made.
            Engine.NewScene();
            // The UI coordinates below are laid out for this size; 540 and 960 are half of 1080
            // and 1920.
            Screen.SetResolution(1080, 1920, true);

            OrbitCamera chase = Make("ChaseRig", null).AddComponent<OrbitCamera>();
            // The in-game camera is a child of the rig, so it moves with the rig's transform.
            Camera inGameCamera = Make("InGameCamera", chase.transform, typeof(Camera)).GetComponent<Camera>();
            inGameCamera.depth = 1f;
            // With this layer table, Default, LineRenderer, Vehicle and Obstacle are layers 0, 8,
            // 9 and 10, so the mask is 1 + 256 + 512 + 1024 = 1793.
            inGameCamera.cullingMask = LayerMask.GetMask("Default", "LineRenderer", "Vehicle", "Obstacle");
            chase.cam = inGameCamera.transform;
            // Each Point is an empty root object placed at a world position to serve as a target.
            chase.player = Point("Player", 0f, 0f, 0f);
            chase.reverseTarget = Point("ReverseTarget", 0f, 0f, -4f);
            chase.cinematicTarget = Point("CinematicTarget", 10f, 0f, 10f);
            chase.cinematicTargetRotateTo = Point("LookAtPoint", 10f, 2f, 20f);
            chase.rotateToCinematicSpeed = 1f;
            chase.gearTransitionSpeed = 2f;
            chase.targetTransitionSpeed = 2f;
            chase.toggle = true;
            chase.moveTo = "trigger";
            chase.moveTo2 = "player";
            chase.orbitTest = 90f;
            chase.orbitTest2 = -90f;

            Camera turntableCamera = Make("TurntableCamera", null, typeof(Camera)).GetComponent<Camera>();
            turntableCamera.transform.localPosition = new Vector3(0f, 1.5f, -6f);
            // This is made inactive before the first frame, so of the three cameras only
            // InGameCamera's object starts active.
            turntableCamera.gameObject.SetActive(false);
            WobbleCameraMovement turntable = Make("Turntable", null).AddComponent<WobbleCameraMovement>();
            turntable.turnTableCamera = turntableCamera;
            // The drag area is an 800 by 800 square at the screen centre.
            turntable.dragAreaImage = UI("DragArea", null, 540f, 960f, 800f, 800f, typeof(Image)).GetComponent<Image>();
            turntable.enableWobble = false;

            UIManager ui = Make("UIManager", null).AddComponent<UIManager>();
            ui.cockpitModel = Point("CockpitModel", 0f, 0f, 0f);
            ui.carModel = Point("CarModel", 5f, 0f, 0f);
            ui.gearModel = Point("GearModel", 0f, 0f, 1f);
            ui.InGameCamera = inGameCamera.transform;
            ui.UICamera = Make("UICamera", null, typeof(Camera)).transform;
            ui.UICamera.gameObject.SetActive(false);
            ui.turnTableCamera = turntableCamera.transform;
            ui.wobble = turntable;
            // 1500 equals the x at which both panels are placed below, and 540 is the centre of
            // the 1080-wide screen.
            ui.panelXOriginalPosition = 1500f;
            ui.panelXToPosition = 540f;
            ui.switchSpeed = 0.5f;
            ui.switchEaseType = Ease.InOutQuad;
            ui.fadeDuration = 0.3f;
            ui.fadeInDelay = 0.2f;
            // Both panels start at x 1500 and have no parent.
            ui.cockpitPanel = UI("CockpitPanel", null, 1500f, 960f, 1080f, 1920f);
            ui.carPanel = UI("CarPanel", null, 1500f, 960f, 1080f, 1920f);
            // Menu must run after the panels exist, since it parents the label and scroll into
            // them; the Cockpit menu lays out in a row and the Car menu in a grid.
            ui.cockpitTab = Menu("Cockpit", ui.cockpitPanel, true);
            ui.carTab = Menu("Car", ui.carPanel, false);
            ui.backButton = UI("BackButton", null, 718.4f, 1800f, 200f, 100f, typeof(Button));
            ui.switchButton = UI("SwitchButton", null, 718.4f, 1650f, 200f, 100f, typeof(Button));
            ui.switchButton.gameObject.SetActive(false);
            ui.wheelSprite = UI("WheelSprite", null, 200f, -306.5f, 300f, 300f);
            ui.gearSprite = UI("GearSprite", null, 880f, -207f, 200f, 300f, typeof(Button));
            ui.turnTableSprite = UI("TurntableSprite", null, 540f, 200f, 300f, 300f);
            ui.turnTableSprite.gameObject.SetActive(false);
            // Black with alpha 0 is fully transparent when the scene starts.
            ui.fadeImage = UI("Fade", null, 540f, 960f, 1080f, 1920f, typeof(Image)).GetComponent<Image>();
            ui.fadeImage.color = new Color(0f, 0f, 0f, 0f);
            // The handlers are wired here, so these listeners are what the click command reaches
            // for BackButton, SwitchButton and GearSprite.
            ui.backButton.GetComponent<Button>().onClick.AddListener(ui.FadeScreen);
            ui.switchButton.GetComponent<Button>().onClick.AddListener(ui.SwitchCustomization);
            ui.gearSprite.GetComponent<Button>().onClick.AddListener(ui.SwitchGear);

            // Child 0 of the menu is its Tabs object, the only child that Menu gives it.
            TabPanelWidthAdjuster widthAdjuster = ui.cockpitTab.gameObject.AddComponent<TabPanelWidthAdjuster>();
            widthAdjuster.tabPanel = (RectTransform)ui.cockpitTab.transform;
            widthAdjuster.childObject = (RectTransform)ui.cockpitTab.transform.GetChild(0);

            // The same holds for the Car menu, whose child 0 is CarTabs.
            UIAspectRatioAdjuster aspectAdjuster = ui.carTab.gameObject.AddComponent<UIAspectRatioAdjuster>();
            aspectAdjuster.tapMenu = (RectTransform)ui.carTab.transform;
            aspectAdjuster.tabChildObject = (RectTransform)ui.carTab.transform.GetChild(0);
            aspectAdjuster.backgroundImage = UI("CarBackground", ui.carPanel, 540f, 960f, 1080f, 1920f, typeof(Image));
            // This depends on Menu's name prefix + "Scroll" and must follow Menu("Car"); if that
            // name changed, Find would give null and this line would throw.
            aspectAdjuster.scrollRect = (RectTransform)Find("CarScroll").transform;
            // Only the Car scroll gets a RectMask2D, which is added here rather than in Menu.
            aspectAdjuster.rectMask = Find("CarScroll").AddComponent<RectMask2D>();
            aspectAdjuster.actionButton = UI("CarAction", ui.carPanel, 540f, 30f, 400f, 150f, typeof(Button));

            // One frame at 1/60 s runs Awake and Start for every active behaviour and then Update,
            // the tweens, LateUpdate and OnGUI.
            Engine.Frame(Commands.FrameTime);
        }

        /// <summary>
        /// A tab menu on the panel: tabs Tab0 and Tab1 with their icons in Tabs, a label, and in Scroll
        /// Content0 (shown) and Content1, each with cells that hold an item.
        /// </summary>
        static TabManager Menu(string prefix, RectTransform panel, bool horizontal)
        {
            // The label and the scroll are parented to the panel, not to the menu, so the menu's
            // only child is Tabs.
            RectTransform menu = UI(prefix + "TabMenu", panel, 540f, 1700f, 2800f, 400f);
            RectTransform tabs = UI(prefix + "Tabs", menu, 0f, 1700f, 1080f, 400f);
            ScrollRect scroll = UI(prefix + "Scroll", panel, 540f, 800f, 1080f, 1200f, typeof(ScrollRect)).GetComponent<ScrollRect>();
            TabManager manager = menu.gameObject.AddComponent<TabManager>();
            // These two flags are always opposite, so exactly one layout is chosen.
            manager.horizontalRectContent = horizontal;
            manager.verticalContent = !horizontal;
            manager.inventoryText = UI(prefix + "Label", panel, 540f, 1450f, 600f, 100f, typeof(TextMeshProUGUI));
            manager.tweenSpeed = 0.3f;
            // The three lists are filled in step below, so index i in each of them belongs to the
            // same tab.
            manager.buttonList = new List<Button>();
            manager.tabContents = new List<RectTransform>();
            manager.textsForTabs = new List<string>();
            for (int i = 0; i < 2; i++)
            {
                // Tabs are 400 apart, at x 200 and 600.
                Button button = UI(prefix + "Tab" + i, tabs, 200f + 400f * i, 1700f, 300f, 300f, typeof(Button)).GetComponent<Button>();
                UI(prefix + "Tab" + i + "Icon", button.transform, 200f + 400f * i, -110f, 100f, 100f);
                // button is declared inside the loop body, so each closure captures its own tab,
                // whereas a closure over the shared loop variable i would see its final value.
                button.onClick.AddListener(() => manager.OnTabClicked(button));
                // Contents are parented to the scroll, and the type of the layout group is chosen
                // by the flag.
                RectTransform content = UI(prefix + "Content" + i, scroll.transform, 540f, 800f, 1080f, 800f,
                    horizontal ? typeof(HorizontalLayoutGroup) : typeof(GridLayoutGroup));
                // Only Content0 starts active, which matches the scroll content set after the
                // loop.
                content.gameObject.SetActive(i == 0);
                if (horizontal)
                {
                    content.GetComponent<HorizontalLayoutGroup>().spacing = 10f;
                }
                else
                {
                    GridLayoutGroup grid = content.GetComponent<GridLayoutGroup>();
                    grid.cellSize = new Vector2(300f, 300f);
                    grid.spacing = new Vector2(20f, 20f);
                    grid.constraintCount = 3;
                }
                // The row layout gets 3 cells and the grid gets 7, named, for example,
                // CockpitContent0Cell2 with a child CockpitContent0Cell2Item.
                for (int j = 0; j < (horizontal ? 3 : 7); j++)
                {
                    RectTransform cell = UI(content.gameObject.name + "Cell" + j, content, 0f, 0f, 100f, 100f);
                    UI(cell.gameObject.name + "Item", cell, 0f, 0f, 100f, 100f);
                }
                manager.buttonList.Add(button);
                manager.tabContents.Add(content);
                manager.textsForTabs.Add(prefix + " tab " + i);
            }
            scroll.content = manager.tabContents[0];
            return manager;
        }

        /// <summary>
        /// The components are added when the object is created, and a null parent leaves the object
        /// at the root.
        /// </summary>
        static GameObject Make(string name, Transform parent, params Type[] components)
        {
            GameObject gameObject = new GameObject(name, components);
            gameObject.transform.SetParent(parent);
            return gameObject;
        }

        static Transform Point(string name, float x, float y, float z)
        {
            Transform point = Make(name, null).transform;
            point.position = new Vector3(x, y, z);
            return point;
        }

        static RectTransform UI(string name, Transform parent, float x, float y, float width, float height, params Type[] components)
        {
            // Appending RectTransform to the component list is what makes transform a
            // RectTransform for this cast.
            RectTransform rect = (RectTransform)Make(name, parent, components.Append(typeof(RectTransform)).ToArray()).transform;
            // The position is an anchored position, and width and height become sizeDelta.
            rect.anchoredPosition = new Vector2(x, y);
            rect.sizeDelta = new Vector2(width, height);
            return rect;
        }
    }
}
