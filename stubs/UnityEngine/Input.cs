// Stand-in for the Unity engine's Input: the host's scripted mouse (Player.MouseDown/Move/Up, PressKey), latched each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // What the host set since the last frame; latched at the start of the next one.
        static Vector3 _rawPosition;
        static bool _rawHeld, _pendingDown, _pendingUp;
        static readonly HashSet<KeyCode> _pendingKeys = new HashSet<KeyCode>();

        static Vector3 _position;
        static bool _held, _down, _up;
        static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition => _position;
        public static bool GetMouseButton(int button) => button == 0 && _held;
        public static bool GetMouseButtonDown(int button) => button == 0 && _down;
        public static bool GetMouseButtonUp(int button) => button == 0 && _up;
        public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static bool multiTouchEnabled { get; set; } = true;

        internal static void Move(Vector2 screen) => _rawPosition = screen;
        internal static void Press(Vector2 screen) { _rawPosition = screen; _rawHeld = true; _pendingDown = true; }
        internal static void Release() { if (_rawHeld) { _rawHeld = false; _pendingUp = true; } }
        internal static void Key(KeyCode key) => _pendingKeys.Add(key);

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
        }

        internal static void Reset()
        {
            _rawPosition = _position = Vector3.zero;
            _rawHeld = _pendingDown = _pendingUp = _held = _down = _up = false;
            _pendingKeys.Clear();
            _keysDown.Clear();
            multiTouchEnabled = true;
        }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase { Moved = 1 }

    public enum KeyCode { Escape = 27 }
}
