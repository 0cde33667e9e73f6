using UnityEngine;
using HelloX;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(CanvasGroup))]
public class _BasePage : MonoBehaviour
{
    public float _PageSwitchTime = 0.6f;

    public float _PageQuickSwitchTime = 0.05f;

    [HideInInspector]
    public PageOpenAndCloseType _Type;

    protected CanvasGroup _CanvasGroup;

    protected RectTransform _RectTransform;

    public virtual void Awake()
    {
        _RectTransform = gameObject.GetComponent<RectTransform>();
        _CanvasGroup = gameObject.GetComponent<CanvasGroup>();
    }
    public virtual void Init()
    {

    }
    public virtual void OnOpen()
    {
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 0 });
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 1 });
    }

    public virtual void OnOpen<T>(T t)
    {
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 0 });
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 1 });
    }

    public virtual void OnClose()
    {

    }
    public virtual void OnLeftShiftIn()
    {
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 0 });
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 1 });
    }

    public virtual void OnLeftShiftIn<T>(T t)
    {
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 0 });
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 1 });
    }
    public virtual void OnLeftShiftOut()
    {
    }

    public virtual void OnRightShiftIn()
    {
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 0 });
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 1 });
    }
    public virtual void OnRightShiftIn<T>(T t)
    {
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 0 });
        EventSystemType.Broadcast<EventHideLoading>(new EventHideLoading() { _Pos = 1 });
    }
    public virtual void OnRightShiftOut()
    {
    }
}
