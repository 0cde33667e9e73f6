/*
 * Drags this object's transform by its header area _Top. Update arms dragging only when the
 * pointer has entered this object and a left-button press lands inside _Top. The offset recorded
 * at that moment keeps the grab point under the cursor while OnDrag moves the transform. Releasing
 * the button or ending the drag disarms it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GraphMoveHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    public RectTransform _Window;
    public RectTransform _Top;

    /// <summary>
    /// Any value set in the inspector is replaced in Awake by the object named Canvas.
    /// </summary>
    public Canvas _Canvas;

    private bool _IsEnter = false;
    private Vector3 _DragOffset;
    private bool _IsDraging = false;

    private void Awake()
    {
        _Canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
    }

    private void Update()
    {
        if(_IsEnter && Input.GetMouseButtonDown(0) && DrawUtils.IsInRectRangle(Input.mousePosition, _Top, _Canvas))
        {
            var pos = DrawUtils.ScreenPosToWorldPos(Input.mousePosition, _Top, _Canvas);
            _DragOffset = transform.position - pos;
            _IsDraging = true;
        }
        if(Input.GetMouseButtonUp(0))
        {
            _IsDraging = false;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        if(_IsDraging)
        {
            var pos = DrawUtils.ScreenPosToWorldPos(eventData.position, _Top, _Canvas);
            transform.position = pos + _DragOffset;
            // Resetting local z after the world move keeps the object in its parent's plane.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        _IsDraging = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _IsEnter = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _IsEnter = false;
    }
}
