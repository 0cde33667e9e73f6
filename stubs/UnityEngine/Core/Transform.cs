// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy, sibling order, local and world positions, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _Parent;
        [NonSerialized] internal readonly List<Transform> _Children = new List<Transform>();
        [NonSerialized] internal Vector3 _LocalPosition = Vector3.zero;
        [NonSerialized] internal Quaternion _LocalRotation = Quaternion.identity;
        [NonSerialized] internal Vector3 _LocalScale = Vector3.one;

        public Transform parent { get => _Parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t._Parent != null) t = t._Parent; return t; } }
        public int childCount => _Children.Count;
        public Transform GetChild(int index) => _Children[index];
        public IEnumerator GetEnumerator() => _Children.ToArray().GetEnumerator();

        public Vector3 localPosition { get => _LocalPosition; set => _LocalPosition = value; }
        public Quaternion localRotation { get => _LocalRotation; set => _LocalRotation = value; }
        public Vector3 localScale { get => _LocalScale; set => _LocalScale = value; }
        public Vector3 localEulerAngles { get => _LocalRotation.eulerAngles; set => _LocalRotation = Quaternion.Euler(value); }

        public Quaternion rotation
        {
            get => _Parent == null ? _LocalRotation : _Parent.rotation * _LocalRotation;
            set => _LocalRotation = _Parent == null ? value : Quaternion.Inverse(_Parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => _Parent == null ? _LocalScale : Vector3.Scale(_Parent.lossyScale, _LocalScale);
        public Vector3 position
        {
            get => _Parent == null ? _LocalPosition : _Parent.TransformPoint(_LocalPosition);
            set => _LocalPosition = _Parent == null ? value : _Parent.InverseTransformPoint(value);
        }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        /// <summary>
        /// Scale is applied per axis from lossyScale, not through a full matrix as in Unity, so
        /// results differ under non-uniform parent scale combined with rotated children.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var l = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : l.x / s.x, s.y == 0 ? 0 : l.y / s.y, s.z == 0 ? 0 : l.z / s.z);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) _LocalRotation = _LocalRotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this) return;
            var go = gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            if (_Parent != null) _Parent._Children.Remove(this);
            else SceneObjects.Roots.Remove(go);
            _Parent = p;
            if (p != null)
            {
                p._Children.Add(this);
                if (go._IsAsset && !p.gameObject._IsAsset) Cloner.MarkScene(go);
            }
            else if (!go._IsAsset) SceneObjects.Roots.Add(go);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                _LocalScale = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
            }
            bool nowActive = go.activeInHierarchy;
            if (wasActive != nowActive) Lifecycle.ActiveChanged(go, nowActive);
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t._Children) if (c.gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public int GetSiblingIndex() => _Parent == null ? SceneObjects.Roots.IndexOf(gameObject) : _Parent._Children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            // Root objects keep their place here, unlike Unity, which reorders the scene's roots
            // too; SetAsLastSibling is ignored for roots for the same reason.
            if (_Parent == null) return;
            _Parent._Children.Remove(this);
            _Parent._Children.Insert(Mathf.Clamp(index, 0, _Parent._Children.Count), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void DetachChildren() { foreach (var c in _Children.ToArray()) c.SetParent(null, true); }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        internal Vector2 _SizeDelta = new Vector2(100, 100);
        internal Vector2 _Pivot = new Vector2(0.5f, 0.5f);
        Vector2 _AnchorMin = new Vector2(0.5f, 0.5f), _AnchorMax = new Vector2(0.5f, 0.5f);

        // As Unity: the anchored position is the pivot's offset from the anchors' point in the parent's rect (the parent's pivot while
        // both are centred), and it is kept when the anchors, or the parent's size or pivot, change; anchors apart stretch the size.
        public Vector2 anchorMin { get => _AnchorMin; set { var a = anchoredPosition3D; _AnchorMin = value; anchoredPosition3D = a; } }
        public Vector2 anchorMax { get => _AnchorMax; set { var a = anchoredPosition3D; _AnchorMax = value; anchoredPosition3D = a; } }
        public Vector2 anchoredPosition { get => anchoredPosition3D; set => anchoredPosition3D = new Vector3(value.x, value.y, _LocalPosition.z); }
        public Vector3 anchoredPosition3D { get => _LocalPosition - (Vector3)AnchorPoint(); set => _LocalPosition = value + (Vector3)AnchorPoint(); }
        public Vector2 sizeDelta { get => _SizeDelta; set => KeepChildren(() => _SizeDelta = value); }
        public Vector2 pivot { get => _Pivot; set => KeepChildren(() => _Pivot = value); }

        Vector2 AnchorPoint()
        {
            if (!(_Parent is RectTransform p)) return Vector2.zero;
            var r = p.rect;
            var a = new Vector2(Mathf.Lerp(_AnchorMin.x, _AnchorMax.x, _Pivot.x), Mathf.Lerp(_AnchorMin.y, _AnchorMax.y, _Pivot.y));
            return new Vector2(r.x + r.width * a.x, r.y + r.height * a.y);
        }

        void KeepChildren(Action change)
        {
            var kept = new List<(RectTransform, Vector3)>();
            foreach (var c in _Children) if (c is RectTransform rt) kept.Add((rt, rt.anchoredPosition3D));
            change();
            foreach (var (rt, a) in kept) rt.anchoredPosition3D = a;
        }
        public Rect rect
        {
            get
            {
                var s = _SizeDelta;
                if (_Parent is RectTransform p) { var ps = p.rect.size; s += new Vector2(ps.x * (_AnchorMax.x - _AnchorMin.x), ps.y * (_AnchorMax.y - _AnchorMin.y)); }
                return new Rect(-_Pivot.x * s.x, -_Pivot.y * s.y, s.x, s.y);
            }
        }
        /// <summary>
        /// Size is written straight into sizeDelta, unlike Unity, which subtracts the anchors'
        /// stretch so that rect ends that size. The two agree only while anchorMin equals anchorMax
        /// on that axis.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, _SizeDelta.y) : new Vector2(_SizeDelta.x, size);
        }
        public void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.x, r.y, 0);
            corners[1] = new Vector3(r.x, r.yMax, 0);
            corners[2] = new Vector3(r.xMax, r.yMax, 0);
            corners[3] = new Vector3(r.xMax, r.y, 0);
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }
    }
}
