using UnityEngine;
using UnityEngine.EventSystems;

// Lets the user drag a bar around the screen by its handle, kept inside the screen.
public class HelloDragComponentCtrl : HelloComponentCtrl, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private RectTransform _Handler;
    private Vector3 _Offset;

    public void SetHandler(string path)
    {
        _Handler = _View[path] as RectTransform;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        Vector3 pos;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(_Handler, eventData.position, eventData.pressEventCamera, out pos);
        _Offset = _Self.position - pos;
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 pos;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(_Handler, eventData.position, eventData.pressEventCamera, out pos);
        pos += _Offset;
        RectTransform canvas = _Self.parent as RectTransform;
        if (canvas != null)
        {
            Rect r = canvas.rect;
            Vector3 local = canvas.InverseTransformPoint(pos);
            local.x = Mathf.Clamp(local.x, r.xMin + _Self.sizeDelta.x / 2, r.xMax - _Self.sizeDelta.x / 2);
            local.y = Mathf.Clamp(local.y, r.yMin + _Self.sizeDelta.y / 2, r.yMax - _Self.sizeDelta.y / 2);
            pos = canvas.TransformPoint(local);
        }
        _Self.position = pos;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }
}
