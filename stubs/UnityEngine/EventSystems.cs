// Stand-in for UnityEngine.EventSystems: handler interfaces, event data, EventSystem (no raycasts), EventTrigger and ExecuteEvents.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public RaycastResult pointerCurrentRaycast;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : MonoBehaviour
    {
        private static EventSystem s_Current;

        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                {
                    // Unity's EventSystem.current is null until an EventSystem exists and is
                    // enabled. This stub creates one on first read, so current is never null here.
                    s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return s_Current;
            }
        }

        // The player does its own hit test, so a raycast finds nothing more
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
        }
    }

    public enum EventTriggerType
    {
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4,
        Drag = 5
    }

    /// <summary>
    /// This EventTrigger reacts only to click, down, up and drag. Unity's EventTrigger also handles
    /// events such as enter, exit, scroll and select.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == id && entry.callback != null)
                {
                    entry.callback.Invoke(eventData);
                }
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public virtual void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag((PointerEventData)d);

        // Calls the function on every component of the object that implements T and is active and enabled
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            bool handled = false;
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            foreach (Component component in target.components.ToArray())
            {
                Behaviour behaviour = component as Behaviour;
                if (component is T && (behaviour == null || behaviour.enabled))
                {
                    functor((T)(object)component, eventData);
                    handled = true;
                }
            }
            return handled;
        }
    }
}
