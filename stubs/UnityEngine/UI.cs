// Stand-in for Unity's UI (UnityEngine.UI, with CanvasGroup and RectTransformUtility): the components
// keep the state the scripts set; Slider, Toggle and ScrollRect answer pointer events
// (EventSystem.Pointer); Toggle and ScrollRect raise onValueChanged. Nothing is drawn. Canvases are
// screen-space overlay: a UI object's world position is its screen position.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world = screenPoint;
            if (cam != null)
            {
                // Where the camera's ray through the point meets the rectangle's plane.
                Ray ray = cam.ScreenPointToRay(screenPoint);
                float d = Vector3.Dot(ray.direction, rect.forward);
                if (Mathf.Abs(d) < 1e-6f)
                {
                    return false;
                }
                world = ray.origin + ray.direction * (Vector3.Dot(rect.position - ray.origin, rect.forward) / d);
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Image : Graphic
    {
        [SerializeField] float m_FillAmount = 1;

        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public float alphaHitTestMinimumThreshold { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value; } }
    }

    public class GraphicRaycaster : UIBehaviour
    {
        // A screen-space overlay canvas has no event camera.
        public virtual Camera eventCamera => null;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        // The press only changes how a selectable is drawn; derived controls act on it.
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    /// <summary>A left-to-right slider: a press or drag sets the value from the pointer's x across its rect.</summary>
    public class Slider : Selectable, IDragHandler
    {
        [SerializeField] float m_Value;

        /// <summary>Clamped to 0..1, Unity's default range.</summary>
        public virtual float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (isActiveAndEnabled) UpdateDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (isActiveAndEnabled) UpdateDrag(eventData);
        }

        void UpdateDrag(PointerEventData eventData)
        {
            Rect r = ((RectTransform)transform).rect;
            Vector2 p = transform.InverseTransformPoint(eventData.position);
            value = (p.x - r.x) / r.width;
        }
    }

    /// <summary>A click flips isOn; a change raises onValueChanged.</summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [NonSerialized] ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged => m_OnValueChanged;

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    m_OnValueChanged.Invoke(value);
                }
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled) isOn = !isOn;
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] float m_Value;

        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }

    /// <summary>
    /// Drags and wheel scrolls move content inside the viewport (clamped to its edges); after a drag
    /// the content glides on and slows down. In LateUpdate a moved content sets the scrollbars and
    /// raises onValueChanged with normalizedPosition (0,0 = left, bottom); the vertical scrollbar
    /// follows its y.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public Scrollbar verticalScrollbar;
        [NonSerialized] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        [NonSerialized] Vector2 m_Velocity, m_PrevPosition;
        [NonSerialized] bool m_Dragging;

        public ScrollRectEvent onValueChanged => m_OnValueChanged;
        RectTransform ViewRect => (RectTransform)transform;

        public Vector2 normalizedPosition
        {
            get
            {
                Rect v = ViewRect.rect, c = content.rect;
                Vector2 p = content.localPosition;
                return new Vector2(Norm(v.x - p.x - c.x, c.width - v.width), Norm(v.y - p.y - c.y, c.height - v.height));
            }
        }

        static float Norm(float offset, float hidden) => hidden > 0 ? offset / hidden : 0;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            m_Dragging = isActiveAndEnabled;
            m_Velocity = Vector2.zero;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (m_Dragging) Move(eventData.delta);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            m_Dragging = false;
        }

        public virtual void OnScroll(PointerEventData eventData)
        {
            Move(new Vector2(eventData.scrollDelta.x, -eventData.scrollDelta.y));
        }

        void Move(Vector2 d)
        {
            Rect v = ViewRect.rect, c = content.rect;
            Vector3 p = content.localPosition;
            if (c.width > v.width) p.x = Mathf.Clamp(p.x + d.x, v.x + v.width - c.x - c.width, v.x - c.x);
            if (c.height > v.height) p.y = Mathf.Clamp(p.y + d.y, v.y + v.height - c.y - c.height, v.y - c.y);
            content.localPosition = p;
        }

        void LateUpdate()
        {
            if (content == null || Time.unscaledDeltaTime <= 0)
            {
                return;
            }
            Vector2 position = content.localPosition;
            if (m_Dragging)
            {
                m_Velocity = (position - m_PrevPosition) / Time.unscaledDeltaTime;
            }
            else if (m_Velocity != Vector2.zero)
            {
                // Unity's default deceleration rate, 0.135 a second.
                m_Velocity = m_Velocity * Mathf.Pow(0.135f, Time.unscaledDeltaTime);
                m_Velocity = m_Velocity.magnitude < 1 ? Vector2.zero : m_Velocity;
                Move(m_Velocity * Time.unscaledDeltaTime);
                position = content.localPosition;
            }
            if (position != m_PrevPosition)
            {
                m_PrevPosition = position;
                Vector2 n = normalizedPosition;
                if (verticalScrollbar != null) verticalScrollbar.value = n.y;
                m_OnValueChanged.Invoke(n);
            }
        }
    }
}
