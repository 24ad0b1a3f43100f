using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Each test starts from a fresh engine and fresh game state: no objects, prefs, timers, listeners or models.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        Clear();
    }

    public void Dispose()
    {
        Clear();
    }

    static void Clear()
    {
        Player.Reset();
        Messenger.Cleanup();
        SetTimeout.RemoveAll();
        WidgetManager.currentWidgetName = null;
        foreach (var type in typeof(GameModel).Assembly.GetTypes())
        {
            if (type.BaseType != null && type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(Singleton<>))
            {
                type.BaseType.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
        }
    }
}

/// <summary>
/// Builds objects the way a scene or a prefab would hold them.
/// </summary>
public static class Kit
{
    /// <summary>A UI object with a RectTransform of the given size at a local position under parent.</summary>
    public static GameObject Node(string name, Transform parent = null, float x = 0, float y = 0, float w = 100, float h = 100)
    {
        var go = new GameObject(name, typeof(RectTransform));
        var rect = (RectTransform)go.transform;
        if (parent != null)
        {
            rect.SetParent(parent, false);
        }
        rect.sizeDelta = new Vector2(w, h);
        rect.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>A node carrying component T (and an Image, as UI objects have).</summary>
    public static T Node<T>(string name, Transform parent = null, float x = 0, float y = 0, float w = 100, float h = 100) where T : Component
    {
        var go = Node(name, parent, x, y, w, h);
        if (!typeof(Graphic).IsAssignableFrom(typeof(T)))
        {
            go.AddComponent<Image>();
        }
        return typeof(T) == typeof(RectTransform) || typeof(T) == typeof(Transform) ? go.GetComponent<T>() : go.AddComponent<T>();
    }

    /// <summary>The screen-space canvas: 1920x1080 centred on the screen, with the main camera.</summary>
    public static RectTransform Canvas(string name = "Canvas")
    {
        var canvas = Node<Canvas>(name, null, 960, 540, 1920, 1080);
        canvas.GetComponent<Image>().raycastTarget = false;
        new GameObject("Main Camera").AddComponent<Camera>();
        return (RectTransform)canvas.transform;
    }

    /// <summary>
    /// A Screen Space - Camera canvas: the main camera (orthographic, size 5.4, at the origin) drives it to 1920x1080
    /// at scale 0.01 around the origin, so world units are 100 screen pixels.
    /// </summary>
    public static RectTransform CameraCanvas(string name = "Canvas")
    {
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 5.4f;
        var canvas = Node<Canvas>(name);
        canvas.GetComponent<Image>().raycastTarget = false;
        canvas.worldCamera = camera;
        return (RectTransform)canvas.transform;
    }

    /// <summary>
    /// Fills every empty serialized field of c that holds objects (a GameObject, a component, or an array or list
    /// of them) with new children named after the field: counts names the length of a list field (default 3).
    /// The game's own components made this way are wired too, one level down (but for UGUIDrag).
    /// </summary>
    public static T Wire<T>(T c, params (string field, int count)[] counts) where T : Component
    {
        Wire(c, 2, counts);
        return c;
    }

    static void Wire(Component c, int depth, (string field, int count)[] counts)
    {
        for (var type = c.GetType(); type != null && type.Assembly == typeof(GameModel).Assembly; type = type.BaseType)
        {
            foreach (var f in type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                {
                    continue;
                }
                var value = f.GetValue(c);
                int count = 3;
                foreach (var pair in counts)
                {
                    if (pair.field == f.Name)
                    {
                        count = pair.count;
                    }
                }
                var element = f.FieldType.IsArray ? f.FieldType.GetElementType()
                    : f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) ? f.FieldType.GetGenericArguments()[0] : null;
                if (element != null && Makeable(element) && (value == null || ((ICollection)value).Count == 0))
                {
                    var items = new List<object>();
                    for (int i = 0; i < count; i++)
                    {
                        items.Add(Make(element, f.Name + i, c.transform, depth));
                    }
                    Player.SetField(c, f.Name, items);
                }
                else if (element == null && Makeable(f.FieldType) && (value == null || (value is UnityEngine.Object o && !o)))
                {
                    Player.SetField(c, f.Name, Make(f.FieldType, f.Name, c.transform, depth));
                }
            }
        }
    }

