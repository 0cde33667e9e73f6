// Stand-in for Unity's UI ScrollRect: dragging and scrolling move the content inside the viewport, clamped as Unity's Clamped movement type.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Moves the content's anchoredPosition by drag deltas and scroll steps, pulling it back
    /// through CalculateOffset against content bounds measured in the viewport's space, and
    /// converts that position to and from 0-1 values that linked scrollbars read and write. Bounds
    /// is recomputed on each query rather than cached as Unity's ScrollRect does.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        // Unrestricted lets the content go anywhere.
        public enum MovementType { Unrestricted, Clamped }

        /// <summary>
        /// Defaults to Clamped where Unity's ScrollRect defaults to Elastic, a mode this enum
        /// lacks.
        /// </summary>
        [SerializeField] MovementType m_MovementType = MovementType.Clamped;
        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] float m_ScrollSensitivity = 1;
        [SerializeField] Scrollbar m_HorizontalScrollbar = null;
        [SerializeField] Scrollbar m_VerticalScrollbar = null;

        [System.NonSerialized] bool _Dragging;
        [System.NonSerialized] Vector2 _ContentStart, _DragMoved;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }

        RectTransform ViewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        public float horizontalNormalizedPosition { get => GetNormalizedPosition(0); set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalizedPosition(1); set => SetNormalizedPosition(value, 1); }

        // No inertia here: the content moves only while dragged or scrolled, so there is no movement left to stop.
        public virtual void StopMovement() { }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            _ContentStart = m_Content.anchoredPosition;
            _DragMoved = Vector2.zero;
            _Dragging = true;
        }

        // Moves the content by the pointer's movement since the drag began (screen pixels, seen in the viewport's space).
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            // Unity measures from the drag's starting pointer position to the current one; here
            // the per-event deltas are summed, each converted at the screen centre.
            _DragMoved += ScreenDeltaToView(ViewRect, eventData.delta);
            var position = _ContentStart + _DragMoved;
            position += CalculateOffset(position - m_Content.anchoredPosition);
            SetContentAnchoredPosition(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            _Dragging = false;
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null) return;
            var delta = data.scrollDelta;
            delta.y *= -1;
            if (m_Vertical && !m_Horizontal) { if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x; delta.x = 0; }
            if (m_Horizontal && !m_Vertical) { if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y; delta.y = 0; }
            var position = m_Content.anchoredPosition + delta * m_ScrollSensitivity;
            position += CalculateOffset(position - m_Content.anchoredPosition);
            SetContentAnchoredPosition(position);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
        }

        protected override void OnDisable()
        {
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
            _Dragging = false;
            base.OnDisable();
        }

        // As Unity: linked scrollbars follow the content each frame.
        protected virtual void LateUpdate()
        {
            // Only the values follow; Unity's ScrollRect also sets each scrollbar's size from the
            // visible share of the content.
            if (m_Content == null) return;
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.value = horizontalNormalizedPosition;
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.value = verticalNormalizedPosition;
        }

        void SetHorizontalNormalizedPosition(float value) => SetNormalizedPosition(value, 0);
        void SetVerticalNormalizedPosition(float value) => SetNormalizedPosition(value, 1);

        static Vector2 ScreenDeltaToView(RectTransform view, Vector2 delta)
        {
            var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(view, centre, null, out var a);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(view, centre + delta, null, out var b);
            return b - a;
        }

        // The view's rect and the content's bounds in the view's space; content smaller than the view counts as the view's size, kept at its pivot (Unity's UpdateBounds).
        void Bounds(out Vector2 viewMin, out Vector2 viewMax, out Vector2 min, out Vector2 max)
        {
            var view = ViewRect;
            var vr = view.rect;
            viewMin = new Vector2(vr.xMin, vr.yMin);
            viewMax = new Vector2(vr.xMax, vr.yMax);
            if (m_Content == null) { min = viewMin; max = viewMax; return; }
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            min = new Vector2(float.MaxValue, float.MaxValue);
            max = new Vector2(float.MinValue, float.MinValue);
            foreach (var c in corners)
            {
                var p = view.InverseTransformPoint(c);
                min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
                max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
            }
            var size = max - min;
            var center = (min + max) / 2;
            var viewSize = viewMax - viewMin;
            var pivot = m_Content.pivot;
            if (size.x < viewSize.x) { center.x -= (viewSize.x - size.x) * (pivot.x - 0.5f); size.x = viewSize.x; }
            if (size.y < viewSize.y) { center.y -= (viewSize.y - size.y) * (pivot.y - 0.5f); size.y = viewSize.y; }
            min = center - size / 2;
            max = center + size / 2;
        }

        float GetNormalizedPosition(int axis)
        {
            Bounds(out var viewMin, out var viewMax, out var min, out var max);
            float viewSize = Axis(viewMax - viewMin, axis), size = Axis(max - min, axis);
            if (size <= viewSize || Mathf.Approximately(size, viewSize)) return Axis(viewMin, axis) > Axis(min, axis) ? 1 : 0;
            return (Axis(viewMin, axis) - Axis(min, axis)) / (size - viewSize);
        }

        void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            Bounds(out var viewMin, out var viewMax, out var min, out var max);
            float hidden = Axis(max - min, axis) - Axis(viewMax - viewMin, axis);
            float target = Axis(viewMin, axis) - value * hidden;
            var p = m_Content.anchoredPosition;
            float now = Axis(p, axis), next = now + target - Axis(min, axis);
            if (Mathf.Abs(next - now) <= 0.01f) return;
            if (axis == 0) p.x = next; else p.y = next;
            m_Content.anchoredPosition = p;
        }

        // How far the content, moved by delta, must move back to stay over the view (Unity's Clamped movement).
        Vector2 CalculateOffset(Vector2 delta)
        {
            Bounds(out var viewMin, out var viewMax, out var min, out var max);
            min += delta; max += delta;
            var offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted) return offset;
            if (m_Horizontal)
            {
                if (min.x > viewMin.x) offset.x = viewMin.x - min.x;
                else if (max.x < viewMax.x) offset.x = viewMax.x - max.x;
            }
            if (m_Vertical)
            {
                if (min.y > viewMin.y) offset.y = viewMin.y - min.y;
                else if (max.y < viewMax.y) offset.y = viewMax.y - max.y;
            }
            return offset;
        }

        void SetContentAnchoredPosition(Vector2 position)
        {
            var now = m_Content.anchoredPosition;
            if (!m_Horizontal) position.x = now.x;
            if (!m_Vertical) position.y = now.y;
            if (position != now) m_Content.anchoredPosition = position;
        }

        static float Axis(Vector2 v, int axis) => axis == 0 ? v.x : v.y;
    }
}
