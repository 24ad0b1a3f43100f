// Stand-in for the Unity engine's Resources: prefabs are the host's (Player.RegisterPrefab), built once as assets;
// art and audio with nothing registered come back as blank placeholders of the asked type.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(string, Type), Object> _placeholders = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            var prefab = Prefab(path);
            if (prefab != null)
            {
                if (type.IsAssignableFrom(typeof(GameObject))) return prefab;
                return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : null;
            }
            if (_placeholders.TryGetValue((path, type), out var cached)) return cached;
            Object made = null;
            // An unregistered path asked as Texture, Texture2D, Sprite or AudioClip gives a blank
            // placeholder, cached per path and type, unlike Unity, which returns null when no
            // asset exists.
            if (type == typeof(Texture2D) || type == typeof(Texture)) made = new Texture2D(4, 4);
            else if (type == typeof(Sprite)) made = Sprite.Create(new Texture2D(4, 4) { name = path }, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            else if (type == typeof(AudioClip)) made = new AudioClip { length = 1 };
            if (made == null) return null;
            made.name = path;
            return _placeholders[(path, type)] = made;
        }

        internal static GameObject Prefab(string path)
        {
            if (_prefabs.TryGetValue(path, out var go) && go) return go;
            if (!Player.Prefabs.TryGetValue(path, out var build)) return null;
            Engine.AssetMode++;
            try { go = build(); }
            finally { Engine.AssetMode--; }
            return _prefabs[path] = go;
        }

        internal static void Forget(string path) => _prefabs.Remove(path);

        internal static void Reset()
        {
            _prefabs.Clear();
            _placeholders.Clear();
        }
    }
}
