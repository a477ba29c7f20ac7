// Stand-in for the Unity engine (not the engine): game objects, components, a transform tree and
// the attributes that the scripts use. World and local values are the same in this stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GameObject
    {
        public string name;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        readonly List<Component> components = new List<Component>();

        /// <summary>A new object of the current scene; with typeof(RectTransform) among the components its transform is one.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)Add(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (Type type in components.Where(type => type != typeof(RectTransform)))
            {
                Add((Component)Activator.CreateInstance(type));
            }
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// In this stub SetActive only sets the flag; Unity also calls OnEnable or OnDisable on the
        /// object's behaviours when its active state changes.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInParent<T>()
        {
            T component = GetComponent<T>();
            return component != null || transform.parent == null ? component : transform.parent.gameObject.GetComponentInParent<T>();
        }

        /// <summary>
        /// Unity calls Awake on the new behaviour right away when the object is active; here Awake
        /// waits for the next Engine.Frame.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => position; set => position = value; }
        public Quaternion localRotation { get => rotation; set => rotation = value; }
        public Transform parent { get; private set; }
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    /// <summary>
    /// Anchored at the screen's lower left corner with its pivot in the middle, so the anchored position
    /// is the position on screen and the rect is sizeDelta around it.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta, offsetMin, offsetMax;

        public Vector2 anchoredPosition { get => position; set => position = new Vector3(value.x, value.y, position.z); }
        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);

        /// <summary>Lower left, upper left, upper right, lower right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(position.x + r.x, position.y + r.y, position.z);
            fourCornersArray[1] = new Vector3(position.x + r.x, position.y + r.y + r.height, position.z);
            fourCornersArray[2] = new Vector3(position.x + r.x + r.width, position.y + r.y + r.height, position.z);
            fourCornersArray[3] = new Vector3(position.x + r.x + r.width, position.y + r.y, position.z);
        }
    }

    public class Camera : Component
    {
        public int cullingMask = -1;
        public float depth;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// Ignores min and max, unlike Unity, whose RangeAttribute keeps them as fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// Ignores the header text, unlike Unity, whose HeaderAttribute keeps it as a field.
        /// </summary>
        public HeaderAttribute(string header) { }
    }
}
