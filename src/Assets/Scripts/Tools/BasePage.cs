/*
 * Caches the RectTransform and CanvasGroup in Awake, so a subclass that overrides Awake must call
 * base.Awake before it uses _CanvasGroup. Every opening hook broadcasts EventHideLoading for
 * positions 0 and 1: OnOpen and both shift-ins, with or without an argument. OnClose and the
 * shift-out hooks do nothing.
 */
using UnityEngine;
using HelloX;

// Base of the pages PageMgr opens: a page of HelloPage, opening and closing through the same hooks.
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(CanvasGroup))]
public class _BasePage : HelloPageCtrl
{
    public float _PageSwitchTime = 0.6f;

    public float _PageQuickSwitchTime = 0.05f;

    protected RectTransform _RectTransform;

    public virtual void Awake()
    {
        _RectTransform = gameObject.GetComponent<RectTransform>();
        // _CanvasGroup is declared in HelloPageCtrl. RequireComponent makes Unity add both
        // components, so these lookups find them.
        _CanvasGroup = gameObject.GetComponent<CanvasGroup>();
    }
    // the page sets itself up in Awake, and stays as it is there
    public override void Init()
    {

    }
    public override void OnOpen()
    {
        // Both loading positions are hidden, whichever one was shown.
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 0 });
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 1 });
    }

    /// <summary>
    /// A new virtual overload rather than an override, so callers reach it through a _BasePage
    /// reference.
    /// </summary>
    public virtual void OnOpen<T>(T t)
    {
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 0 });
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 1 });
    }

    public override void OnClose()
    {

    }
    public override void OnLeftShiftIn()
    {
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 0 });
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 1 });
    }

    public virtual void OnLeftShiftIn<T>(T t)
    {
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 0 });
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 1 });
    }
    public override void OnLeftShiftOut()
    {
    }

    public override void OnRightShiftIn()
    {
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 0 });
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 1 });
    }
    public virtual void OnRightShiftIn<T>(T t)
    {
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 0 });
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 1 });
    }
    public override void OnRightShiftOut()
    {
    }
}
