// Stand-in for Unity's Transform and RectTransform: parent/children hierarchy with sibling order and local
// position/rotation/scale; world values, directions and point conversions computed through the parent chain
// (real quaternion maths). RectTransform holds its layout values (anchors, pivot, sizeDelta...) and computes rect from them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        private Vector3 m_localPosition = Vector3.zero;
        private Quaternion m_localRotation = Quaternion.identity;
        private Vector3 m_localScale = Vector3.one;

        public bool hasChanged { get; set; }

        #region Local and world values
        public Vector3 localPosition { get { return this.m_localPosition; } set { this.m_localPosition = value; this.hasChanged = true; } }
        public Quaternion localRotation { get { return this.m_localRotation; } set { this.m_localRotation = Quaternion.Normalize(value); this.hasChanged = true; } }
        public Vector3 localScale { get { return this.m_localScale; } set { this.m_localScale = value; this.hasChanged = true; } }
        public Vector3 localEulerAngles { get { return this.m_localRotation.eulerAngles; } set { this.localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return this.m_parent != null ? this.m_parent.TransformPoint(this.m_localPosition) : this.m_localPosition; }
            set { this.localPosition = this.m_parent != null ? this.m_parent.InverseTransformPoint(value) : value; }
        }
        public Quaternion rotation
        {
            get { return this.m_parent != null ? this.m_parent.rotation * this.m_localRotation : this.m_localRotation; }
            set { this.localRotation = this.m_parent != null ? Quaternion.Inverse(this.m_parent.rotation) * value : value; }
        }
        public Vector3 eulerAngles { get { return this.rotation.eulerAngles; } set { this.rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return this.m_parent != null ? Vector3.Scale(this.m_parent.lossyScale, this.m_localScale) : this.m_localScale; } }

        public Vector3 forward { get { return this.rotation * Vector3.forward; } set { this.rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return this.rotation * Vector3.right; } set { this.rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return this.rotation * Vector3.up; } set { this.rotation = Quaternion.FromToRotation(Vector3.up, value); } }

        public void SetPositionAndRotation(Vector3 _position, Quaternion _rotation) { this.position = _position; this.rotation = _rotation; }

        /// <summary>
        /// The matrix here is built from world position, rotation and lossyScale. Under a rotated,
        /// non-uniformly scaled parent this differs from Unity, which multiplies the real parent
        /// matrices and can include skew.
        /// </summary>
        public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(this.position, this.rotation, this.lossyScale); } }
        public Matrix4x4 worldToLocalMatrix { get { return this.localToWorldMatrix.inverse; } }
        #endregion

        #region Conversions
        public Vector3 TransformPoint(Vector3 _p)
        {
            Vector3 v = this.m_localPosition + this.m_localRotation * Vector3.Scale(this.m_localScale, _p);
            return this.m_parent != null ? this.m_parent.TransformPoint(v) : v;
        }
        public Vector3 TransformPoint(float _x, float _y, float _z) { return this.TransformPoint(new Vector3(_x, _y, _z)); }
        public Vector3 InverseTransformPoint(Vector3 _p)
        {
            Vector3 v = this.m_parent != null ? this.m_parent.InverseTransformPoint(_p) : _p;
            return Div(Quaternion.Inverse(this.m_localRotation) * (v - this.m_localPosition), this.m_localScale);
        }
        public Vector3 InverseTransformPoint(float _x, float _y, float _z) { return this.InverseTransformPoint(new Vector3(_x, _y, _z)); }
        public Vector3 TransformDirection(Vector3 _d) { return this.rotation * _d; }
        public Vector3 TransformDirection(float _x, float _y, float _z) { return this.TransformDirection(new Vector3(_x, _y, _z)); }
        public Vector3 InverseTransformDirection(Vector3 _d) { return Quaternion.Inverse(this.rotation) * _d; }
        public Vector3 InverseTransformDirection(float _x, float _y, float _z) { return this.InverseTransformDirection(new Vector3(_x, _y, _z)); }
        public Vector3 TransformVector(Vector3 _v) { return this.TransformPoint(_v) - this.TransformPoint(Vector3.zero); }
        public Vector3 InverseTransformVector(Vector3 _v) { return this.InverseTransformPoint(_v) - this.InverseTransformPoint(Vector3.zero); }

        private static Vector3 Div(Vector3 _v, Vector3 _s)
        {
            return new Vector3(_s.x != 0f ? _v.x / _s.x : 0f, _s.y != 0f ? _v.y / _s.y : 0f, _s.z != 0f ? _v.z / _s.z : 0f);
        }
        #endregion

        #region Movement
        public void Translate(Vector3 _translation) { this.Translate(_translation, Space.Self); }
        public void Translate(Vector3 _translation, Space _relativeTo)
        {
            this.position += _relativeTo == Space.World ? _translation : this.TransformDirection(_translation);
        }
        public void Translate(float _x, float _y, float _z) { this.Translate(new Vector3(_x, _y, _z), Space.Self); }
        public void Translate(float _x, float _y, float _z, Space _relativeTo) { this.Translate(new Vector3(_x, _y, _z), _relativeTo); }
        public void Translate(Vector3 _translation, Transform _relativeTo)
        {
            this.position += _relativeTo != null ? _relativeTo.TransformDirection(_translation) : _translation;
        }

        public void Rotate(Vector3 _eulers) { this.Rotate(_eulers, Space.Self); }
        public void Rotate(Vector3 _eulers, Space _relativeTo)
        {
            Quaternion q = Quaternion.Euler(_eulers);
            if (_relativeTo == Space.Self) { this.localRotation = this.m_localRotation * q; }
            else { this.rotation = q * this.rotation; }
        }
        public void Rotate(float _x, float _y, float _z) { this.Rotate(new Vector3(_x, _y, _z), Space.Self); }
        public void Rotate(float _x, float _y, float _z, Space _relativeTo) { this.Rotate(new Vector3(_x, _y, _z), _relativeTo); }
        public void Rotate(Vector3 _axis, float _angle) { this.Rotate(_axis, _angle, Space.Self); }
        public void Rotate(Vector3 _axis, float _angle, Space _relativeTo)
        {
            if (_relativeTo == Space.Self) { this.localRotation = this.m_localRotation * Quaternion.AngleAxis(_angle, _axis); }
            else { this.rotation = Quaternion.AngleAxis(_angle, _axis) * this.rotation; }
        }
        public void RotateAround(Vector3 _point, Vector3 _axis, float _angle)
        {
            Quaternion q = Quaternion.AngleAxis(_angle, _axis);
            this.position = _point + q * (this.position - _point);
            this.rotation = q * this.rotation;
        }

        public void LookAt(Transform _target) { this.LookAt(_target.position, Vector3.up); }
        public void LookAt(Transform _target, Vector3 _worldUp) { this.LookAt(_target.position, _worldUp); }
        public void LookAt(Vector3 _worldPosition) { this.LookAt(_worldPosition, Vector3.up); }
        public void LookAt(Vector3 _worldPosition, Vector3 _worldUp)
        {
            Vector3 d = _worldPosition - this.position;
            if (d.sqrMagnitude > 1E-12f) { this.rotation = Quaternion.LookRotation(d, _worldUp); }
        }
        #endregion

        #region Hierarchy
        public Transform parent { get { return this.m_parent; } set { this.SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.m_parent != null) { t = t.m_parent; } return t; } }
        public int childCount { get { return this.m_children.Count; } }

        public void SetParent(Transform parent) { this.SetParent(parent, true); }
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == this.m_parent || this.m_destroyed) { return; }
            for (Transform t = parent; t != null; t = t.m_parent)
            {
                if (t == this) { Debug.LogError("Can't parent a transform to its own child."); return; }
            }
            Vector3 pos = this.position;
            Quaternion rot = this.rotation;
            Vector3 scale = this.lossyScale;
            bool wasActive = this.gameObject.activeInHierarchy;
            this.SetParentRaw(parent);
            if (worldPositionStays)
            {
                this.position = pos;
                this.rotation = rot;
                Vector3 ps = this.m_parent != null ? this.m_parent.lossyScale : Vector3.one;
                this.m_localScale = Div(scale, ps);
            }
            if (wasActive != this.gameObject.activeInHierarchy) { EngineLoop.RefreshTree(this.gameObject); }
        }

        /// <summary>Re-parents keeping local values and without lifecycle messages (used while building).</summary>
        internal void SetParentRaw(Transform _parent)
        {
            if (this.m_parent == null && _parent != null)
            {
                // A root joining another hierarchy takes that hierarchy's scene.
                this.gameObject.m_sceneHandle = _parent.root.gameObject.m_sceneHandle;
            }
            if (this.m_parent != null) { this.m_parent.m_children.Remove(this); }
            if (this.m_parent != null && _parent == null) { this.gameObject.m_sceneHandle = this.m_parent.root.gameObject.m_sceneHandle; }
            this.m_parent = _parent;
            if (_parent != null) { _parent.m_children.Add(this); }
        }

        public Transform GetChild(int _index)
        {
            if (_index < 0 || _index >= this.m_children.Count) { throw new UnityException("Transform child out of bounds"); }
            return this.m_children[_index];
        }
        public int GetSiblingIndex() { return this.m_parent != null ? this.m_parent.m_children.IndexOf(this) : EngineLoop.RootIndex(this.gameObject); }
        public void SetSiblingIndex(int _index)
        {
            // A root transform keeps its order here, whereas Unity reorders root objects within
            // their scene.
            if (this.m_parent == null) { return; }
            List<Transform> l = this.m_parent.m_children;
            l.Remove(this);
            l.Insert(Mathf.Clamp(_index, 0, l.Count), this);
        }
        public void SetAsFirstSibling() { this.SetSiblingIndex(0); }
        public void SetAsLastSibling() { this.SetSiblingIndex(int.MaxValue); }
        public void DetachChildren() { foreach (Transform c in this.m_children.ToArray()) { c.SetParent(null, true); } }
        public bool IsChildOf(Transform _parent)
        {
            for (Transform t = this; t != null; t = t.m_parent) { if (t == _parent) { return true; } }
            return false;
        }

        /// <summary>Child by name, or by a path of names separated by '/'; inactive children included.</summary>
        public Transform Find(string _name)
        {
            Transform t = this;
            foreach (string part in _name.Split('/'))
            {
                if (part.Length == 0) { continue; }
                Transform next = null;
                foreach (Transform c in t.m_children)
                {
                    if (c.name == part) { next = c; break; }
                }
                if (next == null) { return null; }
                t = next;
            }
            return t;
        }
        public Transform FindChild(string _name) { return this.Find(_name); }

        public IEnumerator GetEnumerator() { return this.m_children.ToArray().GetEnumerator(); }

        internal virtual void CopyTransformTo(Transform _other)
        {
            _other.m_localPosition = this.m_localPosition;
            _other.m_localRotation = this.m_localRotation;
            _other.m_localScale = this.m_localScale;
        }
        #endregion
    }

    public class RectTransform : Transform
    {
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchoredPosition
        {
            // The value is simply localPosition's x and y here. In Unity, it is the pivot's offset
            // from the anchor reference point, so the two agree only when both anchors and the
            // pivot sit at the centre of the parent rect.
            get { return new Vector2(this.localPosition.x, this.localPosition.y); }
            set { this.localPosition = new Vector3(value.x, value.y, this.localPosition.z); }
        }
        public Vector3 anchoredPosition3D
        {
            get { return this.localPosition; }
            set { this.localPosition = value; }
        }
        public Vector2 offsetMin
        {
            get { return this.anchoredPosition - Vector2.Scale(this.sizeDelta, this.pivot); }
            set { Vector2 d = value - this.offsetMin; this.sizeDelta -= d; this.anchoredPosition += Vector2.Scale(d, Vector2.one - this.pivot); }
        }
        public Vector2 offsetMax
        {
            get { return this.anchoredPosition + Vector2.Scale(this.sizeDelta, Vector2.one - this.pivot); }
            set { Vector2 d = value - this.offsetMax; this.sizeDelta += d; this.anchoredPosition += Vector2.Scale(d, this.pivot); }
        }

        /// <summary>The rectangle in local space: the parent's rect between the anchors, plus sizeDelta, around the pivot.</summary>
        public Rect rect
        {
            get
            {
                RectTransform p = this.parent as RectTransform;
                Vector2 parentSize = p != null ? p.rect.size : Vector2.zero;
                Vector2 size = Vector2.Scale(parentSize, this.anchorMax - this.anchorMin) + this.sizeDelta;
                return new Rect(-this.pivot.x * size.x, -this.pivot.y * size.y, size.x, size.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis _axis, float _size)
        {
            RectTransform p = this.parent as RectTransform;
            Vector2 parentSize = p != null ? p.rect.size : Vector2.zero;
            Vector2 sd = this.sizeDelta;
            int i = (int)_axis;
            sd[i] = _size - parentSize[i] * (this.anchorMax[i] - this.anchorMin[i]);
            this.sizeDelta = sd;
        }

        public void SetInsetAndSizeFromParentEdge(Edge _edge, float _inset, float _size)
        {
            int axis = _edge == Edge.Top || _edge == Edge.Bottom ? 1 : 0;
            bool end = _edge == Edge.Top || _edge == Edge.Right;
            float a = end ? 1f : 0f;
            Vector2 min = this.anchorMin, max = this.anchorMax, sd = this.sizeDelta, ap = this.anchoredPosition;
            min[axis] = a; max[axis] = a; sd[axis] = _size;
            ap[axis] = end ? -_inset - _size * (1f - this.pivot[axis]) : _inset + _size * this.pivot[axis];
            this.anchorMin = min; this.anchorMax = max; this.sizeDelta = sd; this.anchoredPosition = ap;
        }

        public void GetLocalCorners(Vector3[] _corners)
        {
            Rect r = this.rect;
            _corners[0] = new Vector3(r.xMin, r.yMin, 0f);
            _corners[1] = new Vector3(r.xMin, r.yMax, 0f);
            _corners[2] = new Vector3(r.xMax, r.yMax, 0f);
            _corners[3] = new Vector3(r.xMax, r.yMin, 0f);
        }
        public void GetWorldCorners(Vector3[] _corners)
        {
            this.GetLocalCorners(_corners);
            for (int i = 0; i < 4; i++) { _corners[i] = this.TransformPoint(_corners[i]); }
        }

        internal override void CopyTransformTo(Transform _other)
        {
            base.CopyTransformTo(_other);
            RectTransform o = _other as RectTransform;
            if (o != null)
            {
                o.anchorMin = this.anchorMin; o.anchorMax = this.anchorMax; o.pivot = this.pivot; o.sizeDelta = this.sizeDelta;
            }
        }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string _message) : base(_message) { }
    }
}

namespace UnityEngine
{
    /// <summary>Stand-in for the transform helper extension the game calls (not Unity API): SetLocalPositionY replaces only
    /// the local y coordinate.</summary>
    public static class TransformPositionExtensions
    {
        public static void SetLocalPositionY(this Transform _transform, float _y)
        {
            Vector3 p = _transform.localPosition;
            p.y = _y;
            _transform.localPosition = p;
        }
    }
}
