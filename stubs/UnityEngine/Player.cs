// The host's side of the Unity engine stand-in: runs frames, scripts the pointer and keys, registers scenes and
// Resources prefabs, builds objects as a scene load does, sets serialized fields, resets everything between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Player
    {
        // Hooks for the other parts of the stand-in (set from their module initializers).
        internal static Action PointerStep;   // right after input is latched, before Start
        internal static Action SceneStep;     // scene activation (frame step 8)

        internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static readonly List<string> SceneOrder = new List<string>();   // buildIndex = position here
        internal static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();

        internal static int SceneIndex(string name) => SceneOrder.IndexOf(name);
        internal static string SceneName(int index) => SceneOrder[index];
        internal static Action SceneBuilder(int index) => Scenes[SceneOrder[index]];

        // Destroys every scene root not kept by DontDestroyOnLoad, at once (OnDisable, then OnDestroy).
        internal static void UnloadScene()
        {
            foreach (var root in Engine.Roots.ToArray())
                if (!root.dontDestroyOnLoad) Engine.DestroyNow(root);
        }

        // Live scene roots in order, DontDestroyOnLoad ones included (a snapshot).
        internal static IEnumerable<GameObject> Roots => Engine.Roots.ToArray();

        public static event Action OnReset;
        public static float Time => UnityEngine.Time.time;
        public static bool QuitRequested { get; internal set; }
        public static List<string> Logs { get; } = new List<string>();

        // One frame: clocks, input, Start, Update (tweens and timers tick in their runners' Update), coroutines,
        // scene activation, end of frame (WaitForEndOfFrame, then deferred Destroy).
        public static void Frame(float dt = 1f / 60f)
        {
            // Once the game has quit (Application.Quit), the player runs no more frames.
            if (QuitRequested) return;
            UnityEngine.Time.frameCount++;
            UnityEngine.Time.deltaTime = dt;
            UnityEngine.Time.time += dt;
            UnityEngine.Time.realClock += dt;
            Input.Latch();
            PointerStep?.Invoke();
            Engine.RunStarts();
            Engine.RunUpdates();
            Engine.ResumeCoroutines(false);
            SceneStep?.Invoke();
            Engine.EndFrame();
        }

        public static void Run(float seconds, float dt = 1f / 60f)
        {
            int frames = (int)Math.Ceiling(seconds / dt - 1e-4);
            for (int i = 0; i < frames; i++) Frame(dt);
        }

        public static bool RunUntil(Func<bool> done, float maxSeconds = 60f, float dt = 1f / 60f)
        {
            for (float t = 0; !done(); t += dt)
            {
                if (t >= maxSeconds - 1e-4f) return false;
                Frame(dt);
            }
            return true;
        }

        public static void MouseDown(Vector2 screen) => Input.Press(screen);
        public static void MouseMove(Vector2 screen) => Input.Move(screen);
        public static void MouseUp() => Input.Release();
        public static void PressKey(KeyCode key) => Input.Key(key);
        // A second finger beside the pointer: puts it down at screen or moves it there; null lifts it.
        public static void SecondFinger(Vector2? screen) => Input.Second(screen);

        public static void Tap(Vector2 screen)
        {
            MouseDown(screen);
            Frame();
            MouseUp();
            Frame();
        }

        public static void Drag(Vector2 from, Vector2 to, int steps = 10)
        {
            MouseDown(from);
            Frame();
            for (int i = 1; i <= steps; i++)
            {
                MouseMove(from + (to - from) * ((float)i / steps));
                Frame();
            }
            MouseUp();
            Frame();
        }

        public static void RegisterScene(string name, Action build)
        {
            if (!Scenes.ContainsKey(name)) SceneOrder.Add(name);
            Scenes[name] = build;
        }

        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            Prefabs[path] = build;
            Resources.Forget(path);
        }

        // Runs build as a scene load does: Awake/OnEnable of what it made active run after it returns, in creation order.
        public static void Build(Action build)
        {
            Engine.Suspend++;
            try { build(); }
            finally { Engine.Suspend--; }
            if (Engine.Suspend == 0) Engine.FlushDeferred();
        }

        // What the scene loader does for a serialized field: sets it by name along the type chain (any visibility).
        public static void SetField(object target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null) continue;
                f.SetValue(target, Convert(value, f.FieldType));
                return;
            }
            throw new ArgumentException("No field " + field + " on " + target.GetType().Name);
        }

        static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type.IsArray && value is IEnumerable items)
            {
                var list = items.Cast<object>().ToArray();
                var array = Array.CreateInstance(type.GetElementType(), list.Length);
                for (int i = 0; i < list.Length; i++) array.SetValue(Convert(list[i], type.GetElementType()), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value is IEnumerable elements)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in elements) list.Add(Convert(e, type.GetGenericArguments()[0]));
                return list;
            }
            if (value is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            if (value is Component c && type == typeof(GameObject)) return c.gameObject;
            return System.Convert.ChangeType(value, type);
        }

        // Destroys every object (DontDestroyOnLoad ones too), clears prefabs, scenes, prefs, input, logs and time.
        public static void Reset()
        {
            Engine.Suspend = 0;
            Engine.AssetMode = 0;
            Engine.Deferred.Clear();
            for (int pass = 0; pass < 5 && Engine.Roots.Count > 0; pass++)
                foreach (var root in Engine.Roots.ToArray()) Engine.DestroyNow(root);
            Engine.Roots.Clear();
            Engine.Behaviours.Clear();
            Engine.PendingStart.Clear();
            Engine.Coroutines.Clear();
            Engine.PendingDestroy.Clear();
            Prefabs.Clear();
            Resources.Reset();
            Scenes.Clear();
            SceneOrder.Clear();
            PlayerPrefs.DeleteAll();
            Input.Reset();
            UnityEngine.Time.Reset();
            UnityEngine.Random.Reset();
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Application.Reset();
            QuitRequested = false;
            Logs.Clear();
            OnReset?.Invoke();
        }
    }
}
