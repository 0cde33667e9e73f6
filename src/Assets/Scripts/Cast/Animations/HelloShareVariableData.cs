/*
 * Declares shared enums for flowchart line styles, drag directions, table data sources and page
 * open or close modes, plus Task-returning delegates for async callbacks. The global alias lets
 * every file in the project use PageOpenAndCloseType without importing Hello.
 */
global using PageOpenAndCloseType = Hello.PageOpenAndCloseType;
using UnityEngine;

/// <summary>
/// 流程图箭头类型
/// </summary>
public enum DrawType
{
    None,
    GraphLine,
    GraphDotLine,
    GraphLineArrow,
    GraphDotLineArrow,
    GraphBezier,
    GraphDotBezier,
    GraphBezierArrow,
    GraphDotBezierArrow,
    GraphRect,
}

/// <summary>
/// 拖拽方向
/// </summary>
public enum DragDirection
{
    none,
    top,
    right,
    bottom,
    left,
    left_top, 
    right_top,
    right_bottom,
    left_bottom
}

namespace Hello
{
    /// <summary>
    ///  数据源
    /// </summary>
    public enum HelloMetaTableDataSource
    { 
        None,
        PDP,
        SAP,
    }

    /// <summary>
    /// 打开或者关闭page的类型
    /// </summary>
    public enum PageOpenAndCloseType
    {
        /// <summary>
        /// None has value zero, so an unset field of this type reads as None.
        /// </summary>
        None,
        Normal,
        Left,
        Right,
        Bottom,
        Stash,
        Hide,
        // Left and Right as PageMgr names them
        LeftShift,
        RightShift,
    }

    /// <summary>
    /// Each delegate returns a Task, so callers must await it to know the work has finished.
    /// </summary>
    public delegate System.Threading.Tasks.Task HelloAction();

    public delegate System.Threading.Tasks.Task HelloAction<in T>(T obj);

    public delegate System.Threading.Tasks.Task HelloAction<in T1, in T2>(T1 obj1, T2 obj2);
}
