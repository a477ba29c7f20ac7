/*
 * Runs one typed line against the built scene: it splits the line into words, dispatches on the
 * first word, and drives the scene through Engine (key presses, mouse axes, GUI clicks, frames) or
 * through reflection on the components of objects found by name. Commands that deliver input run
 * at least one frame with Wait afterwards, because Engine clears keys, axes and the GUI click at
 * the end of each frame. Text arguments become typed values through Parse, and Show prints values
 * through Format, which writes components as object names, as Parse reads them. Run catches every
 * exception and prints it with the line, so a bad line never stops the lines after it.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WheelsOnRun.Example
{
    /// <summary>The example's typed commands, one a line; the README lists them.</summary>
    public static class Commands
    {
        /// <summary>
        /// One sixtieth of a second is the dt of every frame run here and of the scene's first
        /// frame in Scene.Build.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        /// <summary>
        /// Only public instance members; Call narrows this further to members declared on the
        /// script's own class.
        /// </summary>
        const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance;

        public static void Run(string line)
        {
            // Dropping empty entries makes repeated spaces harmless, and a blank line yields no
            // words, so it is ignored like a line starting with #.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) { return; }
            try
            {
                // A missing word throws IndexOutOfRangeException and a bad number throws
                // FormatException, and the catch below prints both; for example, "screen 1080"
                // fails on words[2].
                switch (words[0])
                {
                    case "screen": Screen.SetResolution(int.Parse(words[1]), int.Parse(words[2]), true); break;
                    case "wait": Wait(int.Parse(words[1])); break;
                    // The button's own click handler runs with an empty event, so the button's
                    // position, size and what covers it play no part; the frame that follows lets
                    // scripts react.
                    case "click":
                        (Named(words[1]).GetComponent<Button>() ?? throw new ArgumentException(words[1] + " has no Button")).OnPointerClick(new PointerEventData());
                        Wait(1);
                        break;
                    // Key names are matched without regard to case, so "key e" gives KeyCode.E,
                    // which stays down only during the one frame that follows.
                    case "key": Engine.PressKey(Enum.Parse<KeyCode>(words[1], true)); Wait(1); break;
                    // Numbers are read with the invariant culture, so "1.5" parses the same under
                    // any system locale.
                    case "mouse": Engine.MoveMouse(Number(words[1]), Number(words[2])); Wait(1); break;
                    case "gui": Engine.ClickGui(Number(words[1]), Number(words[2])); Wait(1); break;
                    case "drag": Drag(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4])); break;
                    case "set": Set(Named(words[1]), words[2], words[3]); break;
                    // The fourth word is optional, and without it Call tries only overloads with
                    // no parameter.
                    case "call": Call(Named(words[1]), words[2], words.Length > 3 ? words[3] : null); break;
                    case "show": Show(Named(words[1])); break;
                    default: Console.WriteLine("unknown command: " + words[0]); break;
                }
            }
            catch (Exception e)
            {
                // Reflection wraps an exception thrown inside a script in
                // TargetInvocationException, so the inner message is printed when there is one.
                // For example, "click Nothing" prints "click Nothing: no object named Nothing".
                Console.WriteLine(line + ": " + (e.InnerException ?? e).Message);
            }
        }

        static void Wait(int frames)
        {
            // A count of zero or less runs no frame.
            for (int i = 0; i < frames; i++) { Engine.Frame(FrameTime); }
        }

        /// <summary>Pointer down at the first point, ten drag steps to the second, then pointer up, a frame each.</summary>
        static void Drag(float x0, float y0, float x1, float y1)
        {
            // Triggers are gathered once, from every object in Engine.objects, and each one
            // receives every event whether or not the pointer lies over it.
            EventTrigger[] triggers = Engine.objects.SelectMany(o => o.GetComponents<EventTrigger>()).ToArray();
            // One event object is reused for the whole drag, and only its position changes between
            // steps.
            PointerEventData data = new PointerEventData { position = new Vector2(x0, y0) };
            Array.ForEach(triggers, trigger => trigger.OnPointerDown(data));
            Wait(1);
            for (int step = 1; step <= 10; step++)
            {
                // From (0,0) to (100,50), step 3 gives (30,15), and step 10 lands exactly on the
                // end point. With the opening pointer-down frame and the closing pointer-up frame,
                // a drag takes 12 frames in all.
                data.position = new Vector2(x0 + (x1 - x0) * step / 10f, y0 + (y1 - y0) * step / 10f);
                Array.ForEach(triggers, trigger => trigger.OnDrag(data));
                Wait(1);
            }
            Array.ForEach(triggers, trigger => trigger.OnPointerUp(data));
            Wait(1);
        }

        /// <summary>
        /// Scene.Find gives the first object with that exact name, or null, which becomes the error
        /// below.
        /// </summary>
        static GameObject Named(string name) => Scene.Find(name) ?? throw new ArgumentException("no object named " + name);

        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>Sets a public field or property of a component on the object, as the Inspector does.</summary>
        static void Set(GameObject target, string name, string value)
        {
            // Components are searched in the order GetComponents returns them, and the first match
            // wins. On one component a field beats a property of the same name, and a read-only
            // property is passed over so the search goes on.
            foreach (Component component in target.GetComponents<Component>())
            {
                FieldInfo field = component.GetType().GetField(name, Members);
                PropertyInfo property = component.GetType().GetProperty(name, Members);
                if (field != null)
                {
                    field.SetValue(component, Parse(value, field.FieldType));
                    return;
                }
                if (property != null && property.CanWrite)
                {
                    property.SetValue(component, Parse(value, property.PropertyType));
                    return;
                }
            }
            throw new ArgumentException(target.name + " has no public " + name);
        }

        /// <summary>Calls a script's public method with no argument or one, in the first overload that the argument fits.</summary>
        static void Call(GameObject target, string name, string argument)
        {
            foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
            {
                // Only overloads whose parameter count matches are kept. OrderBy puts false before
                // true and keeps ties in order, so overloads taking a string, which accept any
                // text, are tried last; with no argument every key is false and the short-circuit
                // never touches GetParameters()[0].
                var methods = script.GetType().GetMethods(Members | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length == (argument == null ? 0 : 1))
                    .OrderBy(m => argument != null && m.GetParameters()[0].ParameterType == typeof(string));
                foreach (MethodInfo method in methods)
                {
                    object[] arguments;
                    try
                    {
                        // If the text does not parse as this parameter's type, the overload is
                        // skipped and the next one is tried.
                        arguments = argument == null ? null : new[] { Parse(argument, method.GetParameters()[0].ParameterType) };
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    // An exception thrown by the method itself is not caught here; it reaches Run,
                    // which prints its inner message.
                    method.Invoke(script, arguments);
                    return;
                }
            }
            // This is also reached when scripts exist but no overload's parameter type accepts the
            // argument.
            throw new ArgumentException(target.name + " has no public " + name + " that takes " + (argument ?? "no argument"));
        }

        /// <summary>A number, a word, comma-separated values for a vector, colour or rotation, or an object's name for a component.</summary>
        static object Parse(string text, Type type)
        {
            // The string check must come first, and bool and enum come before the primitive
            // branch, because bool is primitive too and would otherwise go through double.Parse.
            if (type == typeof(string)) { return text; }
            if (type == typeof(bool)) { return bool.Parse(text); }
            if (type.IsEnum) { return Enum.Parse(type, text); }
            // Text is read as a double and then converted, and Convert rounds to the nearest
            // value, so "3.7" given for an int becomes 4.
            if (type.IsPrimitive) { return Convert.ChangeType(double.Parse(text, CultureInfo.InvariantCulture), type); }
            // This takes the first component of the named object that has the wanted type, and
            // First throws if there is none.
            if (typeof(Component).IsAssignableFrom(type)) { return Named(text).GetComponents<Component>().First(type.IsInstanceOfType); }
            // Every other type is read as comma-separated floats, for example "1,2,3" for a
            // Vector3.
            float[] values = text.Split(',').Select(Number).ToArray();
            // Rotations are written as Euler degrees x,y,z, the same form in which Format prints
            // them.
            if (type == typeof(Quaternion)) { return Quaternion.Euler(values[0], values[1], values[2]); }
            // The struct is boxed in value, so each SetValue changes the copy that is returned.
            // Fields are filled in the order GetFields gives them; fewer values than fields
            // throws, and extra values are ignored.
            object value = Activator.CreateInstance(type);
            FieldInfo[] fields = type.GetFields(Members);
            for (int i = 0; i < fields.Length; i++) { fields[i].SetValue(value, values[i]); }
            return value;
        }

        /// <summary>The active flag, then the public fields and properties of each component, the transform first.</summary>
        static void Show(GameObject target)
        {
            // activeSelf is the object's own flag, even if a parent is inactive.
            Console.WriteLine(target.name + " active=" + target.activeSelf);
            foreach (Component component in target.GetComponents<Component>())
            {
                Type type = component.GetType();
                // Properties declared on Component itself, such as transform and gameObject, are
                // skipped, as are indexers, which need arguments. A getter that throws ends Show,
                // and Run prints the error.
                var values = type.GetFields(Members).Select(f => f.Name + "=" + Format(f.GetValue(component)))
                    .Concat(type.GetProperties(Members).Where(p => p.DeclaringType != typeof(Component) && p.GetIndexParameters().Length == 0)
                        .Select(p => p.Name + "=" + Format(p.GetValue(component))));
                Console.WriteLine("  " + type.Name + ": " + string.Join(", ", values));
            }
        }

        static string Format(object value)
        {
            switch (value)
            {
                // A component prints as the name of its object, which is what Parse accepts back
                // for a component-typed member.
                case null: return "null";
                case Component component: return component.gameObject.name;
                case string text: return text;
                // At most three decimals: 0.33333 prints "0.333" and 2 prints "2".
                case float number: return number.ToString("0.###", CultureInfo.InvariantCulture);
                // Rotations print as their Euler angles, each in 0..360, through the Vector3 case
                // below.
                case Quaternion rotation: return Format(rotation.eulerAngles);
                // The string case is matched before IEnumerable; otherwise a string would print as
                // a list of its characters.
                case IEnumerable list: return "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]";
            }
            Type type = value.GetType();
            // Reference types not matched above, primitives and enums use ToString, and only
            // structs go on.
            if (!type.IsValueType || type.IsPrimitive || type.IsEnum) { return value.ToString(); }
            // A struct prints its public fields, each through Format, so a Vector3 of 1, 2, 3
            // prints "(1, 2, 3)".
            return "(" + string.Join(", ", type.GetFields(Members).Select(f => Format(f.GetValue(value)))) + ")";
        }
    }
}
