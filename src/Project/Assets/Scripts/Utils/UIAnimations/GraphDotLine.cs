/*
 * Draws a straight dashed line as a UI mesh across this rect, from the middle of its left edge to
 * the middle of its right edge. Awake hooks two drag handles, and moving either one resizes and
 * rotates the rect toward the other before calling Reflesh. Reflesh rebuilds the dash quads in
 * _AllPos and marks the vertices dirty so OnPopulateMesh emits them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(CanvasRenderer))]
public class GraphDotLine : MaskableGraphic
{

    RectTransform _Self;
    Canvas _Canvas;

    /// <summary>
    /// Half of the dash thickness.
    /// </summary>
    public float _LineWidth = 2f;
    /// <summary>
    /// Length of each full dash; _LineOffset is the gap between dashes.
    /// </summary>
    public float _LineStep = 10f;
    public float _LineOffset = 5f;

    public GraphDragHandler _StartHandler;
    public GraphDragHandler _EndHandler;

    private List<List<UIVertex>> _AllPos = new List<List<UIVertex>>();

    protected override void Awake()
    {
        _Self = GetComponent<RectTransform>();
        _Canvas = GameObject.Find("Canvas").GetComponent<Canvas>();

        _StartHandler._OnMove = OnMoveStartHandler;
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
        Vector3[] corners = new Vector3[4];
        _Self.GetLocalCorners(corners);
        // Start and end are the midpoints of the left and right edges in local space.
        Vector3 s = (corners[0] + corners[1]) / 2f;
        Vector3 e = (corners[2] + corners[3]) / 2f;

        float length = (e - s).magnitude;
        Vector3 dir = (e - s).normalized;
        // Side vector across the line; each dash extends _LineWidth to either side of it.
        Vector3 norm = Vector3.Cross(dir.normalized, _Canvas.transform.forward).normalized;

        Vector3 sPos = s;
        Vector3 ePos = sPos + dir * _LineStep;

        float startDist = (sPos- s).magnitude;
        float endDist = (ePos - s).magnitude;
        // Emits whole dashes while one fits before e. The zero-direction check covers a zero-width
        // rect, where ePos would equal sPos and endDist would stay 0 <= 0, so the loop would never
        // end.
        while (endDist <= length && dir != Vector3.zero)
        {
            Vector3 pp1 = sPos + norm * _LineWidth;
            Vector3 pp2 = sPos - norm * _LineWidth;
            Vector3 pp3 = ePos + norm * _LineWidth;
            Vector3 pp4 = ePos - norm * _LineWidth;

            List<UIVertex> vs = new List<UIVertex>();
            UIVertex v1 = new UIVertex();
            v1.position = pp1;
            v1.color = color;
            vs.Add(v1);

            UIVertex v2 = new UIVertex();
            v2.position = pp2;
            v2.color = color;
            vs.Add(v2);

            UIVertex v3 = new UIVertex();
            // Order sPos+n, sPos-n, ePos-n, ePos+n walks the quad's perimeter so its two triangles
            // do not cross.
            v3.position = pp4;
            v3.color = color;
            vs.Add(v3);

            UIVertex v4 = new UIVertex();
            v4.position = pp3;
            v4.color = color;
            vs.Add(v4);

            _AllPos.Add(vs);

            // The next dash starts one gap past this one's end; with step 10 and offset 5, dashes
            // cover 0-10, 15-25, 30-40 and so on.
            sPos = ePos + dir * _LineOffset;
            ePos = sPos + dir * _LineStep;

            startDist = (sPos - s).magnitude;
            endDist = (ePos - s).magnitude;
        }

        // A leftover start short of e gets a shortened final dash; with length 35 the loop draws
        // 0-10 and 15-25, stops before 30-40, and this adds 30-35.
        if(startDist < length)
        {
            Vector3 pp1 = sPos + norm * _LineWidth;
            Vector3 pp2 = sPos - norm * _LineWidth;
            Vector3 pp3 = e + norm * _LineWidth;
            Vector3 pp4 = e - norm * _LineWidth;

            List<UIVertex> vs = new List<UIVertex>();
            UIVertex v1 = new UIVertex();
            v1.position = pp1;
            v1.color = color;
            vs.Add(v1);

            UIVertex v2 = new UIVertex();
            v2.position = pp2;
            v2.color = color;
            vs.Add(v2);

            UIVertex v3 = new UIVertex();
            v3.position = pp4;
            v3.color = color;
            vs.Add(v3);

            UIVertex v4 = new UIVertex();
            v4.position = pp3;
            v4.color = color;
            vs.Add(v4);

            _AllPos.Add(vs);
        }

        // Height is fixed to the stroke thickness plus a 20-unit margin.
        _Self.sizeDelta = new Vector2(_Self.sizeDelta.x, _LineWidth * 2f + 20);
        SetVerticesDirty();
    }

    /// <summary>
    /// Stretches the rect from the start handle to the end handle. The world-space gap divided by
    /// lossyScale gives the width in local units, and the angle against the canvas's right axis
    /// becomes the z rotation.
    /// </summary>
    private void OnMoveStartHandler()
    {
        Vector3 sWorldPos = _StartHandler.transform.position;
        Vector3 eWorldPos = _EndHandler.transform.position;
        Vector3 dir = eWorldPos - sWorldPos;
        dir.x = dir.x / _Self.lossyScale.x;
        dir.y = dir.y / _Self.lossyScale.y;
        dir.z = dir.z / _Self.lossyScale.z;

        float dis = dir.magnitude;
        float angle = DrawUtils.SignedAngleBetween(_Canvas.transform.right, dir.normalized, _Canvas.transform.up);

        _Self.position = sWorldPos;
        _Self.localPosition = new Vector3(_Self.localPosition.x, _Self.localPosition.y, 0);
        _Self.sizeDelta = new Vector2(dis, _Self.sizeDelta.y);
        _Self.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));

        Reflesh();
    }

    /// <summary>
    /// Works like OnMoveStartHandler but leaves the rect where it is, so the start point stays put
    /// and only the width and rotation change.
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

        _Self.localPosition = new Vector3(_Self.localPosition.x, _Self.localPosition.y, 0);
        _Self.sizeDelta = new Vector2(dis, _Self.sizeDelta.y);
        _Self.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));

        Reflesh();
    }
}
