/*
 * A ScrollRect that, nested inside another CustomScrollRect, hands drag and scroll events to that
 * parent whenever the finger moves across its own scroll axis rather than along it. Init must run
 * before input arrives; until it does, m_Parent stays null and every event is handled locally.
 * OnBeginDrag fixes the drag direction from the first delta, and OnDrag, OnEndDrag and OnScroll
 * reuse that stored direction. The replaceable delegates fire only for events this rect handled
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public delegate void OnBeginDragDelegate(PointerEventData eventData);
public delegate void OnDragDelegate(PointerEventData eventData);
public delegate void OnEndDragDelegate(PointerEventData eventData);
public delegate void OnScrollDelegate(PointerEventData eventData);
public class CustomScrollRect : ScrollRect, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
{
    public enum Direction
    {
        Horizontal,
        Vertical
    }
    private CustomScrollRect m_Parent = null;
    private Direction m_ScrollDirection;    //滚动方向
    private Direction m_DragDirection;      //拖拽方向（手指滑动方向）

    /// <summary>
    /// No-op defaults, so the handlers can invoke the delegates without a null check.
    /// </summary>
    public OnBeginDragDelegate _OnBeginDragDelegate = eventData => { };
    public OnDragDelegate _OnDragDelegate = eventData => { };
    public OnEndDragDelegate _OnEndDragDelegate = eventData => { };
    public OnScrollDelegate _OnScrollDelegate = eventData => { };
    protected override void Awake()
    {
        base.Awake();
        // A rect with horizontal enabled counts as Horizontal even if vertical is also enabled.
        m_ScrollDirection = horizontal ? Direction.Horizontal : Direction.Vertical;
    }
    public void Init()
    {
        //寻找上级的CustomScrollRect
        m_Parent = transform.parent.GetComponentInParent<CustomScrollRect>();
    }
    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (m_Parent)
        {
            //计算出拖拽方向（手指滑动方向）
            m_DragDirection = Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y) ? Direction.Horizontal : Direction.Vertical;
            if (m_DragDirection != m_ScrollDirection)   //如果拖拽方向与滚动方向不一致，则让parent来处理
            {
                // The gesture goes to the parent's begin-drag handler; the early return skips both
                // this rect's own scrolling and the begin delegate.
                ExecuteEvents.Execute(m_Parent.gameObject, eventData, ExecuteEvents.beginDragHandler);
                return;
            }
            else
                base.OnBeginDrag(eventData);
        }
        else
            base.OnBeginDrag(eventData);

        _OnBeginDragDelegate(eventData);
    }
    public override void OnDrag(PointerEventData eventData)
    {
        // Uses the direction stored in OnBeginDrag, so every event of one gesture goes to the same
        // receiver.
        if (m_Parent && m_DragDirection != m_ScrollDirection)
        {
            ExecuteEvents.Execute(m_Parent.gameObject, eventData, ExecuteEvents.dragHandler);
            return;
        }
        else
            base.OnDrag(eventData);

        _OnDragDelegate(eventData);
    }
    public override void OnEndDrag(PointerEventData eventData)
    {
        if (m_Parent && m_DragDirection != m_ScrollDirection)
        {
            ExecuteEvents.Execute(m_Parent.gameObject, eventData, ExecuteEvents.endDragHandler);
            return;
        }
        else
            base.OnEndDrag(eventData);

        _OnEndDragDelegate(eventData);
    }
    public override void OnScroll(PointerEventData eventData)
    {
        // Wheel events reuse the direction from the last drag. m_DragDirection starts as
        // Horizontal, so a vertical child with a parent forwards wheel events until its first
        // drag.
        if (m_Parent && m_DragDirection != m_ScrollDirection)
        {
            ExecuteEvents.Execute(m_Parent.gameObject, eventData, ExecuteEvents.scrollHandler);
            return;
        }
        else
            base.OnScroll(eventData);

        _OnScrollDelegate(eventData);
    }
    /// <summary>
    /// Replaces all four callbacks at once. A null argument makes the next locally handled event of
    /// that kind throw.
    /// </summary>
    public void AddEvents(OnBeginDragDelegate onbegin, OnDragDelegate ondrag, OnEndDragDelegate onend, OnScrollDelegate onscroll)
    {
        _OnBeginDragDelegate = onbegin;
        _OnDragDelegate = ondrag;
        _OnEndDragDelegate = onend;
        _OnScrollDelegate = onscroll;
    }
}
