// Stand-in for UnityEngine.EventSystems: the EventSystem, pointer event data, the handler interfaces,
// EventTrigger and ExecuteEvents, which sends a pointer event to the first object, from the target up its
// parents, that handles it.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        void OnEnable()
        {
            if (current == null) current = this;
        }

        /// <summary>True in the frame of a click on an object.</summary>
        public bool IsPointerOverGameObject() => Engine.pointerOverObject;
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left,
            Right
        }

        public InputButton button { get; set; } = InputButton.Left;
    }

    public interface IEventSystemHandler { }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public enum EventTriggerType
    {
        PointerEnter,
        PointerExit,
        PointerClick
    }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_Delegates = new List<Entry>();

        public List<Entry> triggers => m_Delegates;

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in m_Delegates.ToArray())
            {
                if (entry.eventID == id) entry.callback.Invoke(eventData);
            }
        }

        public void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);

        public void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);

        // As Unity's, the trigger takes the press and the release; no entry of the game's listens to them.
        public void OnPointerDown(PointerEventData eventData) { }

        public void OnPointerUp(PointerEventData eventData) { }

        public void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        static bool Handles<T>(GameObject go) where T : IEventSystemHandler
        {
            foreach (Component c in go.components)
            {
                if (c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)) return true;
            }
            return false;
        }

        /// <summary>The first object, from root up its parents, that handles the event.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root.transform; t != null; t = t.parent)
            {
                if (Handles<T>(t.gameObject)) return t.gameObject;
            }
            return null;
        }

        /// <summary>Sends the event to every enabled handler of that object.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            var handlers = new List<T>();
            foreach (Component c in target.components)
            {
                if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(handler);
            }
            foreach (T handler in handlers) UnityEvent.Invoke(() => callbackFunction(handler, eventData));
            return handlers.Count > 0;
        }

        /// <summary>Sends the event to every enabled handler of the first object, from root up its parents, that has one.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject target = GetEventHandler<T>(root);
            if (target != null) Execute(target, eventData, callbackFunction);
            return target;
        }
    }
}
