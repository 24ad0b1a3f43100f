// Stand-in for the Unity engine's Object (plain: renders nothing): names, Unity null semantics, Destroy, Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        readonly int _id = ++_nextId;
        internal string _name = "";
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c._gameObject?._name : _name; }
            set { if (this is Component c) c._gameObject._name = value; else _name = value; }
        }

        internal Object MemberwiseCloneObject() => (Object)MemberwiseClone();
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override int GetHashCode() => _id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && this == null;

        // Unity null: a destroyed object equals null and tests false.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null, bNull = (object)b == null;
            if (aNull && bNull) return true;
            if (bNull) return a.destroyed;
            if (aNull) return b.destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;

        public static void Destroy(Object obj)
        {
            if (obj && !Engine.PendingDestroy.Contains(obj)) Engine.PendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?._gameObject;
            if (go) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static Object Instantiate(Object original)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            return Engine.Clone(original);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            var all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            // Only Component instances under the scene roots are collected, so
            // FindObjectsOfType<GameObject>() gives an empty array here, unlike Unity, which
            // returns the active GameObjects.
            foreach (var root in Engine.Roots.ToArray())
                foreach (var c in root.GetComponentsInChildren<Component>())
                    if (c is T t) found.Add(t);
            return found.ToArray();
        }
    }
}
