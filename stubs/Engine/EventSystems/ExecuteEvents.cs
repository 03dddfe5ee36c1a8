// Stands in for Unity's ExecuteEvents: sends an event to the handlers on an object or the nearest parent that has one.
namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        /// <summary>
        /// Only these four event functions exist in this stub; Unity's ExecuteEvents also has
        /// others such as pointerUpHandler and pointerClickHandler.
        /// </summary>
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, e) => h.OnDrag((PointerEventData)e);
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, e) => h.OnEndDrag((PointerEventData)e);

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                bool handled = false;
                foreach (Component c in t.GetComponents<Component>())
                {
                    if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled))
                    {
                        callbackFunction(handler, eventData);
                        handled = true;
                    }
                }
                if (handled)
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }
}
