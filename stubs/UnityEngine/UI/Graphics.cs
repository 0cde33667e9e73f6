// Stand-in for Unity's UI graphics: Graphic (its mesh rebuilt through OnPopulateMesh and kept), MaskableGraphic, VertexHelper, Text, Image, RawImage.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Imitates Unity's UI graphics: a property change marks a Graphic dirty, which at once fills a
    /// VertexHelper through OnPopulateMesh and copies the result into the Vertices list.
    /// </summary>
    public class VertexHelper
    {
        readonly List<UIVertex> _Verts = new List<UIVertex>();
        readonly List<int> _Indices = new List<int>();

        public int currentVertCount => _Verts.Count;
        public void Clear() { _Verts.Clear(); _Indices.Clear(); }
        public void AddVert(UIVertex v) => _Verts.Add(v);
        public void AddTriangle(int idx0, int idx1, int idx2) { _Indices.Add(idx0); _Indices.Add(idx1); _Indices.Add(idx2); }
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = currentVertCount;
            for (int i = 0; i < 4; i++) AddVert(verts[i]);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }

        internal void CopyTo(List<UIVertex> verts, List<int> indices)
        {
            verts.Clear(); verts.AddRange(_Verts);
            indices.Clear(); indices.AddRange(_Indices);
        }
    }

    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [NonSerialized] readonly List<UIVertex> _Vertices = new List<UIVertex>();
        [NonSerialized] readonly List<int> _Triangles = new List<int>();

        public virtual Color color { get => m_Color; set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
        public RectTransform rectTransform => transform as RectTransform;

        // The mesh of the last rebuild (not part of Unity's API: the stand-in's view of what the CanvasRenderer would draw).
        public IReadOnlyList<UIVertex> Vertices => _Vertices;

        // Unity rebuilds a dirty Graphic before the canvas renders; here an active Graphic rebuilds at once, an inactive one when enabled.
        public virtual void SetVerticesDirty()
        {
            if (!IsActive()) return;
            var vh = new VertexHelper();
            try
            {
                var r = rectTransform.rect;
                if (r.width >= 0 && r.height >= 0) OnPopulateMesh(vh); else vh.Clear();
            }
            catch (Exception e) { Debug.LogException(e); return; }
            vh.CopyTo(_Vertices, _Triangles);
        }

        protected override void OnEnable() { base.OnEnable(); SetVerticesDirty(); }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = rectTransform.rect;
            vh.Clear();
            Quad(vh, r, color, new Rect(0, 0, 1, 1));
        }

        internal static void Quad(VertexHelper vh, Rect r, Color32 c, Rect uv)
        {
            vh.AddUIVertexQuad(new[]
            {
                new UIVertex { position = new Vector3(r.xMin, r.yMin), color = c, uv0 = new Vector4(uv.xMin, uv.yMin, 0, 0) },
                new UIVertex { position = new Vector3(r.xMin, r.yMax), color = c, uv0 = new Vector4(uv.xMin, uv.yMax, 0, 0) },
                new UIVertex { position = new Vector3(r.xMax, r.yMax), color = c, uv0 = new Vector4(uv.xMax, uv.yMax, 0, 0) },
                new UIVertex { position = new Vector3(r.xMax, r.yMin), color = c, uv0 = new Vector4(uv.xMax, uv.yMin, 0, 0) },
            });
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    /// <summary>
    /// Text adds no mesh of its own, so it shows Graphic's single quad over its rect, where Unity's
    /// Text builds quads per glyph from a font.
    /// </summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;

        public virtual string text { get => m_Text; set { value = value ?? ""; if (m_Text == value) return; m_Text = value; SetVerticesDirty(); } }
        public int fontSize { get => m_FontSize; set { if (m_FontSize == value) return; m_FontSize = value; SetVerticesDirty(); } }
        public FontStyle fontStyle { get => m_FontStyle; set { if (m_FontStyle == value) return; m_FontStyle = value; SetVerticesDirty(); } }
        public TextAnchor alignment { get => m_Alignment; set { if (m_Alignment == value) return; m_Alignment = value; SetVerticesDirty(); } }
    }

    /// <summary>
    /// Image also keeps Graphic's quad with UVs 0 to 1, so its sprite and fillAmount never shape
    /// the mesh, unlike Unity's Image, which maps the sprite's UVs and, when Filled, cuts by
    /// fillAmount.
    /// </summary>
    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1;

        public Sprite sprite { get => m_Sprite; set { if (m_Sprite == value) return; m_Sprite = value; SetVerticesDirty(); } }
        public float fillAmount { get => m_FillAmount; set { value = Mathf.Clamp01(value); if (m_FillAmount == value) return; m_FillAmount = value; SetVerticesDirty(); } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0, 0, 1, 1);

        public Texture texture { get => m_Texture; set { if (m_Texture == value) return; m_Texture = value; SetVerticesDirty(); } }
        public Rect uvRect { get => m_UVRect; set { if (m_UVRect.Equals(value)) return; m_UVRect = value; SetVerticesDirty(); } }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Quad(vh, rectTransform.rect, color, m_UVRect);
        }
    }
}
