/*
 * Draws a dashed cubic Bézier line with no arrowhead as a custom UI mesh across this object's
 * rect, from the left-edge midpoint to the right-edge midpoint. Four handles report moves through
 * _OnMove, and a move of either end re-places, resizes and rotates the rect. Reflesh sets default
 * control points, while RefleshS reuses the controllers' current positions. Both refill _AllPos
 * and call SetVerticesDirty so that OnPopulateMesh redraws.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasRenderer))]
public class GraphDotBezier : MaskableGraphic
{
    private RectTransform _Self;
    private Canvas _Canvas;

    public GraphDragHandler _StartHandler;
    public GraphControllerHandler _C1;
    public GraphControllerHandler _C2;
    public GraphDragHandler _EndHandler;

    /// <summary>
    /// Offset on each side of the centre line, so each dash is twice this wide.
    /// </summary>
    public float _LineWidth = 2f;
    /// <summary>
    /// Step count along the curve. Only every second step is drawn, so 100 steps give 50 dashes.
    /// </summary>
    public float _LineSegNum = 100f;
    /// <summary>
    /// Fraction of the end-to-end length used to offset the default control points and to size the
    /// default height.
    /// </summary>
    public float _ControlPointDelta = 0.3f;

    /// <summary>
    /// One four-vertex list per dash, cleared and refilled on each rebuild.
    /// </summary>
    private List<List<UIVertex>> _AllPos = new List<List<UIVertex>>();


    protected override void Awake()
    {
        _Self = GetComponent<RectTransform>();
        _Canvas = GameObject.Find("Canvas").GetComponent<Canvas>();

        _StartHandler._OnMove = OnMoveStartHandler;
        _C1._OnMove = OnMoveC1Handler;
        _C2._OnMove = OnMoveC2Handler;
        _EndHandler._OnMove = OnMoveEndHandler;

        Reflesh();
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
        for (int i = 0; i < _AllPos.Count; i++)
        {
            vh.AddUIVertexQuad(_AllPos[i].ToArray());
        }
    }
    /// <summary>
    /// 刷新节点
    /// </summary>
    public void Reflesh()
    {
        _AllPos.Clear();
        Vector3[] _Corners = new Vector3[4];
        _Self.GetLocalCorners(_Corners);
        Vector3 _Start = (_Corners[0] + _Corners[1]) / 2;
        Vector3 _End = (_Corners[2] + _Corners[3]) / 2;

        float _Len = (_End - _Start).magnitude;
        Vector3 _Forward = (_End - _Start).normalized;
        Vector3 _Normal = Vector3.Cross(_Forward.normalized, Vector3.forward).normalized;
        // For a rect 100 long along +x with delta 0.3, C1 lands 30 along and 30 above the start,
        // and C2 lands 30 back and 30 below the end. The values are written into the controllers
        // for RefleshS to read back.
        Vector3 _C1Pos = _Start + _Forward * _Len * _ControlPointDelta - _Normal * _Len * _ControlPointDelta;
        Vector3 _C2Pos = _End - _Forward * _Len * _ControlPointDelta + _Normal * _Len * _ControlPointDelta;
        (_C1.transform as RectTransform).anchoredPosition3D = _C1Pos;
        (_C2.transform as RectTransform).anchoredPosition3D = _C2Pos;


        Vector3 _PreSeg = _Start;
        // Unlike the arrow, i runs up to _LineSegNum inclusive, so the last sample is at t = 1 and
        // reaches _End.
        for (int i = 1; i <= _LineSegNum; i++)
        {
            float t = i / _LineSegNum;
            Vector3 _Cur = _Start * (1 - t) * (1 - t) * (1 - t) + 3 * _C1Pos * t * (1 - t) * (1 - t) +
                3 * _C2Pos * t * t * (1 - t) + _End * t * t * t;
            // Only even steps emit a quad, running from the odd sample before them. With 100
            // steps, i=2 draws t 0.01 to 0.02, i=3 draws nothing and i=4 draws t 0.03 to 0.04, so
            // dashes and gaps are each one step long.
            if (i % 2 == 0) //单双画球
            {
                Vector3 _CurForward = (_Cur - _PreSeg).normalized;
                Vector3 _CurNormal = Vector3.Cross(_CurForward.normalized, Vector3.forward).normalized;
                Vector3 _B = _PreSeg + _CurNormal * _LineWidth;
                Vector3 _A = _PreSeg - _CurNormal * _LineWidth;
                Vector3 _D = _Cur - _CurNormal * _LineWidth;
                Vector3 _C = _Cur + _CurNormal * _LineWidth;
                List<UIVertex> _ABCD = new List<UIVertex>()
                {
                    new UIVertex(){position = _B,color = color},
                    new UIVertex(){position = _A,color = color},
                    new UIVertex(){position = _D,color = color},
                    new UIVertex(){position = _C,color = color}
                };
                _AllPos.Add(_ABCD);
            }
            // Advances on every step, drawn or not, so each dash starts at the sample just before
            // it.
            _PreSeg = _Cur;
        }
        // A length of 100 with delta 0.3 gives a height of 80.
        _Self.sizeDelta = new Vector2(_Self.sizeDelta.x, _Len * _ControlPointDelta * 2 + 20);
        SetVerticesDirty();
    }

    /// <summary>
    /// 刷新节点（自由节点）
    /// </summary>
    public void RefleshS()
    {
        // Same dash build as Reflesh, but the control points come from the controllers, so dragged
        // positions survive.
        _AllPos.Clear();
        Vector3[] _Corners = new Vector3[4];
        _Self.GetLocalCorners(_Corners);
        Vector3 _Start = (_Corners[0] + _Corners[1]) / 2;
        Vector3 _End = (_Corners[2] + _Corners[3]) / 2;

        float _Len = (_End - _Start).magnitude;
        Vector3 _Forward = (_End - _Start).normalized;
        Vector3 _Normal = Vector3.Cross(_Forward.normalized, Vector3.forward).normalized;
        Vector3 _C1Pos = _C1.transform.GetComponent<RectTransform>().anchoredPosition3D;
        Vector3 _C2Pos = _C2.transform.GetComponent<RectTransform>().anchoredPosition3D;

        Vector3 _PreSeg = _Start;
        for (int i = 1; i <= _LineSegNum; i++)
        {
            float t = i / _LineSegNum;
            Vector3 _Cur = _Start * (1 - t) * (1 - t) * (1 - t) + 3 * _C1Pos * t * (1 - t) * (1 - t) +
                3 * _C2Pos * t * t * (1 - t) + _End * t * t * t;
            if (i % 2 == 0) //单双画球
            {
                Vector3 _CurForward = (_Cur - _PreSeg).normalized;
                Vector3 _CurNormal = Vector3.Cross(_CurForward.normalized, Vector3.forward).normalized;
                Vector3 _B = _PreSeg + _CurNormal * _LineWidth;
                Vector3 _A = _PreSeg - _CurNormal * _LineWidth;
                Vector3 _D = _Cur - _CurNormal * _LineWidth;
                Vector3 _C = _Cur + _CurNormal * _LineWidth;
                List<UIVertex> _ABCD = new List<UIVertex>()
                {
                    new UIVertex(){position = _B,color = color},
                    new UIVertex(){position = _A,color = color},
                    new UIVertex(){position = _D,color = color},
                    new UIVertex(){position = _C,color = color}
                };
                _AllPos.Add(_ABCD);
            }
            _PreSeg = _Cur;
        }
        // The height spans the lowest to the highest y of the ends and controllers, plus 20.
        float _MinY = Mathf.Min(new float[] { _Start.y, _End.y, _C1Pos.y, _C2Pos.y });
        float _MaxY = Mathf.Max(new float[] { _Start.y, _End.y, _C1Pos.y, _C2Pos.y });
        _Self.sizeDelta = new Vector2(_Self.sizeDelta.x, _MaxY - _MinY + 20);
        SetVerticesDirty();
    }

    /// <summary>
    /// Moves the rect onto the start handle, sizes it to the scale-corrected distance to the end
    /// handle and rotates it toward that handle. The controllers are held at their saved world
    /// positions, then the curve is rebuilt.
    /// </summary>
    void OnMoveStartHandler()
    {
        Vector3 _StartPos = _StartHandler.transform.position;

        Vector3 _EndPos = _EndHandler.transform.position - _StartPos;
        _EndPos.x = _EndPos.x / _Self.lossyScale.x;
        _EndPos.y = _EndPos.y / _Self.lossyScale.y;
        _EndPos.z = _EndPos.z / _Self.lossyScale.z;

        float _Imlen = _EndPos.magnitude;
        Vector3 _ParentRight = _Canvas.transform.right;
        Vector3 _N = _EndPos.normalized;
        Vector3 _ParentUp = _Canvas.transform.up;
        float _ImAngle = DrawUtils.SignedAngleBetween(_ParentRight, _N, _ParentUp);

        Vector3 _C1Pos = _C1.transform.position;
        Vector3 _C2Pos = _C2.transform.position;

        _Self.position = _StartPos;
        _Self.localPosition = new Vector3(_Self.localPosition.x, _Self.localPosition.y, 0);
        _Self.sizeDelta = new Vector2(_Imlen, _Self.sizeDelta.y);
        _Self.localRotation = Quaternion.Euler(new Vector3(0, 0, _ImAngle));

        _C1.transform.position = _C1Pos;
        _C2.transform.position = _C2Pos;

        RefleshS();
    }

    /// <summary>
    /// A controller move leaves the rect unchanged, so only the curve is rebuilt.
    /// </summary>
    void OnMoveC1Handler()
    {
        RefleshS();
    }
    void OnMoveC2Handler()
    {
        RefleshS();
    }
    /// <summary>
    /// Same as the start-handle case, but the rect's position stays where it is.
    /// </summary>
    void OnMoveEndHandler()
    {
        Vector3 _StartPos = _StartHandler.transform.position;

        Vector3 _EndPos = _EndHandler.transform.position - _StartPos;
        _EndPos.x = _EndPos.x / _Self.lossyScale.x;
        _EndPos.y = _EndPos.y / _Self.lossyScale.y;
        _EndPos.z = _EndPos.z / _Self.lossyScale.z;

        float _Imlen = _EndPos.magnitude;
        Vector3 _ParentRight = _Canvas.transform.right;
        Vector3 _N = _EndPos.normalized;
        Vector3 _ParentUp = _Canvas.transform.up;
        float _ImAngle = DrawUtils.SignedAngleBetween(_ParentRight, _N, _ParentUp);

        Vector3 _C1Pos = _C1.transform.position;
        Vector3 _C2Pos = _C2.transform.position;

        _Self.localPosition = new Vector3(_Self.localPosition.x, _Self.localPosition.y, 0);
        _Self.sizeDelta = new Vector2(_Imlen, _Self.sizeDelta.y);
        _Self.localRotation = Quaternion.Euler(new Vector3(0, 0, _ImAngle));

        _C1.transform.position = _C1Pos;
        _C2.transform.position = _C2Pos;

        RefleshS();
    }
}
