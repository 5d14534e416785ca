// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour, EventSystem, event data, the pointer
// and drag handler interfaces and ExecuteEvents (no raycasting: events are sent to a given object).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public bool dragging { get; set; }
        public Camera enterEventCamera { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        private static T Data<T>(BaseEventData data) where T : class
        {
            T d = data as T;
            if (d == null) throw new ArgumentException("Invalid type: " + (data == null ? "null" : data.GetType().Name) + " passed to event expecting " + typeof(T).Name);
            return d;
        }

        public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return (h, d) => h.OnPointerDown(Data<PointerEventData>(d)); } }
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return (h, d) => h.OnPointerUp(Data<PointerEventData>(d)); } }
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return (h, d) => h.OnPointerClick(Data<PointerEventData>(d)); } }
        public static EventFunction<IBeginDragHandler> beginDragHandler { get { return (h, d) => h.OnBeginDrag(Data<PointerEventData>(d)); } }
        public static EventFunction<IDragHandler> dragHandler { get { return (h, d) => h.OnDrag(Data<PointerEventData>(d)); } }
        public static EventFunction<IEndDragHandler> endDragHandler { get { return (h, d) => h.OnEndDrag(Data<PointerEventData>(d)); } }

        /// <summary>Calls the handlers of type T on the target's components that are active and enabled; true when one was called.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            List<T> handlers = new List<T>();
            foreach (Component c in target.GetComponents<Component>())
            {
                if (!(c is T)) continue;
                Behaviour b = c as Behaviour;
                if (b != null && !b.isActiveAndEnabled) continue;
                handlers.Add((T)(object)c);
            }
            foreach (T h in handlers)
            {
                try
                {
                    functor(h, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }
    }
}
