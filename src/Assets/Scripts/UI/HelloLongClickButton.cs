using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

// A button telling a short click from a long one: a click whose press began _LongClickTime seconds or more before it is long.
public class HelloLongClickButton : MonoBehaviour, IPointerClickHandler
{
    public float _LongClickTime = 0.6f;
    public UnityEvent onShortClick = new UnityEvent();
    public UnityEvent onLongClick = new UnityEvent();

    private float _PressTime = -1;

    void Update()
    {
        // a click on this button ends the press that began last: kept from its start until the frame after its release
        if (Input.GetMouseButtonDown(0))
            _PressTime = Time.time;
        else if (!Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0))
            _PressTime = -1;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        bool isLong = _PressTime >= 0 && Time.time - _PressTime >= _LongClickTime;
        _PressTime = -1;
        if (isLong)
            onLongClick.Invoke();
        else
            onShortClick.Invoke();
    }
}
