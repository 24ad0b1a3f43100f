// Stand-in for the Unity engine's player internals (plain: renders nothing): scene objects, message methods,
// lifecycle, coroutines, deferred Destroy and Instantiate's deep clone. Driven by Player.Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the scene's roots, awoken behaviours, pending Start calls, coroutines and pending
    /// destroys in static lists. RunStarts, RunUpdates, ResumeCoroutines and EndFrame walk these
    /// lists each frame. GameObject and the components call Activate, ActiveChanged and DestroyNow
    /// as objects are added, switched or removed. While Suspend is above zero, Awake and OnEnable
    /// are queued in Deferred until FlushDeferred runs them.
    /// </summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();        // scene roots, in order
        internal static readonly List<Behaviour> Behaviours = new List<Behaviour>();     // awoken scene behaviours, in order
        internal static readonly List<Behaviour> PendingStart = new List<Behaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();
        internal static readonly List<Component> Deferred = new List<Component>();
        internal static int AssetMode;   // > 0 while a prefab asset is built
        internal static int Suspend;     // > 0 inside Player.Build: Awake/OnEnable wait for its end

        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

        // ---- message methods: found along the whole type chain (private base methods too), most derived first.
        internal static void Send(Component c, string message)
        {
            var type = c.GetType();
            if (!_messages.TryGetValue((type, message), out var m))
            {
                for (var t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
                    m = t.GetMethod(message, Declared, null, Type.EmptyTypes, null);
                _messages[(type, message)] = m;
            }
            if (m != null) Invoke(c, m, null);
        }

        internal static void Invoke(Component c, MethodInfo m, object[] args)
        {
            try
            {
                var result = m.Invoke(c, args);
                // Any message whose method returns an IEnumerator is started as a coroutine here,
                // Awake and Update included. Unity lets only some messages, such as Start, be
                // coroutines.
                if (result is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        // ---- lifecycle
        internal static void Activate(Component c)
        {
            if (c.destroyed || c._gameObject.isAsset || !(c is Behaviour b)) return;
            if (Suspend > 0)
            {
                if (!c.deferred) { c.deferred = true; Deferred.Add(c); }
                return;
            }
            if (!c._gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Behaviours.Add(b);
                PendingStart.Add(b);
                Send(b, "Awake");
                if (b.destroyed || !b._gameObject.activeInHierarchy) return;
            }
            if (b._enabled && !b.enabledCalled)
            {
                b.enabledCalled = true;
                Send(b, "OnEnable");
            }
        }

        internal static void Deactivate(Component c)
        {
            if (c is Behaviour b && b.enabledCalled)
            {
                b.enabledCalled = false;
                Send(b, "OnDisable");
            }
        }

        internal static void FlushDeferred()
        {
            var list = Deferred.ToArray();
            Deferred.Clear();
            foreach (var c in list) c.deferred = false;
            foreach (var c in list) Activate(c);
        }

        // After activeSelf or the parent changed: Awake/OnEnable or OnDisable (and stop coroutines) over the subtree.
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive || go.isAsset) return;
            if (now) ActivateTree(go); else DeactivateTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            foreach (var c in go.components.ToArray()) Activate(c);
            foreach (var child in go.transform.children.ToArray())
                if (child._gameObject._activeSelf) ActivateTree(child._gameObject);
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                Deactivate(c);
                if (c is MonoBehaviour m) StopCoroutines(m, null);
            }
            foreach (var child in go.transform.children.ToArray())
                if (child._gameObject._activeSelf) DeactivateTree(child._gameObject);
        }

        // ---- frame steps
        internal static void RunStarts()
        {
            for (int i = 0; i < PendingStart.Count; i++)
            {
                var b = PendingStart[i];
                if (b.destroyed || b.started || !b._enabled || !b._gameObject.activeInHierarchy) continue;
                b.started = true;
                Send(b, "Start");
            }
            PendingStart.RemoveAll(b => b.destroyed || b.started);
        }

        internal static void RunUpdates()
        {
            foreach (var b in Behaviours.ToArray())
                if (!b.destroyed && b.started && b.enabledCalled) Send(b, "Update");
        }

        internal static void EndFrame()
        {
            ResumeCoroutines(true);
            for (int pass = 0; pass < 10 && PendingDestroy.Count > 0; pass++)
            {
                var list = PendingDestroy.ToArray();
                PendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            Behaviours.RemoveAll(b => b.destroyed);
            Coroutines.RemoveAll(c => c.done);
        }

        // ---- destroy
        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject go) DestroyGameObject(go);
            else if (o is Transform) Debug.LogError("Can't destroy Transform component of " + o.name);
            else if (o is Component c)
            {
                Deactivate(c);
                if (c is MonoBehaviour m) StopCoroutines(m, null);
                if (c is Behaviour b && b.awoken) Send(b, "OnDestroy");
                c._gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            var all = new List<Component>(go.GetComponentsInChildren<Component>(true));
            foreach (var c in all)
            {
                Deactivate(c);
                if (c is MonoBehaviour m) StopCoroutines(m, null);
            }
            foreach (var c in all)
                if (c is Behaviour b && b.awoken && !b.destroyed) Send(b, "OnDestroy");
            go.transform.Detach();
            foreach (var c in go.GetComponentsInChildren<Component>(true))
            {
                c.destroyed = true;
                c._gameObject.destroyed = true;
            }
        }

        // ---- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (!owner || !owner._gameObject.activeInHierarchy || owner._gameObject.isAsset)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner?.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in Coroutines)
                if (co.owner == owner && (routine == null || co.routine == routine)) co.done = true;
        }

        // Stops the coroutine StartCoroutine returned, if this behaviour started it; null throws, as in Unity.
        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (routine.owner == owner) routine.done = true;
        }

        // Runs the coroutine up to its next yield; nested IEnumerators run inside it.
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                var y = top.Current;
                if (y is CustomYieldInstruction custom)
                {
                    if (!custom.keepWaiting) continue;
                }
                else if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = y;
                co.waitFrame = Time.frameCount + 1;
                return;
            }
        }

        internal static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in Coroutines.ToArray())
            {
                if (co.done || (co.wait is WaitForEndOfFrame) != endOfFrame || !Ready(co, endOfFrame)) continue;
                co.wait = null;
                Step(co);
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (endOfFrame) return true;
            switch (co.wait)
            {
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                case AsyncOperation op: return op.isDone && Time.frameCount >= co.waitFrame;
                case Coroutine other: return other.done && Time.frameCount >= co.waitFrame;
                default: return Time.frameCount >= co.waitFrame;
            }
        }

        // ---- Instantiate: deep clone of the subtree, serialized fields copied, references inside it remapped.
        internal static Object Clone(Object original)
        {
            var srcGo = original as GameObject ?? (original as Component)?._gameObject;
            if (srcGo == null)
            {
                var copy = (Object)original.MemberwiseCloneObject();
                copy._name = original._name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(srcGo, null, map);
            foreach (var pair in map)
                if (pair.Key is Component sc && !(sc is Transform))
                    CopyFields(sc, pair.Value, map, 0);
            var st = srcGo.transform;
            root.transform._localPosition = st.position;
            root.transform._localRotation = st.rotation;
            root.transform._localScale = st.lossyScale;
            root._name = srcGo._name + "(Clone)";
            if (root.activeInHierarchy) ActivateTree(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var st = src.transform;
            var go = new GameObject(src._name, parent, st is RectTransform) { _activeSelf = src._activeSelf };
            var t = go.transform;
            t._localPosition = st._localPosition;
            t._localRotation = st._localRotation;
            t._localScale = st._localScale;
            if (st is RectTransform sr && t is RectTransform r) { r._sizeDelta = sr._sizeDelta; r.stretch = sr.stretch; }
            map[src] = go;
            map[st] = t;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._gameObject = go;
                if (c is Behaviour b) ((Behaviour)copy)._enabled = b._enabled;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in st.children) CopyTree(child._gameObject, t, map);
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
        static readonly object Skip = new object();

        // Serialized = public or [SerializeField], not static, not readonly, not [NonSerialized]; the engine's own bases are left out.
        static FieldInfo[] SerializedFields(Type type)
        {
            if (_fields.TryGetValue(type, out var list)) return list;
            var found = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        found.Add(f);
            return _fields[type] = found.ToArray();
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                var v = CopyValue(f.GetValue(src), map, depth);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the clone. Unity's serializer would give a field of a
            // plain [Serializable] class a new instance instead.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    var e = CopyValue(a.GetValue(i), map, depth);
                    if (e != Skip) copy.SetValue(e, i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v)
                {
                    var e = CopyValue(item, map, depth);
                    copy.Add(e == Skip ? null : e);
                }
                return copy;
            }
            if (depth < 10 && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
                && t.Namespace?.StartsWith("System") != true)
            {
                var copy = Activator.CreateInstance(t, true);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            return Skip;
        }
    }
}
