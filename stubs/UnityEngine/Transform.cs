// Stand-in for the Unity engine's Transform and RectTransform (plain: renders nothing): parent chain, TRS, siblings.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Vector3 _localPosition;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;
        internal Transform _parent;
        internal List<Transform> children = new List<Transform>();

        protected internal Transform() { }

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => _parent is null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent is null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        /// <summary>
        /// Multiplies scales component by component and ignores rotation, unlike Unity, whose
        /// lossyScale comes from the world matrix and changes when a rotated child sits under a
        /// non-uniform parent scale. SetParent's kept scale follows from this value.
        /// </summary>
        public Vector3 lossyScale => _parent is null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return _parent is null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (_parent is not null) p = _parent.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(_localRotation) * (p - _localPosition), _localScale);
        }

        static Vector3 Divide(Vector3 v, Vector3 s) =>
            new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);

        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform root => _parent is null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t._parent) if (t == p) return true;
            return false;
        }

        // Direct children by name ("a/b" walks down).
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p != null && p.destroyed) p = null;
            if (p == _parent) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("SetParent: the new parent is a child of " + name); return; }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = _gameObject.activeInHierarchy;
            Detach();
            Attach(p);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                _localScale = p == null ? ws : Divide(ws, p.lossyScale);
            }
            Engine.ActiveChanged(_gameObject, was);
        }

        internal void Attach(Transform p)
        {
            _parent = p;
            if (p != null) p.children.Add(this);
            else if (!_gameObject.isAsset) Engine.Roots.Add(_gameObject);
        }

        internal void Detach()
        {
            if (_parent is not null) _parent.children.Remove(this);
            else Engine.Roots.Remove(_gameObject);
            _parent = null;
        }

        public int GetSiblingIndex() => _parent is not null ? _parent.children.IndexOf(this) : Engine.Roots.IndexOf(_gameObject);
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void SetSiblingIndex(int index)
        {
            if (_parent is not null) Move(_parent.children, this, index);
            else if (Engine.Roots.Contains(_gameObject)) Move(Engine.Roots, _gameObject, index);
        }

        static void Move<T>(List<T> list, T item, int index)
        {
            list.Remove(item);
            list.Insert(System.Math.Clamp(index, 0, list.Count), item);
        }
    }

    // Pivot at the centre: anchoredPosition is localPosition.xy. Assigning offsetMin/offsetMax makes it stretch to its parent.
    public sealed class RectTransform : Transform
    {
        internal Vector2 _sizeDelta = new Vector2(100, 100);
        internal bool stretch;

        public Vector2 anchoredPosition
        {
            get => new Vector2(_localPosition.x, _localPosition.y);
            // A root Canvas drives its own rect (as in Unity): assigning its anchoredPosition has no lasting effect.
            set { if (_parent == null && GetComponent<Canvas>() != null) return; _localPosition = new Vector3(value.x, value.y, _localPosition.z); }
        }
        public Vector3 anchoredPosition3D { get => _localPosition; set => _localPosition = value; }
        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }

        public Vector2 offsetMin
        {
            get => anchoredPosition - _sizeDelta * 0.5f;
            set { var off = value - offsetMin; _sizeDelta -= off; anchoredPosition += off * 0.5f; stretch = true; }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + _sizeDelta * 0.5f;
            set { var off = value - offsetMax; _sizeDelta += off; anchoredPosition += off * 0.5f; stretch = true; }
        }

        public Rect rect
        {
            get
            {
                var s = _sizeDelta;
                if (stretch) s += _parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
                return new Rect(-s.x / 2, -s.y / 2, s.x, s.y);
            }
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }
}
