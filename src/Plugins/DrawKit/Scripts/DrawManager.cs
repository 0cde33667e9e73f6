/*
 * Turns a mouse drag over this UI graphic into a drawn shape. While the button is held, it
 * rebuilds a preview mesh of quads. On release, it creates a separate, configured shape object on
 * the parent canvas. BeginDraw, or any OnClick* handler, picks a DrawType and enables Update.
 * Update stores the press point twice: in this rect's local space for the preview built by
 * DrawLine, DrawBezier or DrawRect, and in the canvas's local space for placement by the GenGraph*
 * methods. The Draw* methods append 4-vertex lists to _AllPos and mark vertices dirty, and
 * OnPopulateMesh replays those lists. Update therefore calls Clear before every redraw. The
 * preview switches to _DisableColor when the cursor leaves the rect, and a release outside the
 * rect creates nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The graphic's own mesh holds only the live preview. Finished shapes are separate instantiated
/// GameObjects, so emptying _AllPos or this mesh never touches them.
/// </summary>
[RequireComponent(typeof(CanvasRenderer))]
public class DrawManager : MaskableGraphic
{
    //A UI object to put colour on
    private RectTransform _Self;     //自身的RectTransform
    /// <summary>
    /// Found in Awake by searching this object and its parents. It is passed to every DrawUtils
    /// conversion and also becomes the parent of every generated shape.
    /// </summary>
    private Canvas _Canvas;          //寄生的Canvas
    /// <summary>
    /// Target space for _StartCanvasPos and for release points. These values are then assigned as
    /// localPosition of prefabs parented directly to this canvas, so both are measured in the same
    /// space.
    /// </summary>
    private RectTransform _CanvasRT; //寄生Canvas的RectTransform

    /// <summary>
    /// Gap left between consecutive preview segments in DrawLine, which are each _Step long. With 0
    /// the preview is one continuous strip; with 5 and a _Step of 10 it shows 10 units drawn, 5
    /// skipped.
    /// </summary>
    public float _Offset;


    /// <summary>
    /// Gate for the whole of Update, set by BeginDraw and cleared by EndDraw. While it is false, no
    /// mouse input is read at all.
    /// </summary>
    private bool _CanDraw = false;
    /// <summary>
    /// Set only by a press that lands inside this rect, and cleared on the release frame. A press
    /// outside leaves it unset, so holding and releasing afterwards do nothing.
    /// </summary>
    private bool _IsDrawing = false;
    /// <summary>
    /// Chooses both the preview shape drawn while the button is held and the prefab created on
    /// release. EndDraw sets it to DrawType.None, which neither switch in Update handles.
    /// </summary>
    private DrawType _DrawType;

    /// <summary>
    /// Each prefab below is instantiated under the canvas on release for its DrawType. Its matching
    /// Graph component (GraphLine, GraphDotLine and so on) is fetched with GetComponent and has the
    /// fields of this class copied onto it.
    /// </summary>
    [Space(20)]
    public GameObject _PrefabLine;                  //画线预制体
    [Space(20)]
    public GameObject _PrefabDotLine;               //画虚线预制体
    [Space(20)]
    public GameObject _PrefabArrow;                 //画箭头预制体
    [Space(20)]
    public GameObject _PrefabDotArrow;              //画虚线箭头预制体
    [Space(20)]
    public GameObject _PrefabBezier;                //画贝赛尔曲线预制体
    [Space(20)]
    public GameObject _PrefabDotBezier;             //画虚线贝赛尔曲线预制体
    [Space(20)]
    public GameObject _PrefabBezierArrow;           //画贝赛尔曲线箭头预制体
    [Space(20)]
    public GameObject _PrefabDotBezierArrow;        //画虚线贝赛尔曲线箭头预制体
    [Space(20)]
    public GameObject _PrefabRect;                  //画矩形预制体

    /// <summary>
    /// 画笔步距
    /// </summary>
    public float _Step = 10;

    /// <summary>
    /// 画笔宽度
    /// </summary>
    public float _Width = 1;

    /// <summary>
    /// 贝塞尔曲线控制点比例
    /// </summary>
    public float _ControlPointDelta = 0.3f;

    /// <summary>
    /// 禁用颜色
    /// </summary>
    public Color _DisableColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    /// <summary>
    /// 开始画点
    /// </summary>
    private List<List<UIVertex>> _AllPos = new List<List<UIVertex>>();

    /// <summary>
    /// 当前起始点
    /// </summary>
    private Vector2 _StartLocalPos = Vector2.zero;

    /// <summary>
    /// 当前起始点
    /// </summary>
    private Vector2 _StartCanvasPos = Vector2.zero;


    /// <summary>
    /// 线段颜色
    /// </summary>
    public Color _GraphColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    /// <summary>
    /// 直线
    /// </summary>
    public float _Line_LineWidth = 2;

    /// <summary>
    /// 虚线
    /// </summary>
    public float _DotLine_LineWidth = 2;
    /// <summary>
    /// Copied to GraphDotLine._LineStep and _LineOffset in GenGraphDotLine. The preview does not
    /// use them; it uses _Step and _Offset instead.
    /// </summary>
    public float _DotLine_Step = 10;
    public float _DotLine_Offset = 5;

    /// <summary>
    /// 箭头
    /// </summary>
    public float _Arrow_LineWidth = 2;
    /// <summary>
    /// Passed as _ArrowWidth and _ArrowLen to GraphLineArrow in GenGraphLineArrow. The line preview
    /// draws no head.
    /// </summary>
    public float _Arrow_HeadWidth = 10;
    public float _Arrow_HeadLen = 10;

    /// <summary>
    /// 虚线箭头
    /// </summary>
    public float _DotArrow_LineWidth = 2;
    /// <summary>
    /// Dash step, dash gap and head size, all handed to GraphDotLineArrow by GenGraphDotArrow.
    /// </summary>
    public float _DotArrow_LineStep = 10;
    public float _DotArrow_LineOffset = 5;
    public float _DotArrow_HeadWidth = 10;
    public float _DotArrow_HeadLen = 10;

    /// <summary>
    /// 贝塞尔曲线
    /// </summary>
    public float _Bezier_LineWidth = 2;

    /// <summary>
    /// 虚线贝塞尔曲线
    /// </summary>
    public float _DotBezier_LineWidth = 2;

    /// <summary>
    /// 贝塞尔曲线箭头
    /// </summary>
    public float _BezierArrow_LineWidth = 2;
    /// <summary>
    /// Arrow size copied to GraphBezierArrow by GenGraphBezierArrow.
    /// </summary>
    public float _BezierArrow_ArrowWidth = 10;
    public float _BezierArrow_ArrowLen = 10;

    /// <summary>
    /// 虚线贝塞尔曲线箭头
    /// </summary>
    public float _DotBezierArrow_LineWidth = 2;
    /// <summary>
    /// Arrow size copied to GraphDotBezierArrow by GenGraphDotBezierArrow.
    /// </summary>
    public float _DotBezierArrow_ArrowWidth = 10;
    public float _DotBezierArrow_ArrowLen = 10;

    /// <summary>
    /// 矩形
    /// </summary>
    public float _Rect_LineWidth = 2;


    /// <summary>
    /// Caches the references used by every later conversion and instantiation. GetComponentInParent
    /// returns null when no Canvas is above this object, and the _Canvas.transform access on the
    /// next line would then throw a NullReferenceException.
    /// </summary>
    protected override void Awake()
    {
        _Self = GetComponent<RectTransform>();                                  //取得自身的RectTransform
        _Canvas = GetComponentInParent<Canvas>();                               //获取寄生的Canvas
        _CanvasRT = _Canvas.transform as RectTransform;                         //获取寄生Canvas的RectTransform
    }


    /// <summary>
    /// Runs a three-stage cycle each frame: a press inside the rect starts a drag, a held button
    /// redraws the preview, and the release clears the preview and may create a shape.
    /// GetMouseButtonDown and GetMouseButton are both true on the press frame, so a preview is
    /// attempted in that same frame.
    /// </summary>
    private void Update()
    {
        if (!_CanDraw)
        {
            return;
        }


        //记录开始的Pos
        if (Input.GetMouseButtonDown(0) && DrawUtils.IsInRectRangle(Input.mousePosition, _Self, _Canvas))
        {
            // The same screen point is converted twice. The local-space copy positions preview
            // quads inside this graphic's mesh. The canvas-space copy positions the prefab placed
            // later, which lives under the canvas rather than under this object.
            _StartLocalPos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _Self, _Canvas);
            _StartCanvasPos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _CanvasRT, _Canvas);
            _IsDrawing = true;
        }

        // Also stops here after a press outside the rect, so the held and release branches below
        // only run for drags that began inside.
        if (!_IsDrawing)
        {
            return;
        }

        //绘制
        if (Input.GetMouseButton(0))
        {
            // Every branch clears first because the Draw* methods append to _AllPos; without
            // Clear, each frame's preview would pile onto the last. The cursor is converted even
            // when it is outside the rect, so the preview keeps following it and only its colour
            // changes to _DisableColor.
            switch (_DrawType)
            {
                case DrawType.GraphLine:
                    if (DrawUtils.IsInRectRangle(Input.mousePosition, _Self, _Canvas))
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _Self, _Canvas);
                        Clear();
                        DrawLine(_StartLocalPos, end_pos);
                    }
                    else
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _Self, _Canvas);
                        Clear();
                        DrawLine(_StartLocalPos, end_pos, _DisableColor);
                    }
                    break;

                // Dashed and arrow variants use the same DrawLine preview as the plain line. The
                // dashes from _DotLine_* and the arrow head exist only in the prefab created on
                // release.
                case DrawType.GraphDotLine:
                    if (DrawUtils.IsInRectRangle(Input.mousePosition, _Self, _Canvas))
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _Self, _Canvas);
                        Clear();
                        DrawLine(_StartLocalPos, end_pos);
                    }
                    else
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _Self, _Canvas);
                        Clear();
                        DrawLine(_StartLocalPos, end_pos, _DisableColor);
                    }
                    break;

                case DrawType.GraphLineArrow:
                    if (DrawUtils.IsInRectRangle(Input.mousePosition, _Self, _Canvas))
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _Self, _Canvas);
                        Clear();
                        DrawLine(_StartLocalPos, end_pos);
                    }
                    else
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _Self, _Canvas);
                        Clear();
                        DrawLine(_StartLocalPos, end_pos, _DisableColor);
                    }
                    break;

                case DrawType.GraphDotLineArrow:
                    if (DrawUtils.IsInRectRangle(Input.mousePosition, _Self, _Canvas))
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _Self, _Canvas);
                        Clear();
                        DrawLine(_StartLocalPos, end_pos);
                    }
                    else
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _Self, _Canvas);
                        Clear();
                        DrawLine(_StartLocalPos, end_pos, _DisableColor);
                    }
                    break;

                // The four Bezier variants all preview through DrawBezier. Any dash or head again
                // appears only in the created prefab.
                case DrawType.GraphBezier:
                    if (DrawUtils.IsInRectRangle(Input.mousePosition, _Self, _Canvas))
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _Self, _Canvas);
                        Clear();
                        DrawBezier(_StartLocalPos, end_pos);
                    }
                    else
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _Self, _Canvas);
                        Clear();
                        DrawBezier(_StartLocalPos, end_pos, _DisableColor);
                    }
                    break;

                case DrawType.GraphDotBezier:
                    if (DrawUtils.IsInRectRangle(Input.mousePosition, _Self, _Canvas))
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _Self, _Canvas);
                        Clear();
                        DrawBezier(_StartLocalPos, end_pos);
                    }
                    else
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _Self, _Canvas);
                        Clear();
                        DrawBezier(_StartLocalPos, end_pos, _DisableColor);
                    }
                    break;

                case DrawType.GraphBezierArrow:
                    if (DrawUtils.IsInRectRangle(Input.mousePosition, _Self, _Canvas))
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _Self, _Canvas);
                        Clear();
                        DrawBezier(_StartLocalPos, end_pos);
                    }
                    else
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _Self, _Canvas);
                        Clear();
                        DrawBezier(_StartLocalPos, end_pos, _DisableColor);
                    }
                    break;

                case DrawType.GraphDotBezierArrow:
                    if (DrawUtils.IsInRectRangle(Input.mousePosition, _Self, _Canvas))
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _Self, _Canvas);
                        Clear();
                        DrawBezier(_StartLocalPos, end_pos);
                    }
                    else
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _Self, _Canvas);
                        Clear();
                        DrawBezier(_StartLocalPos, end_pos, _DisableColor);
                    }
                    break;

                // On the press frame start equals end. DrawLine and DrawBezier return early for
                // that, but DrawRect has no such check and draws a small square.
                case DrawType.GraphRect:
                    if (DrawUtils.IsInRectRangle(Input.mousePosition, _Self, _Canvas))
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _Self, _Canvas);
                        Clear();
                        DrawRect(_StartLocalPos, end_pos);
                    }
                    else
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _Self, _Canvas);
                        Clear();
                        DrawRect(_StartLocalPos, end_pos, _DisableColor);
                    }
                    break;
            }
        }


        //创建
        if (Input.GetMouseButtonUp(0))
        {
            // Release stage. Whatever happens, the preview is emptied and _IsDrawing is reset
            // below.
            switch (_DrawType)
            {
                case DrawType.GraphLine:
                    // SetVerticesDirty is needed here because no Draw* call follows to mark the
                    // mesh dirty. Without it, the last preview would stay on screen after Clear.
                    Clear();
                    SetVerticesDirty();
                    // A release outside this rect discards the drag: the preview is gone and no
                    // prefab is instantiated.
                    if (DrawUtils.IsInRectRangle(Input.mousePosition, _Self, _Canvas))
                    {
                        // The end point is converted against _CanvasRT so it shares a space with
                        // _StartCanvasPos; the local preview coordinates would place the prefab
                        // wrongly.
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _CanvasRT, _Canvas);
                        GenGraphLine(_StartCanvasPos, end_pos);
                    }
                    break;

                case DrawType.GraphDotLine:
                    Clear();
                    SetVerticesDirty();
                    if (DrawUtils.IsInRectRangle(Input.mousePosition, _Self, _Canvas))
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _CanvasRT, _Canvas);
                        GenGraphDotLine(_StartCanvasPos, end_pos);
                    }
                    break;

                case DrawType.GraphLineArrow:
                    Clear();
                    SetVerticesDirty();
                    if (DrawUtils.IsInRectRangle(Input.mousePosition, _Self, _Canvas))
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _CanvasRT, _Canvas);
                        GenGraphLineArrow(_StartCanvasPos, end_pos);
                    }
                    break;

                case DrawType.GraphDotLineArrow:
                    Clear();
                    SetVerticesDirty();
                    if (DrawUtils.IsInRectRangle(Input.mousePosition, _Self, _Canvas))
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _CanvasRT, _Canvas);
                        GenGraphDotArrow(_StartCanvasPos, end_pos);
                    }
                    break;

                case DrawType.GraphBezier:
                    Clear();
                    SetVerticesDirty();
                    if (DrawUtils.IsInRectRangle(Input.mousePosition, _Self, _Canvas))
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _CanvasRT, _Canvas);
                        GenGraphBezier(_StartCanvasPos, end_pos);
                    }
                    break;

                case DrawType.GraphDotBezier:
                    Clear();
                    SetVerticesDirty();
                    if (DrawUtils.IsInRectRangle(Input.mousePosition, _Self, _Canvas))
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _CanvasRT, _Canvas);
                        GenGraphDotBezier(_StartCanvasPos, end_pos);
                    }
                    break;

                case DrawType.GraphBezierArrow:
                    Clear();
                    SetVerticesDirty();
                    if (DrawUtils.IsInRectRangle(Input.mousePosition, _Self, _Canvas))
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _CanvasRT, _Canvas);
                        GenGraphBezierArrow(_StartCanvasPos, end_pos);
                    }
                    break;

                case DrawType.GraphDotBezierArrow:
                    Clear();
                    SetVerticesDirty();
                    if (DrawUtils.IsInRectRangle(Input.mousePosition, _Self, _Canvas))
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _CanvasRT, _Canvas);
                        GenGraphDotBezierArrow(_StartCanvasPos, end_pos);
                    }
                    break;

                case DrawType.GraphRect:
                    Clear();
                    SetVerticesDirty();
                    if (DrawUtils.IsInRectRangle(Input.mousePosition, _Self, _Canvas))
                    {
                        Vector2 end_pos = DrawUtils.ScreenPosToLocalPos(Input.mousePosition, _CanvasRT, _Canvas);
                        GenGraphRect(_StartCanvasPos, end_pos);
                    }
                    break;
            }

            // Reset for every type, including DrawType.None where no case runs, so the next press
            // inside the rect starts a fresh drag.
            _IsDrawing = false;
        }
    }


    /// <summary>
    /// 清除画线
    /// </summary>
    public void Clear()
    {
        // Only empties the stored quads. The visible mesh changes when SetVerticesDirty is next
        // called, which the Draw* methods and the release branch of Update do.
        _AllPos.Clear();
    }

    /// <summary>
    /// 画线
    /// </summary>
    public void DrawLine(Vector3 start, Vector3 end)
    {
        // A zero-length drag has no direction to normalize, so nothing is added. This happens on
        // the press frame, when both points are the same.
        if (start == end)
        {
            return;
        }

        Vector3 direction = (end - start).normalized;
        // Crossing an in-plane direction with Vector3.forward gives its perpendicular in the XY
        // plane; for example, direction (1,0,0) gives (0,-1,0). Offsetting by plus and minus
        // _Width along it makes each quad 2*_Width thick, centred on the line.
        Vector3 direction_v = Vector3.Cross(direction.normalized, Vector3.forward).normalized;
        float disance = (end - start).magnitude;

        Vector3 step_start_pos = start;
        Vector3 step_end_pos = step_start_pos + direction * _Step;
        // These are the distances from start to the current segment's start and end. The loop
        // below compares them with the full length to decide whether another whole segment fits.
        float step_disance_start2curr = (step_start_pos - start).magnitude;
        float step_disance_start2next = (step_end_pos - start).magnitude;

        // Emits whole segments while their end does not pass the line end. Example: length 25,
        // _Step 10, _Offset 5. Segments run 0-10, then 15-25 (25 <= 25 still passes), then the
        // next start of 30 exits the loop.
        while (step_disance_start2next <= disance)
        {
            Vector3 _0 = step_start_pos + direction_v * _Width;
            Vector3 _1 = step_start_pos - direction_v * _Width;
            Vector3 _2 = step_end_pos + direction_v * _Width;
            Vector3 _3 = step_end_pos - direction_v * _Width;

            // Vertices go in the order _0, _1, _3, _2: start+perp, start-perp, end-perp, end+perp.
            // This walks around the quad's edge, as AddUIVertexQuad needs to form two triangles
            // rather than a crossed shape.
            List<UIVertex> vertexs = new List<UIVertex>();

            UIVertex vert = new UIVertex();
            vert.position = _0;
            vert.color = color;
            vertexs.Add(vert);

            vert = new UIVertex();
            vert.position = _1;
            vert.color = color;
            vertexs.Add(vert);

            vert = new UIVertex();
            vert.position = _3;
            vert.color = color;
            vertexs.Add(vert);

            vert = new UIVertex();
            vert.position = _2;
            vert.color = color;
            vertexs.Add(vert);

            _AllPos.Add(vertexs);

            // Each pass advances by _Step + _Offset along the direction, skipping the gap before
            // the next segment begins.
            step_start_pos = step_end_pos + direction * _Offset;
            step_end_pos = step_start_pos + direction * _Step;
            step_disance_start2curr = (step_start_pos - start).magnitude;
            step_disance_start2next = (step_end_pos - start).magnitude;
        }

        // Fills a shortened last segment when the next start still lies before the end. Example:
        // length 25, _Step 10, _Offset 0. The loop makes 0-10 and 10-20, then stops at 20-30, so
        // this block adds 20-25. With _Offset 5, the next start is 30, which is beyond 25, so
        // nothing is added.
        if (step_disance_start2curr < disance)
        {
            Vector3 _0 = step_start_pos + direction_v * _Width;
            Vector3 _1 = step_start_pos - direction_v * _Width;
            Vector3 _2 = end + direction_v * _Width;
            Vector3 _3 = end - direction_v * _Width;

            List<UIVertex> vertexs = new List<UIVertex>();

            UIVertex vert = new UIVertex();
            vert.position = _0;
            vert.color = color;
            vertexs.Add(vert);

            vert = new UIVertex();
            vert.position = _1;
            vert.color = color;
            vertexs.Add(vert);

            vert = new UIVertex();
            vert.position = _3;
            vert.color = color;
            vertexs.Add(vert);

            vert = new UIVertex();
            vert.position = _2;
            vert.color = color;
            vertexs.Add(vert);

            _AllPos.Add(vertexs);
        }

        // Makes the UI system call OnPopulateMesh, which rebuilds the mesh from _AllPos.
        SetVerticesDirty();
    }

    /// <summary>
    /// 画线
    /// </summary>
    public void DrawLine(Vector3 start, Vector3 end, Color disable_color)
    {
        // Same segment geometry as the overload above, but every vertex takes disable_color
        // instead of this Graphic's color. Update uses it while the cursor is outside the rect.
        if (start == end)
        {
            return;
        }

        Vector3 direction = (end - start).normalized;
        Vector3 direction_v = Vector3.Cross(direction.normalized, Vector3.forward).normalized;
        float disance = (end - start).magnitude;

        Vector3 step_start_pos = start;
        Vector3 step_end_pos = step_start_pos + direction * _Step;
        float step_disance_start2curr = (step_start_pos - start).magnitude;
        float step_disance_start2next = (step_end_pos - start).magnitude;

        while (step_disance_start2next <= disance)
        {
            Vector3 _0 = step_start_pos + direction_v * _Width;
            Vector3 _1 = step_start_pos - direction_v * _Width;
            Vector3 _2 = step_end_pos + direction_v * _Width;
            Vector3 _3 = step_end_pos - direction_v * _Width;

            List<UIVertex> vertexs = new List<UIVertex>();

            UIVertex vert = new UIVertex();
            vert.position = _0;
            vert.color = disable_color;
            vertexs.Add(vert);

            vert = new UIVertex();
            vert.position = _1;
            vert.color = disable_color;
            vertexs.Add(vert);

            vert = new UIVertex();
            vert.position = _3;
            vert.color = disable_color;
            vertexs.Add(vert);

            vert = new UIVertex();
            vert.position = _2;
            vert.color = disable_color;
            vertexs.Add(vert);

            _AllPos.Add(vertexs);

            step_start_pos = step_end_pos + direction * _Offset;
            step_end_pos = step_start_pos + direction * _Step;
            step_disance_start2curr = (step_start_pos - start).magnitude;
            step_disance_start2next = (step_end_pos - start).magnitude;
        }

        if (step_disance_start2curr < disance)
        {
            Vector3 _0 = step_start_pos + direction_v * _Width;
            Vector3 _1 = step_start_pos - direction_v * _Width;
            Vector3 _2 = end + direction_v * _Width;
            Vector3 _3 = end - direction_v * _Width;

            List<UIVertex> vertexs = new List<UIVertex>();

            UIVertex vert = new UIVertex();
            vert.position = _0;
            vert.color = disable_color;
            vertexs.Add(vert);

            vert = new UIVertex();
            vert.position = _1;
            vert.color = disable_color;
            vertexs.Add(vert);

            vert = new UIVertex();
            vert.position = _3;
            vert.color = disable_color;
            vertexs.Add(vert);

            vert = new UIVertex();
            vert.position = _2;
            vert.color = disable_color;
            vertexs.Add(vert);

            _AllPos.Add(vertexs);
        }

        SetVerticesDirty();
    }

    /// <summary>
    /// 画贝塞尔曲线
    /// </summary>
    public void DrawBezier(Vector3 start, Vector3 end)
    {
        // Coincident points give no direction or length, so no curve is built.
        if (start == end)
        {
            return;
        }

        Vector3 start_pos = start;
        Vector3 end_pos = end;
        float length = (end_pos - start_pos).magnitude;
        Vector3 direction_l = (end_pos - start_pos).normalized;
        Vector3 direction_v = Vector3.Cross(direction_l.normalized, Vector3.forward).normalized;
        // The two control points sit on opposite sides of the chord, which bends the curve into an
        // S shape. Example: length 100 with _ControlPointDelta 0.3. cp1 is 30 units along from
        // start and 30 units to the -perp side; cp2 is 30 units back from end and 30 units to the
        // +perp side.
        Vector3 control_point1 = start_pos + direction_l * length * _ControlPointDelta - direction_v * length * _ControlPointDelta;
        Vector3 control_point2 = end_pos - direction_l * length * _ControlPointDelta + direction_v * length * _ControlPointDelta;

        Vector3 curr_pos = start;
        // The loop runs floor(length) times, with t = i/length. A length of 100.5 gives 100 quads,
        // the last at t of about 0.995, so the curve stops just short of end. A length under 1
        // gives no quads.
        for (int i = 1; i <= length; i++)
        {
            float t = i / length;
            // This is the cubic Bezier polynomial in Bernstein form over start, the two control
            // points and end.
            Vector3 b = start_pos * (1 - t) * (1 - t) * (1 - t) + 3 * control_point1 * t * (1 - t) * (1 - t) + 3 * control_point2 * t * t * (1 - t) + end_pos * t * t * t;
            // The perpendicular is recomputed from each short chord, curr_pos to b, so every quad
            // follows the local direction of the curve.
            direction_l = (b - curr_pos).normalized;
            direction_v = Vector3.Cross(direction_l.normalized, Vector3.forward).normalized;
            // The order is _0 curr+perp, _1 curr-perp, _2 b-perp, _3 b+perp: a loop around the
            // quad, as AddUIVertexQuad needs.
            Vector3 _0 = curr_pos + direction_v * _Width;
            Vector3 _1 = curr_pos - direction_v * _Width;
            Vector3 _2 = b - direction_v * _Width;
            Vector3 _3 = b + direction_v * _Width;

            List<UIVertex> vertexs = new List<UIVertex>();

            UIVertex vert = new UIVertex();
            vert.position = _0;
            vert.color = color;
            vertexs.Add(vert);

            vert = new UIVertex();
            vert.position = _1;
            vert.color = color;
            vertexs.Add(vert);

            vert = new UIVertex();
            vert.position = _2;
            vert.color = color;
            vertexs.Add(vert);

            vert = new UIVertex();
            vert.position = _3;
            vert.color = color;
            vertexs.Add(vert);

            _AllPos.Add(vertexs);

            // Chains the segments, so each quad starts where the previous one ended.
            curr_pos = b;
        }

        // Keeps the width of this graphic's own RectTransform and sets its height to twice the
        // control-point offset. With length 100 and delta 0.3, the height becomes 60.
        _Self.sizeDelta = new Vector2(_Self.sizeDelta.x, length * _ControlPointDelta * 2);
        SetVerticesDirty();
    }

    /// <summary>
    /// 画贝塞尔曲线
    /// </summary>
    public void DrawBezier(Vector3 start, Vector3 end, Color disable_color)
    {
        // Same curve and quads as the overload above, coloured with disable_color for a cursor
        // outside the rect.
        if (start == end)
        {
            return;
        }

        Vector3 start_pos = start;
        Vector3 end_pos = end;
        float length = (end_pos - start_pos).magnitude;
        Vector3 direction_l = (end_pos - start_pos).normalized;
        Vector3 direction_v = Vector3.Cross(direction_l.normalized, Vector3.forward).normalized;
        Vector3 control_point1 = start_pos + direction_l * length * _ControlPointDelta - direction_v * length * _ControlPointDelta;
        Vector3 control_point2 = end_pos - direction_l * length * _ControlPointDelta + direction_v * length * _ControlPointDelta;

        Vector3 curr_pos = start;
        for (int i = 1; i <= length; i++)
        {
            float t = i / length;
            Vector3 b = start_pos * (1 - t) * (1 - t) * (1 - t) + 3 * control_point1 * t * (1 - t) * (1 - t) + 3 * control_point2 * t * t * (1 - t) + end_pos * t * t * t;
            direction_l = (b - curr_pos).normalized;
            direction_v = Vector3.Cross(direction_l.normalized, Vector3.forward).normalized;
            Vector3 _0 = curr_pos + direction_v * _Width;
            Vector3 _1 = curr_pos - direction_v * _Width;
            Vector3 _2 = b - direction_v * _Width;
            Vector3 _3 = b + direction_v * _Width;

            List<UIVertex> vertexs = new List<UIVertex>();

            UIVertex vert = new UIVertex();
            vert.position = _0;
            vert.color = disable_color;
            vertexs.Add(vert);

            vert = new UIVertex();
            vert.position = _1;
            vert.color = disable_color;
            vertexs.Add(vert);

            vert = new UIVertex();
            vert.position = _2;
            vert.color = disable_color;
            vertexs.Add(vert);

            vert = new UIVertex();
            vert.position = _3;
            vert.color = disable_color;
            vertexs.Add(vert);

            _AllPos.Add(vertexs);

            curr_pos = b;
        }

        _Self.sizeDelta = new Vector2(_Self.sizeDelta.x, length * _ControlPointDelta * 2);
        SetVerticesDirty();
    }

    /// <summary>
    /// 画矩形
    /// </summary>
    public void DrawRect(Vector3 start, Vector3 end)
    {
        // Sorting the corners makes any drag direction produce the same rectangle. For example,
        // start (30,20) and end (10,40) give x 10..30 and y 20..40.
        float min_x = Mathf.Min(start.x, end.x);
        float max_x = Mathf.Max(start.x, end.x);
        float min_y = Mathf.Min(start.y, end.y);
        float max_y = Mathf.Max(start.y, end.y);

        Vector3[] _points = new Vector3[4];
        // The corners are stored in the order (min_x,min_y), (min_x,max_y), (max_x,max_y),
        // (max_x,min_y), and the edges below walk them in that order.
        _points[0] = new Vector3(min_x, min_y);
        _points[1] = new Vector3(min_x, max_y);
        _points[2] = new Vector3(max_x, max_y);
        _points[3] = new Vector3(max_x, min_y);

        Vector3 face_normal = new Vector3(0, 0, 1);

        // Each edge is extended by _Width past both of its corners, so neighbouring edges overlap
        // and fill the corners. In the example with _Width 1, the left edge runs y 19..41 and
        // spans x 9..11.
        Vector3 start_pos1 = new Vector3(_points[0].x, _points[0].y - _Width);
        Vector3 end_pos1 = new Vector3(_points[1].x, _points[1].y + _Width);
        Vector3 direction_l = (end_pos1 - start_pos1).normalized;
        // For this edge, direction (0,1,0) crossed with (0,0,1) is (1,0,0). The quad therefore
        // widens along x, keeping the 2*_Width stroke centred on the edge.
        Vector3 direction_v = Vector3.Cross(direction_l.normalized, face_normal).normalized;
        Vector3 _ = start_pos1 + direction_v * _Width;
        Vector3 _0 = start_pos1 - direction_v * _Width;
        Vector3 _1 = end_pos1 - direction_v * _Width;
        Vector3 _2 = end_pos1 + direction_v * _Width;

        List<UIVertex> vertexs1 = new List<UIVertex>();

        UIVertex vert = new UIVertex();
        vert.position = _;
        vert.color = color;
        vertexs1.Add(vert);

        vert = new UIVertex();
        vert.position = _0;
        vert.color = color;
        vertexs1.Add(vert);

        vert = new UIVertex();
        vert.position = _1;
        vert.color = color;
        vertexs1.Add(vert);

        vert = new UIVertex();
        vert.position = _2;
        vert.color = color;
        vertexs1.Add(vert);

        _AllPos.Add(vertexs1);

        // Top edge, from left to right, extended in x by _Width at both ends.
        Vector3 start_pos2 = new Vector3(_points[1].x - _Width, _points[1].y);
        Vector3 end_pos2 = new Vector3(_points[2].x + _Width, _points[2].y);
        direction_l = (end_pos2 - start_pos2).normalized;
        direction_v = Vector3.Cross(direction_l.normalized, face_normal).normalized;
        Vector3 _3 = start_pos2 + direction_v * _Width;
        Vector3 _4 = start_pos2 - direction_v * _Width;
        Vector3 _5 = end_pos2 - direction_v * _Width;
        Vector3 _6 = end_pos2 + direction_v * _Width;

        List<UIVertex> vertexs2 = new List<UIVertex>();

        vert = new UIVertex();
        vert.position = _3;
        vert.color = color;
        vertexs2.Add(vert);

        vert = new UIVertex();
        vert.position = _4;
        vert.color = color;
        vertexs2.Add(vert);

        vert = new UIVertex();
        vert.position = _5;
        vert.color = color;
        vertexs2.Add(vert);

        vert = new UIVertex();
        vert.position = _6;
        vert.color = color;
        vertexs2.Add(vert);

        _AllPos.Add(vertexs2);

        // Right edge, walked downward from the top-right corner, with the same extension past both
        // ends.
        Vector3 start_pos3 = new Vector3(_points[2].x, _points[2].y + _Width);
        Vector3 end_pos3 = new Vector3(_points[3].x, _points[3].y - _Width);
        direction_l = (end_pos3 - start_pos3).normalized;
        direction_v = Vector3.Cross(direction_l.normalized, face_normal).normalized;
        Vector3 _7 = start_pos3 + direction_v * _Width;
        Vector3 _8 = start_pos3 - direction_v * _Width;
        Vector3 _9 = end_pos3 - direction_v * _Width;
        Vector3 _10 = end_pos3 + direction_v * _Width;

        List<UIVertex> vertexs3 = new List<UIVertex>();

        vert = new UIVertex();
        vert.position = _7;
        vert.color = color;
        vertexs3.Add(vert);

        vert = new UIVertex();
        vert.position = _8;
        vert.color = color;
        vertexs3.Add(vert);

        vert = new UIVertex();
        vert.position = _9;
        vert.color = color;
        vertexs3.Add(vert);

        vert = new UIVertex();
        vert.position = _10;
        vert.color = color;
        vertexs3.Add(vert);

        _AllPos.Add(vertexs3);


        // Bottom edge, walked back from right to left to close the outline.
        Vector3 start_pos4 = new Vector3(_points[3].x + _Width, _points[3].y);
        Vector3 end_pos4 = new Vector3(_points[0].x - _Width, _points[0].y);
        direction_l = (end_pos4 - start_pos4).normalized;
        direction_v = Vector3.Cross(direction_l.normalized, face_normal).normalized;
        Vector3 _11 = start_pos4 + direction_v * _Width;
        Vector3 _12 = start_pos4 - direction_v * _Width;
        Vector3 _13 = end_pos4 - direction_v * _Width;
        Vector3 _14 = end_pos4 + direction_v * _Width;

        List<UIVertex> vertexs4 = new List<UIVertex>();

        vert = new UIVertex();
        vert.position = _11;
        vert.color = color;
        vertexs4.Add(vert);

        vert = new UIVertex();
        vert.position = _12;
        vert.color = color;
        vertexs4.Add(vert);

        vert = new UIVertex();
        vert.position = _13;
        vert.color = color;
        vertexs4.Add(vert);

        vert = new UIVertex();
        vert.position = _14;
        vert.color = color;
        vertexs4.Add(vert);

        _AllPos.Add(vertexs4);

        // Sets the height of this graphic's rect to the drag's vertical extent and keeps its
        // width. The example above gives 20.
        float min_height = Mathf.Min(_points[0].y, _points[1].y, _points[2].y, _points[3].y);
        float max_height = Mathf.Max(_points[0].y, _points[1].y, _points[2].y, _points[3].y);
        _Self.sizeDelta = new Vector2(_Self.sizeDelta.x, max_height - min_height);
        SetVerticesDirty();
    }

    /// <summary>
    /// 画矩形
    /// </summary>
    public void DrawRect(Vector3 start, Vector3 end, Color disable_color)
    {
        // Same four edge quads as the overload above, coloured with disable_color. With start
        // equal to end, each edge still spans 2*_Width, so a 2*_Width square is drawn.
        float min_x = Mathf.Min(start.x, end.x);
        float max_x = Mathf.Max(start.x, end.x);
        float min_y = Mathf.Min(start.y, end.y);
        float max_y = Mathf.Max(start.y, end.y);

        Vector3[] _points = new Vector3[4];
        _points[0] = new Vector3(min_x, min_y);
        _points[1] = new Vector3(min_x, max_y);
        _points[2] = new Vector3(max_x, max_y);
        _points[3] = new Vector3(max_x, min_y);

        Vector3 face_normal = new Vector3(0, 0, 1);

        Vector3 start_pos1 = new Vector3(_points[0].x, _points[0].y - _Width);
        Vector3 end_pos1 = new Vector3(_points[1].x, _points[1].y + _Width);
        Vector3 direction_l = (end_pos1 - start_pos1).normalized;
        Vector3 direction_v = Vector3.Cross(direction_l.normalized, face_normal).normalized;
        Vector3 _ = start_pos1 + direction_v * _Width;
        Vector3 _0 = start_pos1 - direction_v * _Width;
        Vector3 _1 = end_pos1 - direction_v * _Width;
        Vector3 _2 = end_pos1 + direction_v * _Width;

        List<UIVertex> vertexs1 = new List<UIVertex>();

        UIVertex vert = new UIVertex();
        vert.position = _;
        vert.color = disable_color;
        vertexs1.Add(vert);

        vert = new UIVertex();
        vert.position = _0;
        vert.color = disable_color;
        vertexs1.Add(vert);

        vert = new UIVertex();
        vert.position = _1;
        vert.color = disable_color;
        vertexs1.Add(vert);

        vert = new UIVertex();
        vert.position = _2;
        vert.color = disable_color;
        vertexs1.Add(vert);

        _AllPos.Add(vertexs1);

        Vector3 start_pos2 = new Vector3(_points[1].x - _Width, _points[1].y);
        Vector3 end_pos2 = new Vector3(_points[2].x + _Width, _points[2].y);
        direction_l = (end_pos2 - start_pos2).normalized;
        direction_v = Vector3.Cross(direction_l.normalized, face_normal).normalized;
        Vector3 _3 = start_pos2 + direction_v * _Width;
        Vector3 _4 = start_pos2 - direction_v * _Width;
        Vector3 _5 = end_pos2 - direction_v * _Width;
        Vector3 _6 = end_pos2 + direction_v * _Width;

        List<UIVertex> vertexs2 = new List<UIVertex>();

        vert = new UIVertex();
        vert.position = _3;
        vert.color = disable_color;
        vertexs2.Add(vert);

        vert = new UIVertex();
        vert.position = _4;
        vert.color = disable_color;
        vertexs2.Add(vert);

        vert = new UIVertex();
        vert.position = _5;
        vert.color = disable_color;
        vertexs2.Add(vert);

        vert = new UIVertex();
        vert.position = _6;
        vert.color = disable_color;
        vertexs2.Add(vert);

        _AllPos.Add(vertexs2);

        Vector3 start_pos3 = new Vector3(_points[2].x, _points[2].y + _Width);
        Vector3 end_pos3 = new Vector3(_points[3].x, _points[3].y - _Width);
        direction_l = (end_pos3 - start_pos3).normalized;
        direction_v = Vector3.Cross(direction_l.normalized, face_normal).normalized;
        Vector3 _7 = start_pos3 + direction_v * _Width;
        Vector3 _8 = start_pos3 - direction_v * _Width;
        Vector3 _9 = end_pos3 - direction_v * _Width;
        Vector3 _10 = end_pos3 + direction_v * _Width;

        List<UIVertex> vertexs3 = new List<UIVertex>();

        vert = new UIVertex();
        vert.position = _7;
        vert.color = disable_color;
        vertexs3.Add(vert);

        vert = new UIVertex();
        vert.position = _8;
        vert.color = disable_color;
        vertexs3.Add(vert);

        vert = new UIVertex();
        vert.position = _9;
        vert.color = disable_color;
        vertexs3.Add(vert);

        vert = new UIVertex();
        vert.position = _10;
        vert.color = disable_color;
        vertexs3.Add(vert);

        _AllPos.Add(vertexs3);


        Vector3 start_pos4 = new Vector3(_points[3].x + _Width, _points[3].y);
        Vector3 end_pos4 = new Vector3(_points[0].x - _Width, _points[0].y);
        direction_l = (end_pos4 - start_pos4).normalized;
        direction_v = Vector3.Cross(direction_l.normalized, face_normal).normalized;
        Vector3 _11 = start_pos4 + direction_v * _Width;
        Vector3 _12 = start_pos4 - direction_v * _Width;
        Vector3 _13 = end_pos4 - direction_v * _Width;
        Vector3 _14 = end_pos4 + direction_v * _Width;

        List<UIVertex> vertexs4 = new List<UIVertex>();

        vert = new UIVertex();
        vert.position = _11;
        vert.color = disable_color;
        vertexs4.Add(vert);

        vert = new UIVertex();
        vert.position = _12;
        vert.color = disable_color;
        vertexs4.Add(vert);

        vert = new UIVertex();
        vert.position = _13;
        vert.color = disable_color;
        vertexs4.Add(vert);

        vert = new UIVertex();
        vert.position = _14;
        vert.color = disable_color;
        vertexs4.Add(vert);

        _AllPos.Add(vertexs4);

        float min_height = Mathf.Min(_points[0].y, _points[1].y, _points[2].y, _points[3].y);
        float max_height = Mathf.Max(_points[0].y, _points[1].y, _points[2].y, _points[3].y);
        _Self.sizeDelta = new Vector2(_Self.sizeDelta.x, max_height - min_height);
        SetVerticesDirty();
    }


    /// <summary>
    /// Rebuilds this graphic's mesh from scratch out of _AllPos. Each stored list holds exactly
    /// four vertices, so each list becomes one quad, and an empty list count leaves the mesh empty.
    /// </summary>
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();

        for (int i = 0; i < _AllPos.Count; i++)
        {
            vh.AddUIVertexQuad(_AllPos[i].ToArray());
        }
    }


    /// <summary>
    /// 开始绘制
    /// </summary>
    /// <param name="type"></param>
    public void BeginDraw(DrawType type)
    {
        // Can be called during a drag. The new type takes effect in the next Update, so both the
        // preview and the created prefab follow the latest type.
        _CanDraw = true;
        _DrawType = type;
    }

    /// <summary>
    /// 结束绘制
    /// </summary>
    public void EndDraw()
    {
        // _IsDrawing and _AllPos keep their values. Update returns before looking at them while
        // _CanDraw is false.
        _CanDraw = false;
        _DrawType = DrawType.None;
    }


    /// <summary>
    /// Builds the finished solid line. The prefab's origin sits at the start point, its
    /// RectTransform width becomes the drag length, and its height stays as it was in the prefab.
    /// The angle from DrawUtils.SignedAngleBetween, taken between +x and the drag direction with
    /// (0,1,0) as its axis argument, is applied as a rotation about Z.
    /// </summary>
    private void GenGraphLine(Vector3 start_pos, Vector3 end_pos)
    {
        float dist = (end_pos - start_pos).magnitude;

        Vector3 start_direction = new Vector3(1, 0, 0);
        Vector3 gen_direction = (end_pos - start_pos).normalized;
        Vector3 axis_normal = new Vector3(0, 1, 0);
        float angle = DrawUtils.SignedAngleBetween(start_direction, gen_direction, axis_normal);
        var line = GameObject.Instantiate(_PrefabLine);
        // Passing false keeps the prefab's local values, so the localPosition set next is read in
        // the canvas's space, where start_pos was measured.
        line.transform.SetParent(_Canvas.transform, false);
        line.transform.localPosition = start_pos;
        line.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        var rt = line.transform.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(dist, rt.sizeDelta.y);       //设置Graph的长度
        var cs = rt.GetComponent<GraphLine>();                    //取得继承Graph类型的Component，继承类只需要写具体参数在Inspector设置
        // The colour comes from _GraphColor, not from this graphic's color, so a finished shape
        // can differ from the preview's colour.
        cs.color = _GraphColor;
        cs._LineWidth = _Line_LineWidth;
        if (cs)
        {
            cs.Reflesh();
        }
    }

    /// <summary>
    /// Same placement as GenGraphLine. It also copies _DotLine_Step and _DotLine_Offset as the dash
    /// step and gap.
    /// </summary>
    private void GenGraphDotLine(Vector3 start_pos, Vector3 end_pos)
    {
        float dist = (end_pos - start_pos).magnitude;

        Vector3 start_direction = new Vector3(1, 0, 0);
        Vector3 gen_direction = (end_pos - start_pos).normalized;
        Vector3 axis_normal = new Vector3(0, 1, 0);
        float angle = DrawUtils.SignedAngleBetween(start_direction, gen_direction, axis_normal);
        var dot_line = GameObject.Instantiate(_PrefabDotLine);
        dot_line.transform.SetParent(_Canvas.transform, false);
        dot_line.transform.localPosition = start_pos;
        dot_line.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        var rt = dot_line.transform.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(dist, rt.sizeDelta.y);       //设置Graph的长度
        var cs = rt.GetComponent<GraphDotLine>();                    //取得继承Graph类型的Component，继承类只需要写具体参数在Inspector设置
        cs.color = _GraphColor;
        cs._LineWidth = _DotLine_LineWidth;
        cs._LineStep = _DotLine_Step;
        cs._LineOffset = _DotLine_Offset;
        if (cs)
        {
            cs.Reflesh();
        }
    }

    /// <summary>
    /// Same placement as GenGraphLine, plus head width and length from the _Arrow_* fields.
    /// </summary>
    private void GenGraphLineArrow(Vector3 start_pos, Vector3 end_pos)
    {
        float dist = (end_pos - start_pos).magnitude;

        Vector3 start_direction = new Vector3(1, 0, 0);
        Vector3 gen_direction = (end_pos - start_pos).normalized;
        Vector3 axis_normal = new Vector3(0, 1, 0);
        float angle = DrawUtils.SignedAngleBetween(start_direction, gen_direction, axis_normal);
        var arrow = GameObject.Instantiate(_PrefabArrow);
        arrow.transform.SetParent(_Canvas.transform, false);
        arrow.transform.localPosition = start_pos;
        arrow.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        var rt = arrow.transform.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(dist, rt.sizeDelta.y);       //设置Graph的长度
        var cs = rt.GetComponent<GraphLineArrow>();                    //取得继承Graph类型的Component，继承类只需要写具体参数在Inspector设置
        cs.color = _GraphColor;
        cs._LineWidth = _Arrow_LineWidth;
        cs._ArrowWidth = _Arrow_HeadWidth;
        cs._ArrowLen = _Arrow_HeadLen;
        if (cs)
        {
            cs.Reflesh();
        }
    }

    /// <summary>
    /// Dashed arrow: placed like GenGraphLine, with all five _DotArrow_* values copied onto
    /// GraphDotLineArrow.
    /// </summary>
    private void GenGraphDotArrow(Vector3 start_pos, Vector3 end_pos)
    {
        float dist = (end_pos - start_pos).magnitude;

        Vector3 start_direction = new Vector3(1, 0, 0);
        Vector3 gen_direction = (end_pos - start_pos).normalized;
        Vector3 axis_normal = new Vector3(0, 1, 0);
        float angle = DrawUtils.SignedAngleBetween(start_direction, gen_direction, axis_normal);
        var dot_arrow = GameObject.Instantiate(_PrefabDotArrow);
        dot_arrow.transform.SetParent(_Canvas.transform, false);
        dot_arrow.transform.localPosition = start_pos;
        dot_arrow.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        var rt = dot_arrow.transform.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(dist, rt.sizeDelta.y);       //设置Graph的长度
        var cs = rt.GetComponent<GraphDotLineArrow>();                    //取得继承Graph类型的Component，继承类只需要写具体参数在Inspector设置
        cs.color = _GraphColor;
        cs._LineWidth = _DotArrow_LineWidth;
        cs._LineStep = _DotArrow_LineStep;
        cs._LineOffset = _DotArrow_LineOffset;
        cs._ArrowWidth = _DotArrow_HeadWidth;
        cs._ArrowLen = _DotArrow_HeadLen;
        if (cs)
        {
            cs.Reflesh();
        }
    }

    /// <summary>
    /// Places the Bezier prefab the same way. Only colour and _Bezier_LineWidth are copied; the
    /// curve's shape comes from whatever GraphBezier does with its rect.
    /// </summary>
    private void GenGraphBezier(Vector3 start_pos, Vector3 end_pos)
    {
        float dist = (end_pos - start_pos).magnitude;

        Vector3 start_direction = new Vector3(1, 0, 0);
        Vector3 gen_direction = (end_pos - start_pos).normalized;
        Vector3 axis_normal = new Vector3(0, 1, 0);
        float angle = DrawUtils.SignedAngleBetween(start_direction, gen_direction, axis_normal);
        var bezier = GameObject.Instantiate(_PrefabBezier);
        bezier.transform.SetParent(_Canvas.transform, false);
        bezier.transform.localPosition = start_pos;
        bezier.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        var rt = bezier.transform.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(dist, rt.sizeDelta.y);       //设置Graph的长度
        var cs = rt.GetComponent<GraphBezier>();                    //取得继承Graph类型的Component，继承类只需要写具体参数在Inspector设置
        cs.color = _GraphColor;
        cs._LineWidth = _Bezier_LineWidth;
        if (cs)
        {
            cs.Reflesh();
        }
    }

    /// <summary>
    /// Same as GenGraphBezier, but for the dashed Bezier prefab and _DotBezier_LineWidth.
    /// </summary>
    private void GenGraphDotBezier(Vector3 start_pos, Vector3 end_pos)
    {
        float dist = (end_pos - start_pos).magnitude;

        Vector3 start_direction = new Vector3(1, 0, 0);
        Vector3 gen_direction = (end_pos - start_pos).normalized;
        Vector3 axis_normal = new Vector3(0, 1, 0);
        float angle = DrawUtils.SignedAngleBetween(start_direction, gen_direction, axis_normal);
        var dot_bezier = GameObject.Instantiate(_PrefabDotBezier);
        dot_bezier.transform.SetParent(_Canvas.transform, false);
        dot_bezier.transform.localPosition = start_pos;
        dot_bezier.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        var rt = dot_bezier.transform.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(dist, rt.sizeDelta.y);       //设置Graph的长度
        var cs = rt.GetComponent<GraphDotBezier>();                    //取得继承Graph类型的Component，继承类只需要写具体参数在Inspector设置
        cs.color = _GraphColor;
        cs._LineWidth = _DotBezier_LineWidth;
        if (cs)
        {
            cs.Reflesh();
        }
    }

    /// <summary>
    /// Bezier arrow: the same placement, with line width, arrow width and arrow length copied.
    /// </summary>
    private void GenGraphBezierArrow(Vector3 start_pos, Vector3 end_pos)
    {
        float dist = (end_pos - start_pos).magnitude;

        Vector3 start_direction = new Vector3(1, 0, 0);
        Vector3 gen_direction = (end_pos - start_pos).normalized;
        Vector3 axis_normal = new Vector3(0, 1, 0);
        float angle = DrawUtils.SignedAngleBetween(start_direction, gen_direction, axis_normal);
        var bezier_arrow = GameObject.Instantiate(_PrefabBezierArrow);
        bezier_arrow.transform.SetParent(_Canvas.transform, false);
        bezier_arrow.transform.localPosition = start_pos;
        bezier_arrow.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        var rt = bezier_arrow.transform.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(dist, rt.sizeDelta.y);       //设置Graph的长度
        var cs = rt.GetComponent<GraphBezierArrow>();                    //取得继承Graph类型的Component，继承类只需要写具体参数在Inspector设置
        cs.color = _GraphColor;
        cs._LineWidth = _BezierArrow_LineWidth;
        cs._ArrowWidth = _BezierArrow_ArrowWidth;
        cs._ArrowLen = _BezierArrow_ArrowLen;
        if (cs)
        {
            cs.Reflesh();
        }
    }

    /// <summary>
    /// Dashed Bezier arrow: the same placement, with only line width and arrow size copied, and no
    /// dash step or gap.
    /// </summary>
    private void GenGraphDotBezierArrow(Vector3 start_pos, Vector3 end_pos)
    {
        float dist = (end_pos - start_pos).magnitude;

        Vector3 start_direction = new Vector3(1, 0, 0);
        Vector3 gen_direction = (end_pos - start_pos).normalized;
        Vector3 axis_normal = new Vector3(0, 1, 0);
        float angle = DrawUtils.SignedAngleBetween(start_direction, gen_direction, axis_normal);
        var dot_bezier_arrow = GameObject.Instantiate(_PrefabDotBezierArrow);
        dot_bezier_arrow.transform.SetParent(_Canvas.transform, false);
        dot_bezier_arrow.transform.localPosition = start_pos;
        dot_bezier_arrow.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        var rt = dot_bezier_arrow.transform.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(dist, rt.sizeDelta.y);       //设置Graph的长度
        var cs = rt.GetComponent<GraphDotBezierArrow>();                    //取得继承Graph类型的Component，继承类只需要写具体参数在Inspector设置
        cs.color = _GraphColor;
        cs._LineWidth = _DotBezierArrow_LineWidth;
        cs._ArrowWidth = _DotBezierArrow_ArrowWidth;
        cs._ArrowLen = _DotBezierArrow_ArrowLen;
        if (cs)
        {
            cs.Reflesh();
        }
    }

    /// <summary>
    /// Places an unrotated rectangle sized to the drag. Its position is a blend of the two points,
    /// weighted by this graphic's own pivot. Example: start (10,40), end (30,20), pivot (0.5,0.5)
    /// gives (20,30) at size 20x20. Pivot (0,0) picks end, giving (30,20).
    /// </summary>
    private void GenGraphRect(Vector3 start_pos, Vector3 end_pos)
    {
        // Weighting by the pivot puts the point at the blend that pivot describes between the drag
        // ends. It uses this graphic's pivot, not the prefab's.
        float x = start_pos.x * _Self.pivot.x + end_pos.x * (1.0f - _Self.pivot.x);
        float y = start_pos.y * _Self.pivot.y + end_pos.y * (1.0f - _Self.pivot.y);

        Vector3 dist = end_pos - start_pos;
        // Abs keeps the size positive whichever way the drag went; the position above already
        // handles direction.
        float width = Mathf.Abs(dist.x);
        float height = Mathf.Abs(dist.y);

        var rect = GameObject.Instantiate(_PrefabRect);
        rect.transform.SetParent(_Canvas.transform, false);
        rect.transform.localPosition = new Vector3(x, y, 0);
        var rt = rect.transform.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(width, height);
        var cs = rt.GetComponent<GraphRect>();
        cs.color = _GraphColor;
        cs._LineWidth = _Rect_LineWidth;
        if (cs)
        {
            cs.Reflesh();
        }
    }


    /// <summary>
    /// These handlers take no parameters so they can be hooked to UI button clicks. Each one only
    /// calls BeginDraw with a fixed type.
    /// </summary>
    public void OnClickDrawLine()
    {
        BeginDraw(DrawType.GraphLine);
    }
    public void OnClickDrawDotLine()
    {
        BeginDraw(DrawType.GraphDotLine);
    }
    public void OnClickDrawLineArrow()
    {
        BeginDraw(DrawType.GraphLineArrow);
    }
    public void OnClickDrawDotLineArrow()
    {
        BeginDraw(DrawType.GraphDotLineArrow);
    }
    public void OnClickDrawBezier()
    {
        BeginDraw(DrawType.GraphBezier);
    }
    public void OnClickDrawDotBezier()
    {
        BeginDraw(DrawType.GraphDotBezier);
    }
    public void OnClickDrawBezierArrow()
    {
        BeginDraw(DrawType.GraphBezierArrow);
    }
    public void OnClickDrawDotBezierArrow()
    {
        BeginDraw(DrawType.GraphDotBezierArrow);
    }
    public void OnClickDrawRect()
    {
        BeginDraw(DrawType.GraphRect);
    }
    /// <summary>
    /// Switches drawing mode off through EndDraw, which also resets the type to DrawType.None.
    /// </summary>
    public void OnClickClear()
    {
        EndDraw();
    }
}
