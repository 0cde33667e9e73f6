/*
 * Moves the item so that the point grabbed stays under the pointer. OnBeginDrag stores the offset
 * from the pointer's world point, on the handle's plane, to the item's position. OnDrag adds that
 * offset back on each move. SetHandler must run after Init has filled _View and before any drag
 * begins.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// Lets the user drag a bar around the screen by its handle.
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
        // For example, with the item at (100,0,0) and the pointer at (90,5,0), the offset is
        // (10,-5,0).
        _Offset = _Self.position - pos;
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 pos;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(_Handler, eventData.position, eventData.pressEventCamera, out pos);
        _Self.position = pos + _Offset;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }
}
