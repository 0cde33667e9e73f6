/*
 * Draws a dashed cubic Bezier curve with a triangular arrowhead as a UI mesh, stretched across
 * this rect from the middle of its left edge to the middle of its right edge. Awake hooks four
 * drag handles. Moving the start or end handle re-lays out the rect's position, width and rotation
 * toward the other handle. Moving either control handle only redraws. Reflesh builds the curve
 * from computed control points and pushes them into the control handles, while RefleshS reads them
 * back from the handles. Both fill _AllPos with four-vertex quads and mark the vertices dirty so
 * OnPopulateMesh emits them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(CanvasRenderer))]
public class GraphDotBezierArrow : MaskableGraphic
{

    RectTransform _Self;
    Canvas _Canvas;

    /// <summary>
    /// Half of the drawn stroke width: each quad edge sits _LineWidth on either side of the centre
    /// line.
    /// </summary>
    public float _LineWidth = 2f;
    /// <summary>
    /// Treated as a sample count, with the curve sampled at t = i / _LineSegNum for i from 1 to the
    /// count minus one. The last sample is found by an equality test against i, so a fractional
    /// value skips the tail quad before the arrowhead.
    /// </summary>
    public float _LineSegNum = 100f;
    /// <summary>
    /// Fraction of the start-to-end length by which each control point is pushed along the line and
    /// sideways; with length 200 and 0.3 the offsets are 60 along and 60 across.
    /// </summary>
    public float _ControlPointDelta = 0.3f;
    /// <summary>
    /// Half-width of the arrowhead's base; _ArrowLen is its length measured back from the end
    /// point.
    /// </summary>
    public float _ArrowWidth = 10;
    public float _ArrowLen = 10;

    /// <summary>
    /// Quads waiting to be drawn, each a list of exactly four vertices in perimeter order; cleared
    /// and rebuilt by Reflesh and RefleshS, read by OnPopulateMesh.
    /// </summary>
    private List<List<UIVertex>> _AllPos = new List<List<UIVertex>>();

    public GraphDragHandler _StartHandler;
    public GraphControllerHandler _C1;
    public GraphControllerHandler _C2;
    public GraphDragHandler _EndHandler;

    protected override void Awake()
    {
        _Self = GetComponent<RectTransform>();
        // Awake relies on an active scene object named "Canvas"; its right and up axes are the
        // reference for the rotation angle in the move handlers.
        _Canvas = GameObject.Find("Canvas").GetComponent<Canvas>();

        // All four handles must be assigned before Awake, since their _OnMove callbacks are set
        // here.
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
            // Each entry holds four vertices, which AddUIVertexQuad splits into the triangles
            // (0,1,2) and (2,3,0).
            vh.AddUIVertexQuad(_AllPos[i].ToArray());
        }
    }

    public void Reflesh()
    {
        _AllPos.Clear();
        Vector3[] corners = new Vector3[4];
        _Self.GetLocalCorners(corners);
        // Start and end are the midpoints of the left and right edges in local space (corners run
        // bottom-left, top-left, top-right, bottom-right), so the curve always spans the rect's
        // width.
        Vector3 s = (corners[0] + corners[1]) / 2f;
        Vector3 e = (corners[2] + corners[3]) / 2f;
        float length = (e - s).magnitude;
        Vector3 dirNorm = (e - s).normalized;
        // For a rightward direction, crossing with forward gives (0,-1,0), so norm points down in
        // local space.
        Vector3 norm = Vector3.Cross(dirNorm.normalized, Vector3.forward).normalized;
        // Subtracting norm lifts c1 above the line and adding it drops c2 below, giving an S
        // shape; with length 200 and delta 0.3, c1 is s + (60, 60) and c2 is e + (-60, -60).
        Vector3 c1 = s + dirNorm * length * _ControlPointDelta - norm * length * _ControlPointDelta;
        Vector3 c2 = e - dirNorm * length * _ControlPointDelta + norm * length * _ControlPointDelta;
        (_C1.transform as RectTransform).anchoredPosition3D = c1;
        (_C2.transform as RectTransform).anchoredPosition3D = c2;

        Vector3 cur = s;
        // The loop stops before t = 1, so with 100 samples the last point is t = 0.99 and the
        // stretch to e is left to the tail quad and arrowhead; cur holds the previous sample.
        for (int i = 1; i < _LineSegNum; i++)
        {
            float t = i / _LineSegNum;
            // Cubic Bezier in Bernstein form with weights (1-t)^3, 3t(1-t)^2, 3t^2(1-t) and t^3.
            Vector3 point = s * (1 - t) * (1 - t) * (1 - t) + 3 * c1 * t * (1 - t) * (1 - t) + 3 * c2 * t * t * (1 - t) + e * t * t * t;

            // Only even samples emit a quad, spanning from the previous sample to this one, which
            // leaves a gap after each dash. With 100 samples that gives 49 dashes, from t
            // 0.01-0.02 up to 0.97-0.98, and the span 0-0.01 is not drawn.
            if (i % 2 == 0)
            {
                Vector3 dir2 = (point - cur).normalized;
                Vector3 norm2 = Vector3.Cross(dir2.normalized, Vector3.forward).normalized;
                // Corners go around the quad (+n then -n at cur, -n then +n at point) so its two
                // triangles do not cross.
                Vector3 p1 = cur + norm2 * _LineWidth;
                Vector3 p2 = cur - norm2 * _LineWidth;
                Vector3 p3 = point - norm2 * _LineWidth;
                Vector3 p4 = point + norm2 * _LineWidth;

                List<UIVertex> vs = new List<UIVertex>();
                UIVertex v1 = new UIVertex();
                v1.position = p1;
                v1.color = color;
                vs.Add(v1);

                UIVertex v2 = new UIVertex();
                v2.position = p2;
                v2.color = color;
                vs.Add(v2);

                UIVertex v3 = new UIVertex();
                v3.position = p3;
                v3.color = color;
                vs.Add(v3);

                UIVertex v4 = new UIVertex();
                v4.position = p4;
                v4.color = color;
                vs.Add(v4);

                _AllPos.Add(vs);
            }

            cur = point;

            // At the last sample, a quad bridges to the arrowhead's base, but only when more than
            // _ArrowLen remains; otherwise the arrowhead alone reaches e.
            if(i == _LineSegNum - 1)
            {
                if ((e - cur).magnitude > _ArrowLen)
                {
                    Vector3 dir2 = (e - cur).normalized;
                    Vector3 ep = e - dir2 * _ArrowLen;

                    Vector3 dir3 = (ep - cur).normalized;
                    Vector3 norm3 = Vector3.Cross(dir3.normalized, Vector3.forward).normalized;
                    Vector3 p1 = cur + norm3 * _LineWidth;
                    Vector3 p2 = cur - norm3 * _LineWidth;
                    Vector3 p3 = ep - norm3 * _LineWidth;
                    Vector3 p4 = ep + norm3 * _LineWidth;

                    List<UIVertex> vs = new List<UIVertex>();
                    UIVertex v1 = new UIVertex();
                    v1.position = p1;
                    v1.color = color;
                    vs.Add(v1);

                    UIVertex v2 = new UIVertex();
                    v2.position = p2;
                    v2.color = color;
                    vs.Add(v2);

                    UIVertex v3 = new UIVertex();
                    v3.position = p3;
                    v3.color = color;
                    vs.Add(v3);

                    UIVertex v4 = new UIVertex();
                    v4.position = p4;
                    v4.color = color;
                    vs.Add(v4);

                    _AllPos.Add(vs);
                }
            }
        }

        // The arrowhead points along the last sampled step toward e, and mid is its base centre,
        // _ArrowLen back from e.
        Vector3 dir4 = (e - cur).normalized;
        Vector3 norm4 = Vector3.Cross(dir4.normalized, Vector3.forward).normalized;
        Vector3 mid = e - dir4 * _ArrowLen;
        // v5 and v6 pass through Vector2, so their z becomes 0.
        Vector2 v5 = mid + norm4 * _ArrowWidth;
        Vector2 v6 = mid - norm4 * _ArrowWidth;
        // Vertex order v5, mid, e, v6 gives the triangles (v5, mid, e) and (e, v6, v5); since mid
        // lies between v5 and v6, together they fill the triangle v5-e-v6.
        List<UIVertex> vs3 = new List<UIVertex>();
        UIVertex v = new UIVertex();
        v.position = v5;
        v.color = color;
        vs3.Add(v);

        UIVertex vv = new UIVertex();
        vv.position = mid;
        vv.color = color;
        vs3.Add(vv);

        UIVertex vvv = new UIVertex();
        vvv.position = e;
        vvv.color = color;
        vs3.Add(vvv);

        UIVertex vvvv = new UIVertex();
        vvvv.position = v6;
        vvvv.color = color;
        vs3.Add(vvvv);

        _AllPos.Add(vs3);

        // Height spans both sideways control offsets plus a 20-unit margin; with length 200 and
        // delta 0.3 that is 140.
        _Self.sizeDelta = new Vector2(_Self.sizeDelta.x, length * _ControlPointDelta * 2f + 20);
        SetVerticesDirty();
    }

    /// <summary>
    /// Same geometry as Reflesh, except the control points come from the handles' current
    /// anchoredPosition3D, the values Reflesh writes, so dragged handles shape the curve.
    /// </summary>
    public void RefleshS()
    {
        _AllPos.Clear();
        Vector3[] corners = new Vector3[4];
        _Self.GetLocalCorners(corners);
        Vector3 s = (corners[0] + corners[1]) / 2f;
        Vector3 e = (corners[2] + corners[3]) / 2f;

        float length = (e - s).magnitude;
        Vector3 dirNorm = (e - s).normalized;
        Vector3 norm = Vector3.Cross(dirNorm.normalized, Vector3.forward).normalized;
        Vector3 c1 = _C1.transform.GetComponent<RectTransform>().anchoredPosition3D;
        Vector3 c2 = _C2.transform.GetComponent<RectTransform>().anchoredPosition3D;

        Vector3 cur = s;
        for (int i = 1; i < _LineSegNum; i++)
        {
            float t = i / _LineSegNum;
            Vector3 point = s * (1 - t) * (1 - t) * (1 - t) + 3 * c1 * t * (1 - t) * (1 - t) + 3 * c2 * t * t * (1 - t) + e * t * t * t;

            if (i % 2 == 0)
            {
                Vector3 dir2 = (point - cur).normalized;
                Vector3 norm2 = Vector3.Cross(dir2.normalized, Vector3.forward).normalized;
                Vector3 p1 = cur + norm2 * _LineWidth;
                Vector3 p2 = cur - norm2 * _LineWidth;
                Vector3 p3 = point - norm2 * _LineWidth;
                Vector3 p4 = point + norm2 * _LineWidth;

                List<UIVertex> vs = new List<UIVertex>();
                UIVertex v1 = new UIVertex();
                v1.position = p1;
                v1.color = color;
                vs.Add(v1);

                UIVertex v2 = new UIVertex();
                v2.position = p2;
                v2.color = color;
                vs.Add(v2);

                UIVertex v3 = new UIVertex();
                v3.position = p3;
                v3.color = color;
                vs.Add(v3);

                UIVertex v4 = new UIVertex();
                v4.position = p4;
                v4.color = color;
                vs.Add(v4);

                _AllPos.Add(vs);
            }

            cur = point;
            if (i == _LineSegNum - 1)
            {
                if ((e - cur).magnitude > _ArrowLen)
                {
                    Vector3 dir2 = (e - cur).normalized;
                    Vector3 ep = e - dir2 * _ArrowLen;

                    Vector3 dir3 = (ep - cur).normalized;
                    Vector3 norm3 = Vector3.Cross(dir3.normalized, Vector3.forward).normalized;
                    Vector3 p1 = cur + norm3 * _LineWidth;
                    Vector3 p2 = cur - norm3 * _LineWidth;
                    Vector3 p3 = ep - norm3 * _LineWidth;
                    Vector3 p4 = ep + norm3 * _LineWidth;

                    List<UIVertex> vs = new List<UIVertex>();
                    UIVertex v1 = new UIVertex();
                    v1.position = p1;
                    v1.color = color;
                    vs.Add(v1);

                    UIVertex v2 = new UIVertex();
                    v2.position = p2;
                    v2.color = color;
                    vs.Add(v2);

                    UIVertex v3 = new UIVertex();
                    v3.position = p3;
                    v3.color = color;
                    vs.Add(v3);

                    UIVertex v4 = new UIVertex();
                    v4.position = p4;
                    v4.color = color;
                    vs.Add(v4);

                    _AllPos.Add(vs);
                }
            }
        }

        Vector3 dir4 = (e - cur).normalized;
        Vector3 norm4 = Vector3.Cross(dir4.normalized, Vector3.forward).normalized;
        Vector3 mid = e - dir4 * _ArrowLen;
        Vector2 v5 = mid + norm4 * _ArrowWidth;
        Vector2 v6 = mid - norm4 * _ArrowWidth;

        List<UIVertex> vs3 = new List<UIVertex>();
        UIVertex v = new UIVertex();
        v.position = v5;
        v.color = color;
        vs3.Add(v);

        UIVertex vv = new UIVertex();
        vv.position = mid;
        vv.color = color;
        vs3.Add(vv);

        UIVertex vvv = new UIVertex();
        vvv.position = e;
        vvv.color = color;
        vs3.Add(vvv);

        UIVertex vvvv = new UIVertex();
        vvvv.position = v6;
        vvvv.color = color;
        vs3.Add(vvvv);

        _AllPos.Add(vs3);

        // A cubic Bezier stays inside the convex hull of its four points, so their y range bounds
        // the curve; the rect height is that range plus 20.
        float miny = Mathf.Min(s.y, e.y, c1.y, c2.y);
        float maxy = Mathf.Max(s.y, e.y, c1.y, c2.y);

        _Self.sizeDelta = new Vector2(_Self.sizeDelta.x, maxy - miny + 20f);
        SetVerticesDirty();
    }

    /// <summary>
    /// Makes the rect run from the start handle to the end handle.
    /// </summary>
    private void OnMoveStartHandler()
    {
        Vector3 sWorldPos = _StartHandler.transform.position;
        Vector3 eWorldPos = _EndHandler.transform.position;
        Vector3 dir = eWorldPos - sWorldPos;

        // Dividing by lossyScale per axis turns the world-space gap into this rect's local units,
        // so it can be used directly as the width.
        dir.x = dir.x / _Self.lossyScale.x;
        dir.y = dir.y / _Self.lossyScale.y;
        dir.z = dir.z / _Self.lossyScale.z;

        float dis = dir.magnitude;
        float angle = DrawUtils.SignedAngleBetween(_Canvas.transform.right, dir.normalized, _Canvas.transform.up);

        // The control handles' world positions are saved before the rect moves and turns, then
        // restored, so they stay where the user left them.
        Vector3 c1Pos = _C1.transform.position;
        Vector3 c2Pos = _C2.transform.position;

        // The rect moves to the start handle, then its local z is zeroed to keep it flat in its
        // parent.
        _Self.position = sWorldPos;
        _Self.localPosition = new Vector3(_Self.localPosition.x, _Self.localPosition.y, 0);
        _Self.sizeDelta = new Vector2(dis, _Self.sizeDelta.y);
        _Self.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        _C1.transform.position = c1Pos;
        _C2.transform.position = c2Pos;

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

    /// <summary>
    /// Same as the start handler except the rect's position is left unchanged, so only its width
    /// and rotation follow the end handle.
    /// </summary>
    private void OnMoveEndHandler()
    {
        Vector3 sWorldPos = _StartHandler.transform.position;
        Vector3 eWorldPos = _EndHandler.transform.position;
        Vector3 dir = eWorldPos - sWorldPos;

        dir.x = dir.x / _Self.lossyScale.x;
        dir.y = dir.y / _Self.lossyScale.y;
        dir.z = dir.z / _Self.lossyScale.z;

        float dis = dir.magnitude;
        float angle = DrawUtils.SignedAngleBetween(_Canvas.transform.right, dir.normalized, _Canvas.transform.up);

        Vector3 c1Pos = _C1.transform.position;
        Vector3 c2Pos = _C2.transform.position;

        _Self.localPosition = new Vector3(_Self.localPosition.x, _Self.localPosition.y, 0);
        _Self.sizeDelta = new Vector2(dis, _Self.sizeDelta.y);
        _Self.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        _C1.transform.position = c1Pos;
        _C2.transform.position = c2Pos;

        RefleshS();
    }
}
