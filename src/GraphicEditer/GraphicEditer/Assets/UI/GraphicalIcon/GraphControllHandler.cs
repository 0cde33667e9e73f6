/*
 * Lets the mouse drag a UI element and reports each move through _OnMove. Update polls for a press
 * inside the element's rect; that press arms dragging and stores the offset to the pointer, so
 * OnDrag and OnEndDrag move the element without jumping. OnEndDrag also sets z to 0 and disarms
 * dragging.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GraphControllerHandler : MonoBehaviour, IDragHandler, IEndDragHandler
{
    public System.Action _OnMove;

    private RectTransform _Self;
    private Canvas _Canvas;

    private bool _IsDraging;
    private Vector3 _DragOffset;
    void Awake()
    {
        _Self = GetComponent<RectTransform>();
        _Canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
    }

    private void Update()
    {
        // Only a press that starts inside this rect arms dragging, and the guards below ignore
        // drags that were not armed.
        if (Input.GetMouseButtonDown(0) && DrawUtils.IsInRectRangle(Input.mousePosition, _Self, _Canvas))
        {
            _IsDraging = true;
            Vector3 _MousePos = DrawUtils.ScreenPosToWorldPos(Input.mousePosition, _Self, _Canvas);
            _DragOffset = _Self.position - _MousePos;
        }
    }
    public void OnDrag(PointerEventData eventData)
    {
        if (!_IsDraging)
        {
            return;
        }

        Vector3 _MousePos = DrawUtils.ScreenPosToWorldPos((Vector3)eventData.position, _Self, _Canvas);

        _Self.position = _MousePos + _DragOffset;

        _OnMove?.Invoke();
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        if (!_IsDraging)
        {
            return;
        }
        Vector3 _MousePos = DrawUtils.ScreenPosToWorldPos((Vector3)eventData.position, _Self, _Canvas);
        _Self.position = _MousePos + _DragOffset;
        _OnMove?.Invoke();
        _Self.anchoredPosition3D = new Vector3(_Self.anchoredPosition3D.x, _Self.anchoredPosition3D.y, 0);
        _IsDraging = false;

    }
}
