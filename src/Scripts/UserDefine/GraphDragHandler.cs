/*
 * Lets a UI handle be dragged with the mouse and reports each move through _OnMove. A left-button
 * press inside the rect, seen in Update, arms dragging and records the offset from the pointer to
 * the rect. The drag callbacks then place the rect at the pointer plus that offset, so the handle
 * does not jump to the cursor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class GraphDragHandler : MonoBehaviour, IDragHandler, IEndDragHandler
{
    public System.Action _OnMove;

    private RectTransform _Self;
    private Canvas _Canvas;
    private bool _IsDraging = false;
    private Vector3 _DragOffset;

    private void Awake()
    {
        _Self = GetComponent<RectTransform>();
        _Canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0) && DrawUtils.IsInRectRangle(Input.mousePosition, _Self, _Canvas))
        {
            //鼠标位置转换为目标坐标系
            _IsDraging = true;
            var pos = DrawUtils.ScreenPosToWorldPos(Input.mousePosition, _Self, _Canvas);
            _DragOffset = _Self.position - pos;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!_IsDraging)
        {
            return;
        }
        //鼠标位置转换为目标坐标系
        var pos = DrawUtils.ScreenPosToWorldPos(eventData.position, _Self, _Canvas);
        _Self.position = pos + _DragOffset;
        _OnMove?.Invoke();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!_IsDraging)
        {
            return;
        }
        //鼠标位置转换为目标坐标系
        var pos = DrawUtils.ScreenPosToWorldPos(eventData.position, _Self, _Canvas);
        _Self.position = pos + _DragOffset;
        _OnMove?.Invoke();
        // The callback has already run with the dropped position; only after that does the handle
        // return to its anchored origin.
        _Self.anchoredPosition3D = Vector3.zero;
        _IsDraging = false;
    }
}
