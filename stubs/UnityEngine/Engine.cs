// Stand-in for the Unity engine (not the engine): time, screen, input, logging, the immediate-mode GUI
// button and layers, and Engine, the host's part that the example and the tests call to run frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Stand-in only: the scene's objects and the frame loop that the engine runs.</summary>
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Vector2? guiClick;

        /// <summary>Set by the tween library: advances its tweens by a frame's seconds, or drops them all.</summary>
        public static Action<float> advanceTweens;
        public static Action clearTweens;

        /// <summary>Clears all objects, input and running tweens.</summary>
        public static void NewScene()
        {
            objects.Clear();
            keys.Clear();
            axes.Clear();
            guiClick = null;
            clearTweens?.Invoke();
        }

        public static void PressKey(KeyCode key) => keys.Add(key);

        public static void MoveMouse(float x, float y)
        {
            axes["Mouse X"] = x;
            axes["Mouse Y"] = y;
        }

        /// <summary>A click on the GUI layer, from the screen's upper left corner.</summary>
        public static void ClickGui(float x, float y) => guiClick = new Vector2(x, y);

        /// <summary>
        /// One frame of dt seconds: Awake then Start for behaviours that are active for the first time,
        /// then Update, the tweens, LateUpdate and OnGUI. Input lasts this one frame.
        /// </summary>
        public static void Frame(float dt)
        {
            Time.deltaTime = Time.unscaledDeltaTime = dt;
            List<MonoBehaviour> active = Active();
            foreach (MonoBehaviour behaviour in active.Where(behaviour => !behaviour.awoken))
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            foreach (MonoBehaviour behaviour in active.Where(behaviour => !behaviour.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            Send("Update");
            advanceTweens?.Invoke(dt);
            Send("LateUpdate");
            Send("OnGUI");
            keys.Clear();
            axes.Clear();
            guiClick = null;
        }

        static List<MonoBehaviour> Active() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();

        static void Send(string message)
        {
            foreach (MonoBehaviour behaviour in Active().Where(behaviour => behaviour.started))
            {
                Send(behaviour, message);
            }
        }

        static void Send(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                // As in the engine, a script that throws is logged and the frame goes on.
                Debug.Log(e.InnerException);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum KeyCode { E, F }

    public class Gyroscope
    {
        public bool enabled;
        public Vector3 rotationRateUnbiased;
    }

    public static class Input
    {
        public static Gyroscope gyro { get; } = new Gyroscope();

        public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);

        public static float GetAxis(string axisName) => Engine.axes.TryGetValue(axisName, out float value) ? value : 0f;
    }

    public static class SystemInfo
    {
        /// <summary>The host has no gyroscope, so the mouse drives the wobble.</summary>
        public static bool supportsGyroscope => false;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class GUI
    {
        /// <summary>True when a click that the host delivered this frame lies in position.</summary>
        public static bool Button(Rect position, string text) =>
            Engine.guiClick is Vector2 click && click.x >= position.x && click.x < position.x + position.width
            && click.y >= position.y && click.y < position.y + position.height;
    }

    public struct LayerMask
    {
        /// <summary>The engine's built-in layers, then this game's user layers 8 to 10.</summary>
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "LineRenderer", "Vehicle", "Obstacle" };

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(name => Array.IndexOf(layers, name)).Where(layer => layer >= 0).Aggregate(0, (mask, layer) => mask | 1 << layer);
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen-space overlay: the camera plays no part.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3[] corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            return screenPoint.x >= corners[0].x && screenPoint.x <= corners[2].x && screenPoint.y >= corners[0].y && screenPoint.y <= corners[2].y;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Only here so that the namespace the scripts name exists; they call none of it.</summary>
    public static class SceneManager { }
}
