// Stand-in for the Unity engine's GameObject (plain: renders nothing): components, activation, messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Holds the components in a list with the Transform at index 0 and passes activation changes
    /// and added components to Engine, which sends the lifecycle messages.
    /// AddComponent(typeof(RectTransform)) swaps the Transform for a RectTransform in place and
    /// keeps its position, parent and children. Unlike Unity, SendMessage does nothing when no
    /// component has the method, where Unity's default option logs an error. It also prefers a
    /// one-parameter overload only when value is non-null and fits that parameter.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool isAsset;            // a prefab asset (Resources): never in the scene, no messages
        internal bool dontDestroyOnLoad;  // set on the root by Object.DontDestroyOnLoad

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null, false) { }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, Transform parent, bool rect)
        {
            _name = name;
            isAsset = Engine.AssetMode > 0;
            var t = rect ? new RectTransform() : new Transform();
            t._gameObject = this;
            components.Add(t);
            t.Attach(parent);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform._parent is null || transform._parent._gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value || destroyed) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform)) return ToRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            components.Add(c);
            c.Attached();
            Engine.Activate(c);
            return c;
        }

        RectTransform ToRectTransform()
        {
            if (transform is RectTransform r) return r;
            var old = transform;
            r = new RectTransform
            {
                _gameObject = this, _localPosition = old._localPosition, _localRotation = old._localRotation,
                _localScale = old._localScale, _parent = old._parent, children = old.children,
            };
            foreach (var child in r.children) child._parent = r;
            if (old._parent is not null) old._parent.children[old._parent.children.IndexOf(old)] = r;
            components[0] = r;
            old.destroyed = true;
            return r;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() => GetComponent(typeof(T)) is T t ? t : default;

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        // Depth-first, self first; inactive objects skipped unless includeInactive.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            foreach (var c in go.components) if (c is T t) list.Add(t);
            foreach (var child in go.transform.children)
                if (includeInactive || child._gameObject._activeSelf) Collect(child._gameObject, includeInactive, list);
        }

        // Calls that method (any visibility, along the type chain) on every MonoBehaviour here that has it.
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                MethodInfo m = null;
                for (var t = c.GetType(); t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                    foreach (var cand in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (cand.Name != methodName) continue;
                        var ps = cand.GetParameters();
                        if (ps.Length == 1 && value != null && ps[0].ParameterType.IsInstanceOfType(value)) { m = cand; break; }
                        if (ps.Length == 0 && m == null) m = cand;
                    }
                if (m != null) Engine.Invoke(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
        }
    }
}