    static bool Makeable(Type t)
    {
        return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Component));
    }

    static object Make(Type t, string name, Transform parent, int depth)
    {
        var go = Node(name, parent);
        if (t == typeof(GameObject) || t == typeof(Transform) || t == typeof(RectTransform))
        {
            go.AddComponent<Image>();
            return t == typeof(GameObject) ? go : go.transform;
        }
        if (!typeof(Graphic).IsAssignableFrom(t))
        {
            go.AddComponent<Image>();
        }
        var made = go.GetComponent(t) ?? go.AddComponent(t);
        // A drag's dragingParentNode stays empty unless the test gives it one.
        if (depth > 1 && t.Assembly == typeof(GameModel).Assembly && t != typeof(UGUIDrag))
        {
            Wire(made, depth - 1, new (string, int)[0]);
        }
        return made;
    }

    /// <summary>
    /// A field of an object by name, along its type chain (default when it has none); a GameObject or component
    /// read as a Transform gives its transform.
    /// </summary>
    public static T Get<T>(object target, string field)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var f = type.GetField(field, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null)
            {
                var value = f.GetValue(target);
                if (typeof(T) == typeof(Transform) && value != null)
                {
                    value = value is GameObject go ? go.transform : ((Component)value).transform;
                }
                return (T)value;
            }
        }
        return default(T);
    }

    /// <summary>The active object of that name in the scene, or null.</summary>
    public static GameObject Find(string name)
    {
        foreach (var t in Object.FindObjectsOfType<Transform>())
        {
            if (t.name == name)
            {
                return t.gameObject;
            }
        }
        return null;
    }

    /// <summary>Registers the SceneManger prefab with its two masks, as the game's Resources hold it.</summary>
    public static void RegisterSceneManger()
    {
        Player.RegisterPrefab("UIPrefab/Others/SceneManger", () =>
        {
            var manager = Node<SceneManger>("SceneManger");
            Player.SetField(manager, "mask", Node("mask", manager.transform));
            Player.SetField(manager, "maskAndroid", Node("maskAndroid", manager.transform));
            return manager.gameObject;
        });
    }

    /// <summary>Registers the hint finger's prefab: its frame animation has two frames, and it never takes a tap.</summary>
    public static void RegisterFinger()
    {
        Player.RegisterPrefab("UIPrefab/Others/Finger", () =>
        {
            var finger = Wire(Node<FingerView>("Finger"));
            var frames = Get<FrameAnimation>(finger, "_animation");
            frames.gameObject.AddComponent<DynamicAsset>();
            frames.SpriteUrl = new List<string> { "finger1.png", "finger2.png" };
            foreach (var graphic in finger.GetComponentsInChildren<Graphic>(true))
            {
                graphic.raycastTarget = false;
            }
            return finger.gameObject;
        });
    }

    /// <summary>Registers a view or widget prefab at its Resources path, wired by Wire; setUp adjusts it.</summary>
    public static void RegisterView<T>(System.Action<T> setUp = null, params (string field, int count)[] counts) where T : Component
    {
        string folder = typeof(BaseWidget).IsAssignableFrom(typeof(T)) ? "UIPrefab/Widgets/" : "UIPrefab/Views/";
        Player.RegisterPrefab(folder + typeof(T), () =>
        {
            var view = Wire(Node<T>(typeof(T).ToString(), null, 0, 0, 1920, 1080), counts);
            setUp?.Invoke(view);
            return view.gameObject;
        });
    }

    /// <summary>The screen point at the centre of an object, through the main camera (overlay: world units are screen pixels).</summary>
    public static Vector2 At(Component c)
    {
        return At(c.gameObject);
    }

    /// <summary>The screen point at the centre of an object.</summary>
    public static Vector2 At(GameObject go)
    {
        var camera = Camera.main;
        return camera != null ? camera.WorldToScreenPoint(go.transform.position) : go.transform.position;
    }
}
