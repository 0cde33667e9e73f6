/*
 * Draws a dashed arrow on a UI rect that stays stretched between two drag handles. When a handle
 * moves, its callback resets this rect's width and z rotation from the two handle positions and
 * then calls Reflesh. Reflesh rebuilds _AllPos in local space along the rect's horizontal axis and
 * marks the vertices dirty. OnPopulateMesh then turns each four-vertex entry into one quad. Awake
 * must run before Reflesh or either callback, because it sets _Self and _Canvas.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasRenderer))]
public class GraphDotLineArrow : MaskableGraphic
{
    //设置属性
    public float _LineWidth = 2;
    /// <summary>
    /// Dash length along the line; _LineOffset is the gap between dashes, and _LineWidth is half
    /// the stroke thickness, since vertices sit at plus and minus it from the axis.
    /// </summary>
    public float _LineStep = 10;
    public float _LineOffset = 5;
    /// <summary>
    /// _ArrowWidth is the half-width of the head, and _ArrowLen is how far before the right edge
    /// the dashes stop and the head begins.
    /// </summary>
    public float _ArrowWidth = 10;
    public float _ArrowLen = 10;

    //任意要被绘制的顶点
    private List<List<UIVertex>> _AllPos = new List<List<UIVertex>>();

    private RectTransform _Self;
    private Canvas _Canvas;

    public GraphDragHandler _StartHandler;
    public GraphDragHandler _EndHandler;

    protected override void Awake()
    {
        _Self = GetComponent<RectTransform>();
        // Needs a scene object named exactly Canvas with a Canvas component; otherwise Find
        // returns null and this line throws.
        _Canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        // This is a plain assignment, so it replaces any callback already on the handler, and each
        // handle drives only the last graphic wired to it.
        _StartHandler._OnMove = new System.Action(OnMoveStartHandler);
        _EndHandler._OnMove = new System.Action(OnMoveEndHandler);
        Reflesh();
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
        for(int i = 0; i < _AllPos.Count; i++)
        {
            // Each entry holds four vertices in order, which AddUIVertexQuad joins as triangles
            // 0-1-2 and 2-3-0.
            vh.AddUIVertexQuad(_AllPos[i].ToArray());
        }
    }

    public void Reflesh()
    {
        _AllPos.Clear();
        Vector3[] corners = new Vector3[4];
        // Corners are filled as bottom-left, top-left, top-right, bottom-right, so pos0 and pos1
        // are the midpoints of the left and right edges.
        _Self.GetLocalCorners(corners);

        //起始点和终点
        Vector3 pos0 = (corners[0] + corners[1]) / 2;
        Vector3 pos1 = (corners[2] + corners[3]) / 2;
        //末尾点
        Vector3 tpos1 = pos1 - new Vector3(1, 0, 0) * _ArrowLen;

        //总长
        float allLen = (tpos1 - pos0).magnitude;

        //单位化 横轴
        Vector3 dirNor = (tpos1 - pos0).normalized;
        //单位化 竖轴
        Vector3 vNor = Vector3.Cross(dirNor.normalized, _Canvas.transform.forward).normalized;

        //启示点
        Vector3 start = pos0;
        //终止点
        Vector3 end = start + dirNor * _LineStep;

        //已用长度
        float usedLen = (start - pos0).magnitude;
        //当前长度
        float curLen = (end - pos0).magnitude;

        // Example: width 100, _ArrowLen 10, step 10 and gap 5 give allLen 90 and dashes over 0-10,
        // 15-25, 30-40, 45-55, 60-70 and 75-85. The next dash would end at 100, so the loop stops
        // with usedLen 90. The zero-direction check matters when the width equals _ArrowLen: start
        // would never advance and curLen would stay 0, so the loop would never end.
        while (curLen <= allLen && dirNor != Vector3.zero)
        {
            Vector3 starttop = start + vNor * _LineWidth;
            Vector3 startbottom = start - vNor * _LineWidth;
            Vector3 endtop = end + vNor * _LineWidth;
            Vector3 endbottom = end - vNor * _LineWidth;

            List<UIVertex> tempVertexs = new List<UIVertex>();

            UIVertex leftTop = new UIVertex();
            leftTop.position = starttop;
            leftTop.color = color;
            tempVertexs.Add(leftTop);

            UIVertex leftBottom = new UIVertex();
            leftBottom.position = startbottom;
            leftBottom.color = color;
            tempVertexs.Add(leftBottom);

            UIVertex rightBottom = new UIVertex();
            rightBottom.position = endbottom;
            rightBottom.color = color;
            tempVertexs.Add(rightBottom);

            UIVertex rightTop = new UIVertex();
            rightTop.position = endtop;
            rightTop.color = color;
            tempVertexs.Add(rightTop);
            _AllPos.Add(tempVertexs);

            // The next dash begins after a gap of _LineOffset; usedLen and curLen are distances
            // from pos0 along the axis.
            start = end + dirNor * _LineOffset;
            end = start + dirNor * _LineStep;

            usedLen = (start - pos0).magnitude;
            curLen = (end - pos0).magnitude;
        }

        //最后一点 以前的
        if (usedLen < allLen)
        {
            // This runs only when the last gap ends before tpos1, and it draws a shorter dash from
            // start to tpos1; with allLen 95 in the example above it adds 90-95.
            Vector3 starttop = start + vNor * _LineWidth;
            Vector3 startbottom = start - vNor * _LineWidth;
            Vector3 endtop = tpos1 + vNor * _LineWidth;
            Vector3 endbottom = tpos1 - vNor * _LineWidth;

            List<UIVertex> tempVertexs = new List<UIVertex>();

            UIVertex leftTop = new UIVertex();
            leftTop.position = starttop;
            leftTop.color = color;
            tempVertexs.Add(leftTop);

            UIVertex leftBottom = new UIVertex();
            leftBottom.position = startbottom;
            leftBottom.color = color;
            tempVertexs.Add(leftBottom);

            UIVertex rightBottom = new UIVertex();
            rightBottom.position = endbottom;
            rightBottom.color = color;
            tempVertexs.Add(rightBottom);

            UIVertex rightTop = new UIVertex();
            rightTop.position = endtop;
            rightTop.color = color;
            tempVertexs.Add(rightTop);
            _AllPos.Add(tempVertexs);
        }

        //构造箭头
        Vector2 arrowpos0 = tpos1 + vNor * _ArrowWidth;
        Vector2 arrowpos1 = tpos1 - vNor * _ArrowWidth;
        List<UIVertex> arrowVertexs = new List<UIVertex>();

        // The head quad's second vertex, tpos1, lies on the base between the two wide corners, so
        // triangles arrowTop-tpos1-pos1 and pos1-arrowBottom-arrowTop form one triangle pointing
        // at pos1.
        UIVertex arrowTop = new UIVertex();
        arrowTop.position = arrowpos0;
        arrowTop.color = color;
        arrowVertexs.Add(arrowTop);

        UIVertex arrowMid = new UIVertex();
        arrowMid.position = tpos1;
        arrowMid.color = color;
        arrowVertexs.Add(arrowMid);

        UIVertex arrowEnd = new UIVertex();
        arrowEnd.position = pos1;
        arrowEnd.color = color;
        arrowVertexs.Add(arrowEnd);

        UIVertex arrowBottom = new UIVertex();
        arrowBottom.position = arrowpos1;
        arrowBottom.color = color;
        arrowVertexs.Add(arrowBottom);
        _AllPos.Add(arrowVertexs);

        //变换真实尺寸
        _Self.sizeDelta = new Vector2(_Self.sizeDelta.x, Mathf.Max(_LineWidth * 2, _ArrowWidth * 2) + 20);
        // Marking the vertices dirty makes the canvas call OnPopulateMesh again with the new
        // _AllPos.
        SetVerticesDirty();
    }

    /// <summary>
    /// The world vector between the handles, divided per axis by lossyScale, becomes the width, and
    /// its angle from the canvas right axis becomes the z rotation.
    /// </summary>
    private void OnMoveStartHandler()
    {
        //左右端点
        Vector3 pos0 = _StartHandler.transform.position;
        Vector3 pos1 = _EndHandler.transform.position;

        Vector3 dir = pos1 - pos0;
        // Dividing by lossyScale turns world units into this rect's units: with scale 0.5, handles
        // 100 world units apart give width 200.
        dir.x = dir.x / _Self.lossyScale.x;
        dir.y = dir.y / _Self.lossyScale.y;
        dir.z = dir.z / _Self.lossyScale.z;

        //长度
        float len = dir.magnitude;
        //单位化
        //basic o-right
        Vector3 rt = _Canvas.transform.right;
        Vector3 dirNor = dir.normalized;
        Vector3 up = _Canvas.transform.up;
        //旋转角度
        float angle = DrawUtils.SignedAngleBetween(rt, dirNor, up);
        //设置
        _Self.position = pos0;
        // World position is set first, then local z is reset to 0 so the rect stays in the canvas
        // plane.
        _Self.localPosition = new Vector3(_Self.localPosition.x, _Self.localPosition.y, 0);
        _Self.sizeDelta = new Vector2(len, _Self.sizeDelta.y);
        _Self.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        //刷新
        Reflesh();
    }

    /// <summary>
    /// Works like OnMoveStartHandler but leaves the position as it is, so only the width and
    /// rotation follow the end handle.
    /// </summary>
    private void OnMoveEndHandler()
    {
        //左右端点
        Vector3 pos0 = _StartHandler.transform.position;
        Vector3 pos1 = _EndHandler.transform.position;
        Vector3 dir = pos1 - pos0;
        dir.x = dir.x / _Self.lossyScale.x;
        dir.y = dir.y / _Self.lossyScale.y;
        dir.z = dir.z / _Self.lossyScale.z;
        //长度
        float len = dir.magnitude;
        //单位化
        //basic o-right
        Vector3 rt = _Canvas.transform.right;
        Vector3 dirNor = dir.normalized;
        Vector3 up = _Canvas.transform.up;
        //旋转角度
        float angle = DrawUtils.SignedAngleBetween(rt, dirNor, up);
        //设置
        _Self.localPosition = new Vector3(_Self.localPosition.x, _Self.localPosition.y, 0);
        _Self.sizeDelta = new Vector2(len, _Self.sizeDelta.y);
        _Self.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        //刷新
        Reflesh();
    }
}
