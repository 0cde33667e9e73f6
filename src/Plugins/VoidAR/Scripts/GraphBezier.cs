/*
 * Draws a cubic Bezier curve as a strip of quads inside a UI graphic whose width spans two end
 * handles. Awake hooks the move callbacks of four handles to this object and builds a default S
 * curve with Reflesh, which also places the two control handles. After that, moving a control
 * handle redraws from the handles' current positions through RefleshS. Moving an end handle first
 * re-aims and resizes this rect between the two end handles. Every rebuild refills _AllPos and
 * marks the vertices dirty, and OnPopulateMesh turns _AllPos into the mesh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasRenderer))]
public class GraphBezier : MaskableGraphic
{
    private RectTransform _Self = null;
    private Canvas _Canvas = null;

    /// <summary>
    /// _LineWidth is the offset to each side of the curve, so the stroke is twice this wide.
    /// _LineSegNum is the segment count used by Reflesh, and _ControlPointDelta sets how far
    /// Reflesh moves the control points, as a fraction of the curve length.
    /// </summary>
    public  float _LineWidth = 2;
    public  float _LineSegNum = 100;
    public  float _ControlPointDelta = 0.3f;

    public GraphDragHandler _StartHandler = null;
    public GraphControllerHandler _C1 = null;
    public GraphControllerHandler _C2 = null;
    public GraphDragHandler _EndHandler = null;

    /// <summary>
    /// Holds one four-vertex quad per curve segment. It is rebuilt on each refresh and read by
    /// OnPopulateMesh.
    /// </summary>
    private List<List<UIVertex>> _AllPos = new List<List<UIVertex>>();

    protected override void Awake()
    {
        _Self = GetComponent<RectTransform>();
        // The canvas is found by the GameObject name Canvas. Its right and up axes are the
        // reference for the rotation when an end handle moves.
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

    public void Reflesh()
    {
        _AllPos.Clear();

        Vector3[] Corners = new Vector3[4];
        _Self.GetLocalCorners(Corners);

        // Local corners run bottom-left, top-left, top-right, bottom-right, so p0 and p3 are the
        // midpoints of the left and right edges.
        Vector3 p0 = (Corners[0] + Corners[1]) / 2; 
        Vector3 p3 = (Corners[2] + Corners[3]) / 2;

        float dis = (p3 - p0).magnitude;

        Vector3 dir = (p3 - p0).normalized;
        // For dir (1,0,0), crossing with forward gives (0,-1,0), so dirh points 90 degrees
        // clockwise from dir.
        Vector3 dirh = Vector3.Cross(dir.normalized, Vector3.forward).normalized;

        // Example: width 200 with a centred pivot and delta 0.3 puts p0 at (-100,0), p3 at
        // (100,0), p1 at (-40,60) and p2 at (40,-60).
        Vector3 p1 = p0 + dir * dis * _ControlPointDelta - dirh * dis * _ControlPointDelta;
        Vector3 p2 = p3 - dir * dis * _ControlPointDelta + dirh * dis * _ControlPointDelta;

        ((_C1.transform as RectTransform).anchoredPosition3D) = p1;
        ((_C2.transform as RectTransform).anchoredPosition3D) = p2;

        Vector3 pos = p0;

        for (int i = 1; i <= _LineSegNum; i++)
        {
            float t = i / _LineSegNum;

            Vector3 pn = p0 * (1 - t) * (1 - t) * (1 - t) +
                    3 * p1 * t * (1 - t) * (1 - t) +
                    3 * p2 * t * t * (1 - t) +
                    p3 * t * t * t;


            // Each quad spans from the previous curve point to this one and is widened along that
            // segment's own normal.
            Vector3 dirn = (pn - pos).normalized;
            Vector3 dirhn = Vector3.Cross(dirn.normalized, Vector3.forward).normalized;

            Vector3 p_0 = pos + dirhn * _LineWidth;
            Vector3 p_1 = pos - dirhn * _LineWidth;
            Vector3 p_2 = pn - dirhn * _LineWidth;
            Vector3 p_3 = pn + dirhn * _LineWidth;

            List<UIVertex> Quad = new List<UIVertex>();
            Quad.Add(new UIVertex { position = p_0, color = color });
            Quad.Add(new UIVertex { position = p_1, color = color });
            Quad.Add(new UIVertex { position = p_2, color = color });
            Quad.Add(new UIVertex { position = p_3, color = color });

            _AllPos.Add(Quad);

            pos = pn;                   
        }

        // The control points sit dis * delta above and below the line, so this height covers them
        // with 10 units to spare on each side. A width of 200 gives 140.
        _Self.sizeDelta = new Vector2(_Self.sizeDelta.x, dis * _ControlPointDelta * 2 + 20); /// 自适应高度

        SetVerticesDirty();
    }

    public void RefleshS()
    {
        _AllPos.Clear();

        Vector3[] Corners = new Vector3[4];
        _Self.GetLocalCorners(Corners);

        Vector3 p0 = (Corners[0] + Corners[1]) / 2;
        Vector3 p3 = (Corners[2] + Corners[3]) / 2;

        float dis = (p3 - p0).magnitude;

        Vector3 dir = (p3 - p0).normalized;
        Vector3 dirh = Vector3.Cross(dir.normalized, Vector3.forward).normalized;

        Vector3 p1 = _C1.transform.GetComponent<RectTransform>().anchoredPosition3D;
        Vector3 p2 = _C2.transform.GetComponent<RectTransform>().anchoredPosition3D;

        Vector3 pos = p0;

        // One segment is drawn per local unit of length, so the detail follows the rect's width
        // instead of _LineSegNum.
        for (int i = 1; i <= dis; i++)
        {
            float t = i / dis;

            Vector3 pn = p0 * (1 - t) * (1 - t) * (1 - t) +
                    3 * p1 * t * (1 - t) * (1 - t) +
                    3 * p2 * t * t * (1 - t) +
                    p3 * t * t * t;


            Vector3 dirn = (pn - pos).normalized;
            Vector3 dirhn = Vector3.Cross(dirn.normalized, Vector3.forward).normalized;

            Vector3 p_0 = pos + dirhn * _LineWidth;
            Vector3 p_1 = pos - dirhn * _LineWidth;
            Vector3 p_2 = pn - dirhn * _LineWidth;
            Vector3 p_3 = pn + dirhn * _LineWidth;

            List<UIVertex> Quad = new List<UIVertex>();
            Quad.Add(new UIVertex { position = p_0, color = color });
            Quad.Add(new UIVertex { position = p_1, color = color });
            Quad.Add(new UIVertex { position = p_2, color = color });
            Quad.Add(new UIVertex { position = p_3, color = color });

            _AllPos.Add(Quad);

            pos = pn;
        }

        // The height is the vertical span of the four points plus 20, so it follows wherever the
        // control handles were dragged.
        float ymin = Mathf.Min( p0.y, p3.y, p1.y, p2.y);
        float ymax = Mathf.Max(p0.y, p3.y, p1.y, p2.y);

        _Self.sizeDelta = new Vector2(_Self.sizeDelta.x, ymax - ymin + 20); /// 自适应高度

        SetVerticesDirty();
    }

    private void OnMoveStartHandler()
    {
        Vector3 StartPos = _StartHandler.transform.position;
        Vector3 EndPos = _EndHandler.transform.position;

        Vector3 Dir = EndPos - StartPos;

        // Dividing by lossyScale turns the world distance into this rect's local units, which
        // sizeDelta uses.
        Dir.x /= _Self.lossyScale.x;
        Dir.y /= _Self.lossyScale.y;
        Dir.z /= _Self.lossyScale.z;

        float Length = Dir.magnitude;
        // The signed angle from the canvas right axis becomes the z rotation, pointing the rect's
        // width from start to end.
        float Angle = DrawUtils.SignedAngleBetween(_Canvas.transform.right, Dir.normalized, _Canvas.transform.up);

        // The control handles' world positions are saved and restored around the transform change,
        // so moving and rotating the rect leaves them where they were.
        Vector3 OldC1Pos = _C1.transform.position;
        Vector3 OldC2Pos = _C2.transform.position;

        _Self.transform.position = StartPos;
        // Setting the world position can add depth, so z is reset in local space.
        _Self.localPosition = new Vector3(_Self.localPosition.x, _Self.localPosition.y, 0);
        _Self.sizeDelta = new Vector2(Length, _Self.sizeDelta.y);
        _Self.localRotation = Quaternion.Euler(new Vector3(0, 0, Angle));

        _C1.transform.position = OldC1Pos;
        _C2.transform.position = OldC2Pos;

        RefleshS();
    }

    private void OnMoveC1Handler()
    {
        RefleshS();
    }

    private void OnMoveC2Handler()
    {
        RefleshS();
    }

    private void OnMoveEndHandler()
    {
        Vector3 StartPos = _StartHandler.transform.position;
        Vector3 EndPos = _EndHandler.transform.position;

        Vector3 Dir = EndPos - StartPos;

        Dir.x /= _Self.lossyScale.x;
        Dir.y /= _Self.lossyScale.y;
        Dir.z /= _Self.lossyScale.z;

        float Length = Dir.magnitude;
        float Angle = DrawUtils.SignedAngleBetween(_Canvas.transform.right, Dir.normalized, _Canvas.transform.up);

        Vector3 OldC1Pos = _C1.transform.position;
        Vector3 OldC2Pos = _C2.transform.position;

        // Unlike the start handler, this one does not move the rect. It only resizes and rotates
        // it.
        _Self.localPosition = new Vector3(_Self.localPosition.x, _Self.localPosition.y, 0);
        _Self.sizeDelta = new Vector2(Length, _Self.sizeDelta.y);
        _Self.localRotation = Quaternion.Euler(new Vector3(0, 0, Angle));

        _C1.transform.position = OldC1Pos;
        _C2.transform.position = OldC2Pos;

        RefleshS();
    }
}
