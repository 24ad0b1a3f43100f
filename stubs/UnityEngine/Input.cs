// Stand-in for the Unity engine's Input: the host's scripted mouse (Player.MouseDown/Move/Up, PressKey), latched each frame.
// The pointer is a finger: while held it is touch 0; the host's second finger (Player.SecondFinger), while down, is the next.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // What the host set since the last frame; latched at the start of the next one.
        static Vector3 _rawPosition;
        static bool _rawHeld, _pendingDown, _pendingUp;
        static readonly HashSet<KeyCode> _pendingKeys = new HashSet<KeyCode>();
        static Vector2? _rawSecond;

        static Vector3 _position;
        static bool _held, _down, _up;
        static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        // Where each finger was at the last latch (null: not down), and the touches latched from them.
        static Vector2? _lastPointer, _lastSecond;
        static Touch[] _touches = new Touch[0];

        public static Vector3 mousePosition => _position;
        public static bool GetMouseButton(int button) => button == 0 && _held;
        public static bool GetMouseButtonDown(int button) => button == 0 && _down;
        public static bool GetMouseButtonUp(int button) => button == 0 && _up;
        public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);
        public static int touchCount => _touches.Length;
        public static Touch[] touches => (Touch[])_touches.Clone();
        public static bool multiTouchEnabled { get; set; } = true;

        internal static void Move(Vector2 screen) => _rawPosition = screen;
        internal static void Press(Vector2 screen) { _rawPosition = screen; _rawHeld = true; _pendingDown = true; }
        internal static void Release() { if (_rawHeld) { _rawHeld = false; _pendingUp = true; } }
        internal static void Key(KeyCode key) => _pendingKeys.Add(key);
        internal static void Second(Vector2? screen) => _rawSecond = screen;

        internal static void Latch()
        {
            _position = _rawPosition;
            _held = _rawHeld;
            _down = _pendingDown;
            _up = _pendingUp;
            _pendingDown = _pendingUp = false;
            _keysDown.Clear();
            _keysDown.UnionWith(_pendingKeys);
            _pendingKeys.Clear();
            var touches = new List<Touch>();
            Track(touches, ref _lastPointer, _held ? _position : (Vector2?)null);
            Track(touches, ref _lastSecond, _rawSecond);
            _touches = touches.ToArray();
        }

        // A finger down now is a touch: Began where it went down, then Moved by its move since the last latch, or Stationary.
        static void Track(List<Touch> touches, ref Vector2? last, Vector2? now)
        {
            if (now is Vector2 at)
            {
                var delta = last.HasValue ? at - last.Value : Vector2.zero;
                var phase = !last.HasValue ? TouchPhase.Began : delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
                touches.Add(new Touch { position = at, deltaPosition = delta, phase = phase });
            }
            last = now;
        }

        internal static void Reset()
        {
            _rawPosition = _position = Vector3.zero;
            _rawHeld = _pendingDown = _pendingUp = _held = _down = _up = false;
            _pendingKeys.Clear();
            _keysDown.Clear();
            _rawSecond = _lastPointer = _lastSecond = null;
            _touches = new Touch[0];
            multiTouchEnabled = true;
        }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2 }

    public enum KeyCode { Escape = 27 }
}
