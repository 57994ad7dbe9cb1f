// Stand-in for the Unity engine: Input (fed by the host or a test), Touch, TouchPhase and KeyCode.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        I = 105,
        O = 111,
        P = 112,
        R = 114
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public class Input
    {
        private static Vector3 _mousePosition;
        private static bool _mouseDown;
        private static bool _mouseWasDown;
        private static Touch[] _touches = new Touch[0];
        private static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _keysBefore = new HashSet<KeyCode>();

        public static Vector3 mousePosition => _mousePosition;

        public static int touchCount => _touches.Length;

        public static Touch[] touches => (Touch[])_touches.Clone();

        public static bool GetMouseButton(int button)
        {
            // Only button 0 is tracked, so any other button always reads as up, unlike Unity,
            // which tracks the right and middle buttons too.
            return button == 0 && _mouseDown;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && _mouseDown && !_mouseWasDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !_mouseDown && _mouseWasDown;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _keys.Contains(key) && !_keysBefore.Contains(key);
        }

        /// <summary>A one-character name is that key ("p", "1"); a longer one is a KeyCode name.</summary>
        public static bool GetKeyDown(string name)
        {
            if (name.Length == 1)
            {
                return GetKeyDown((KeyCode)char.ToLowerInvariant(name[0]));
            }
            // A name that is neither one character nor a KeyCode name gives false here, unlike
            // Unity, which throws an ArgumentException.
            return Enum.TryParse(name, true, out KeyCode key) && GetKeyDown(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !_keys.Contains(key) && _keysBefore.Contains(key);
        }

        /// <summary>Host feed: whether a key is held, from the next frame on (Down/Up come from the change).</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                _keys.Add(key);
            }
            else
            {
                _keys.Remove(key);
            }
        }

        /// <summary>Host feed: the touches of the next frame only.</summary>
        public static void SetTouches(params Touch[] touches)
        {
            _touches = touches ?? new Touch[0];
        }

        internal static void EndFrame()
        {
            _mouseWasDown = _mouseDown;
            _keysBefore.Clear();
            _keysBefore.UnionWith(_keys);
            _touches = new Touch[0];
        }

        internal static void Reset()
        {
            _mousePosition = Vector3.zero;
            _mouseDown = false;
            _keys.Clear();
            EndFrame();
        }
    }
}
