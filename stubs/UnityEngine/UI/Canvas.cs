// Stand-in for Unity's UI core in UnityEngine: Canvas, CanvasGroup, CanvasRenderer, UIVertex, RectTransformUtility, FontStyle, TextAnchor.
namespace UnityEngine
{
    /// <summary>
    /// Mimics Unity's canvas types; FontStyle and TextAnchor hold fewer values than Unity's, which
    /// has four styles and nine anchors.
    /// </summary>
    public enum FontStyle { Normal }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed class CanvasRenderer : Component { }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector4 uv0;
    }

    public static class RectTransformUtility
    {
        // The screen is Screen.width x Screen.height with (0,0) at its bottom-left and its centre at the root Canvas's world origin;
        // a screen point goes along the screen's normal onto the rect's plane.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Transform screen = null;
            for (var t = rect.transform; t != null; t = t.parent) if (t.GetComponent<Canvas>() != null) screen = t;
            var origin = screen != null ? screen.position : Vector3.zero;
            var turn = screen != null ? screen.rotation : Quaternion.identity;
            // cam is never read; Unity, given a camera, casts the ray from that camera.
            var p = origin + turn * new Vector3(screenPoint.x - Screen.width / 2f, screenPoint.y - Screen.height / 2f, 0);
            var dir = turn * Vector3.forward;
            var normal = rect.rotation * Vector3.forward;
            float den = Vector3.Dot(normal, dir);
            if (Mathf.Abs(den) < 1e-6f) return false;
            worldPoint = p + dir * (Vector3.Dot(normal, rect.position - p) / den);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
