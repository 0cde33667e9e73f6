/*
 * Draws a rectangle outline as four quads around its RectTransform's rect. Reflesh rebuilds the
 * quads from the current rect and width and marks the mesh dirty. OnPopulateMesh only emits them,
 * so changes show only after Reflesh runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// A drawn rectangle: the four sides of its rect, each a band of _LineWidth on either side of the edge.
[RequireComponent(typeof(CanvasRenderer))]
public class GraphRect : MaskableGraphic
{
    public float _LineWidth = 2;

    private List<UIVertex[]> _AllPos = new List<UIVertex[]>();

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
        for (int i = 0; i < _AllPos.Count; i++)
        {
            vh.AddUIVertexQuad(_AllPos[i]);
        }
    }

    public void Reflesh()
    {
        _AllPos.Clear();
        Rect r = rectTransform.rect;
        float w = _LineWidth;
        // For example, on a 100x50 rect centred at zero with width 2, the left band spans x from
        // -52 to -48 and y from -27 to 27.
        AddBand(r.xMin - w, r.yMin - w, r.xMin + w, r.yMax + w);
        AddBand(r.xMax - w, r.yMin - w, r.xMax + w, r.yMax + w);
        AddBand(r.xMin - w, r.yMax - w, r.xMax + w, r.yMax + w);
        AddBand(r.xMin - w, r.yMin - w, r.xMax + w, r.yMin + w);
        SetVerticesDirty();
    }

    private void AddBand(float x0, float y0, float x1, float y1)
    {
        Vector3[] corners = { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
        UIVertex[] quad = new UIVertex[4];
        for (int i = 0; i < 4; i++)
        {
            quad[i] = new UIVertex { position = corners[i], color = color };
        }
        _AllPos.Add(quad);
    }
}
