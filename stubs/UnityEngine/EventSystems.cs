// Stand-in for Unity's event system (UnityEngine.EventSystems): UIBehaviour, the pointer handler
// interfaces, PointerEventData, and EventSystem.Pointer, which the driver of the frames calls to
// deliver a pointer event to an object the way Unity's input module does.
namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components; a UI object stands on a RectTransform, added here when missing.</summary>
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
            if (!(transform is RectTransform))
            {
                gameObject.AddComponent<RectTransform>();
            }
        }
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
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        /// <summary>Screen position of the pointer.</summary>
        public Vector2 position { get; set; }
        /// <summary>Pointer movement since the last event (drags).</summary>
        public Vector2 delta { get; set; }
        /// <summary>Wheel movement (scrolls); y above 0 scrolls up.</summary>
        public Vector2 scrollDelta { get; set; }
    }

    public enum PointerAction { Enter, Exit, Down, Up, Click, BeginDrag, Drag, EndDrag, Scroll }

    public class EventSystem : MonoBehaviour
    {
        /// <summary>
        /// Stand-in only: delivers the event as ExecuteEvents.ExecuteHierarchy does. From the target up
        /// through its parents, the first object with an active and enabled handler of the action gets
        /// it on every such handler. Returns that object, or null when none handled it.
        /// </summary>
        public static GameObject Pointer(GameObject target, PointerAction action, PointerEventData data)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                bool handled = false;
                foreach (var h in t.gameObject.GetComponents<IEventSystemHandler>())
                {
                    if (!(h is Behaviour b) || b.isActiveAndEnabled)
                    {
                        handled |= Send(h, action, data);
                    }
                }
                if (handled)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        static bool Send(IEventSystemHandler h, PointerAction action, PointerEventData e)
        {
            switch (action)
            {
                case PointerAction.Enter when h is IPointerEnterHandler x: x.OnPointerEnter(e); return true;
                case PointerAction.Exit when h is IPointerExitHandler x: x.OnPointerExit(e); return true;
                case PointerAction.Down when h is IPointerDownHandler x: x.OnPointerDown(e); return true;
                case PointerAction.Up when h is IPointerUpHandler x: x.OnPointerUp(e); return true;
                case PointerAction.Click when h is IPointerClickHandler x: x.OnPointerClick(e); return true;
                case PointerAction.BeginDrag when h is IBeginDragHandler x: x.OnBeginDrag(e); return true;
                case PointerAction.Drag when h is IDragHandler x: x.OnDrag(e); return true;
                case PointerAction.EndDrag when h is IEndDragHandler x: x.OnEndDrag(e); return true;
                case PointerAction.Scroll when h is IScrollHandler x: x.OnScroll(e); return true;
            }
            return false;
        }
    }
}
