/*
 * Static helpers for UI rectangles on a Canvas. They map a screen point into a RectTransform's
 * local or world space, test whether a screen point lies inside a rect, measure a 0 to 360 degree
 * angle between vectors, and resize a rect by dragging an edge or corner. The conversions choose
 * the camera from the canvas render mode, and the hit test builds on the local conversion.
 * UpdateWindow sets the new size first, then shifts the position so the side opposite the drag
 * stays put.
 */
using UnityEngine;
using UnityEngine.UI;

public static class DrawUtils
{
    /// <summary>
    /// 判断坐标位置（左下角为屏幕坐标原点）是否在矩形的范围内
    /// </summary>   
    public static bool IsInRectRangle(Vector3 pos, RectTransform tf, Canvas canvas)
	{
        // tf.rect is expressed in tf's local space, relative to its pivot, so the screen point is
        // converted into that same space before the containment test.
        Vector2 localPos = ScreenPosToLocalPos(pos, tf, canvas);

        return tf.rect.Contains(localPos);
    }
    /// <summary>
    /// 屏幕坐标转化为世界坐标
    /// </summary>
    public static Vector3 ScreenPosToWorldPos(Vector3 screen_pos, RectTransform rt, Canvas canvas)
    {
        Vector3 WorldPos = Vector3.zero;

        // Overlay canvases have no camera, so null is passed; camera and world space canvases use
        // canvas.worldCamera. The bool result of the conversion is not checked.
        switch (canvas.renderMode)
        {
            case RenderMode.ScreenSpaceOverlay:
                RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, screen_pos, null, out WorldPos);
                break;
            case RenderMode.ScreenSpaceCamera:
                RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, screen_pos, canvas.worldCamera, out WorldPos);
                break;
            case RenderMode.WorldSpace:
                RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, screen_pos, canvas.worldCamera, out WorldPos);
                break;
            default:
                break;
        }

        return WorldPos;
    }
    /// <summary>
    /// 屏幕坐标转化为RectTransform的表面的坐标，即局部坐标
    /// </summary>
    public static Vector2 ScreenPosToLocalPos(Vector3 screen_pos, RectTransform rt, Canvas canvas)
    {
        Vector2 localPos = Vector2.zero;

        // The camera is chosen the same way as in ScreenPosToWorldPos: null for overlay,
        // canvas.worldCamera otherwise.
        switch (canvas.renderMode)
        {
            case RenderMode.ScreenSpaceOverlay:
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, screen_pos, null, out localPos);
                break;
            case RenderMode.ScreenSpaceCamera:
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, screen_pos, canvas.worldCamera, out localPos);
                break;
            case RenderMode.WorldSpace:
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, screen_pos, canvas.worldCamera, out localPos);
                break;
            default:
                break;
        }

        return localPos;
    }

    /// <summary>
    /// 计算顺时针的夹角度
    /// </summary>
    public static float SignedAngleBetween(Vector3 fromVector, Vector3 toVector, Vector3 upVector)
    {
        float angle = Vector3.Angle(fromVector, toVector); //calculate angle
        // Vector3.Angle only gives 0 to 180 degrees, so the side comes from the sign of toVector
        // along upVector. Example: from (1,0,0) to (0,-1,0) with up (0,1,0) gives 90 and a dot of
        // -1, so the result is 270. Mathf.Sign(0) is 1, so a toVector perpendicular to upVector
        // keeps the plain angle.
        if (Mathf.Sign(Vector3.Dot(toVector, upVector)) > 0) return angle;
        //if not, negate angle and add to 360 to get the right value
        return -angle + 360;
    }

    /// <summary>
    /// local_offset is in world units along rt's axes. Dividing by lossyScale turns it into rect
    /// units, and every side is clamped to at least 50.
    /// </summary>
    public static void UpdateWindow(RectTransform rt, DragDirection dir, Vector3 local_offset, Canvas canvas)
    {
        if (dir == DragDirection.none)
            return;

        Vector2 afterSize = Vector2.zero;
        float x = 0;
        float y = 0;

        switch (dir)
        {
            case DragDirection.none:

                break;
            case DragDirection.left:
                // 把偏移的长度和本来长度的轴相同
                local_offset.y = 0;

                // Dragging the left edge leftward gives a negative x offset, so the offset is
                // negated to grow the width. The position shift is the size change times the share
                // of the rect on the far side of the pivot. Example: width 200, pivot.x 0.5, scale
                // 1, offset.x -20 gives width 220 and x -10, so the right edge stays where it was.
                afterSize = rt.rect.size + new Vector2(-local_offset.x / rt.lossyScale.x, local_offset.y / rt.lossyScale.y);
                // The minimum also limits the shift. Width 60 dragged by +30 is clamped to 50, so
                // x is +5 rather than +15.
                afterSize.x = Mathf.Max(afterSize.x, 50);
                afterSize.y = Mathf.Max(afterSize.y, 50);
                x = Mathf.Sign(local_offset.x) * Mathf.Abs((afterSize.x - rt.rect.size.x) * (1f - rt.pivot.x)) * rt.lossyScale.x;
                // Mathf.Sign(0) is 1, but the zeroed axis has no size change, so its shift is
                // zero.
                y = Mathf.Sign(local_offset.y) * Mathf.Abs((afterSize.y - rt.rect.size.y) * (1f - rt.pivot.y)) * rt.lossyScale.y;

                break;
            case DragDirection.top:

                local_offset.x = 0;

                // Top and right edges grow with a positive offset and use pivot rather than 1 -
                // pivot, because the fixed side is now the bottom or left. Example: height 100,
                // pivot.y 0.5, offset.y +10 gives height 110 and y +5, keeping the bottom edge in
                // place.
                afterSize = rt.rect.size + new Vector2(local_offset.x / rt.lossyScale.x, local_offset.y / rt.lossyScale.y);
                afterSize.x = Mathf.Max(afterSize.x, 50);
                afterSize.y = Mathf.Max(afterSize.y, 50);
                x = Mathf.Sign(local_offset.x) * Mathf.Abs((afterSize.x - rt.rect.size.x) * rt.pivot.x) * rt.lossyScale.x;
                y = Mathf.Sign(local_offset.y) * Mathf.Abs((afterSize.y - rt.rect.size.y) * rt.pivot.y) * rt.lossyScale.y;

                break;
            case DragDirection.right:

                local_offset.y = 0;

                afterSize = rt.rect.size + new Vector2(local_offset.x / rt.lossyScale.x, local_offset.y / rt.lossyScale.y);
                afterSize.x = Mathf.Max(afterSize.x, 50);
                afterSize.y = Mathf.Max(afterSize.y, 50);
                x = Mathf.Sign(local_offset.x) * Mathf.Abs((afterSize.x - rt.rect.size.x) * rt.pivot.x) * rt.lossyScale.x;
                y = Mathf.Sign(local_offset.y) * Mathf.Abs((afterSize.y - rt.rect.size.y) * rt.pivot.y) * rt.lossyScale.y;

                break;
            case DragDirection.bottom:

                local_offset.x = 0;

                afterSize = rt.rect.size + new Vector2(local_offset.x / rt.lossyScale.x, -local_offset.y / rt.lossyScale.y);
                afterSize.x = Mathf.Max(afterSize.x, 50);
                afterSize.y = Mathf.Max(afterSize.y, 50);
                x = Mathf.Sign(local_offset.x) * Mathf.Abs((afterSize.x - rt.rect.size.x) * (1f - rt.pivot.x)) * rt.lossyScale.x;
                y = Mathf.Sign(local_offset.y) * Mathf.Abs((afterSize.y - rt.rect.size.y) * (1f - rt.pivot.y)) * rt.lossyScale.y;

                break;
            case DragDirection.left_bottom:

                // Corner drags change both axes, and each axis follows the edge it shares. For
                // example, left_top negates x like left and uses pivot.y like top.
                afterSize = rt.rect.size + new Vector2(-local_offset.x / rt.lossyScale.x, -local_offset.y / rt.lossyScale.y);
                afterSize.x = Mathf.Max(afterSize.x, 50);
                afterSize.y = Mathf.Max(afterSize.y, 50);
                x = Mathf.Sign(local_offset.x) * Mathf.Abs((afterSize.x - rt.rect.size.x) * (1f - rt.pivot.x)) * rt.lossyScale.x;
                y = Mathf.Sign(local_offset.y) * Mathf.Abs((afterSize.y - rt.rect.size.y) * (1f - rt.pivot.y)) * rt.lossyScale.y;

                break;
            case DragDirection.left_top:

                afterSize = rt.rect.size + new Vector2(-local_offset.x / rt.lossyScale.x, local_offset.y / rt.lossyScale.y);
                afterSize.x = Mathf.Max(afterSize.x, 50);
                afterSize.y = Mathf.Max(afterSize.y, 50);
                x = Mathf.Sign(local_offset.x) * Mathf.Abs((afterSize.x - rt.rect.size.x) * (1f - rt.pivot.x)) * rt.lossyScale.x;
                y = Mathf.Sign(local_offset.y) * Mathf.Abs((afterSize.y - rt.rect.size.y) * rt.pivot.y) * rt.lossyScale.y;

                break;
            case DragDirection.right_top:

                afterSize = rt.rect.size + new Vector2(local_offset.x / rt.lossyScale.x, local_offset.y / rt.lossyScale.y);
                afterSize.x = Mathf.Max(afterSize.x, 50);
                afterSize.y = Mathf.Max(afterSize.y, 50);
                x = Mathf.Sign(local_offset.x) * Mathf.Abs((afterSize.x - rt.rect.size.x) * rt.pivot.x) * rt.lossyScale.x;
                y = Mathf.Sign(local_offset.y) * Mathf.Abs((afterSize.y - rt.rect.size.y) * rt.pivot.y) * rt.lossyScale.y;

                break;
            case DragDirection.right_bottom:

                afterSize = rt.rect.size + new Vector2(local_offset.x / rt.lossyScale.x, -local_offset.y / rt.lossyScale.y);
                afterSize.x = Mathf.Max(afterSize.x, 50);
                afterSize.y = Mathf.Max(afterSize.y, 50);
                x = Mathf.Sign(local_offset.x) * Mathf.Abs((afterSize.x - rt.rect.size.x) * rt.pivot.x) * rt.lossyScale.x;
                y = Mathf.Sign(local_offset.y) * Mathf.Abs((afterSize.y - rt.rect.size.y) * (1f - rt.pivot.y)) * rt.lossyScale.y;

                break;
            default:
                break;
        }

        // SetSizeWithCurrentAnchors resizes around the pivot, which is why the shift computed
        // above is needed to hold the opposite side still.
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, afterSize.x);
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, afterSize.y);

        // Each of the three render modes moves the rect along its own right, up and forward axes,
        // so a rotated rect resizes along its own edges.
        switch (canvas.renderMode)
        {
            case RenderMode.ScreenSpaceOverlay:
                rt.position += x * rt.transform.right + y * rt.transform.up + local_offset.z * rt.transform.forward;
                break;
            case RenderMode.ScreenSpaceCamera:
                rt.position += x * rt.transform.right + y * rt.transform.up + local_offset.z * rt.transform.forward;
                break;
            case RenderMode.WorldSpace:              
                rt.position += x * rt.transform.right + y * rt.transform.up + local_offset.z * rt.transform.forward;
                break;
            default:
                break;
        }

        // Any depth added through local_offset.z is removed again in local space, keeping the rect
        // flat on its parent plane.
        rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y, 0);
    }
}
