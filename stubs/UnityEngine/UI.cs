// Stand-in for Unity's UI, EventSystems and TextMeshPro (not those packages): the components and
// events that the scripts use, and the clicks and pointer events that the host sends them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        Action calls;

        public void AddListener(Action call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }

    public class UnityEvent<T0>
    {
        Action<T0> calls;

        public void AddListener(Action<T0> call) => calls += call;
        public void Invoke(T0 arg0) => calls?.Invoke(arg0);
    }
}

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
    }

    public class Button : Component
    {
        public bool interactable = true;
        /// <summary>
        /// This stub's Button starts with every colour zeroed, whereas Unity's Button starts from
        /// ColorBlock.defaultColorBlock.
        /// </summary>
        public ColorBlock colors;
        public UnityEvent onClick = new UnityEvent();

        /// <summary>The host's click: it reaches onClick only while the button is interactable and active.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button counts here; Unity's Button reacts to the left button only.
            if (interactable && gameObject.activeInHierarchy)
            {
                onClick.Invoke();
            }
        }
    }

    public class Image : Component
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class ScrollRect : Component
    {
        public RectTransform content;
    }

    public class GridLayoutGroup : Component
    {
        public Vector2 cellSize, spacing;
        public int constraintCount;
    }

    public class HorizontalOrVerticalLayoutGroup : Component
    {
        public float spacing;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class RectMask2D : Component
    {
        public Vector4 padding;
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Camera pressEventCamera;
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }

    public enum EventTriggerType { PointerDown, PointerUp, Drag }

    /// <summary>Invokes its entries for the pointer down, drag and up that the host sends it.</summary>
    public class EventTrigger : Component
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
        public void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.FindAll(entry => entry.eventID == id))
            {
                entry.callback.Invoke(eventData);
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text;
    }
}
