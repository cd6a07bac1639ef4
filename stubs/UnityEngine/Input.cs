// Stand-in for Unity's Input, KeyCode, Touch, TouchPhase and the location service: nothing is pressed unless the host or a
// test says so. Stand-in-only setters: Input.SetKey(key, down), Input.SetMouseButton(button, down), Input.mousePosition
// (settable), Input.SetTouches(touches...), Input.SetAxis(name, value). A press or release counts as "Down"/"Up" during the
// next frame (EngineLoop.Step clears these at the end of each frame). Location: a device that grants; Start makes it
// Running; Input.location.lastData holds what the host sets (SetLocation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }

    public struct LocationInfo
    {
        public float latitude { get; set; }
        public float longitude { get; set; }
        public float altitude { get; set; }
        public float horizontalAccuracy { get; set; }
        public float verticalAccuracy { get; set; }
        public double timestamp { get; set; }
    }

    public class LocationService
    {
        public bool isEnabledByUser { get; set; } = true;
        public LocationServiceStatus status { get; private set; }
        public LocationInfo lastData { get; set; }
        public void Start() { this.Start(10f, 10f); }
        public void Start(float _desiredAccuracyInMeters) { this.Start(_desiredAccuracyInMeters, 10f); }
        public void Start(float _desiredAccuracyInMeters, float _updateDistanceInMeters)
        {
            // Status goes straight to Running, or to Failed when isEnabledByUser is false, while
            // Unity first reports Initializing.
            this.status = this.isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
        }
        public void Stop() { this.status = LocationServiceStatus.Stopped; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        private static Touch[] s_touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>
        /// This is always true here, while Unity reports whether the device supports touch.
        /// </summary>
        public static bool touchSupported { get { return true; } }
        public static bool mousePresent { get; set; }
        public static string inputString { get; set; } = "";
        public static LocationService location { get; private set; } = new LocationService();
        public static Vector3 acceleration { get; set; }

        #region Stand-in setters
        public static void SetKey(KeyCode _key, bool _down)
        {
            if (_down && s_held.Add(_key)) { s_down.Add(_key); }
            else if (!_down && s_held.Remove(_key)) { s_up.Add(_key); }
        }
        public static void SetMouseButton(int _button, bool _down) { SetKey(KeyCode.Mouse0 + _button, _down); }
        public static void SetTouches(params Touch[] _touches) { s_touches = _touches ?? new Touch[0]; }
        public static void SetAxis(string _name, float _value) { s_axes[_name] = _value; }

        internal static void EndFrame()
        {
            s_down.Clear();
            s_up.Clear();
            inputString = "";
        }

        internal static void ResetAll()
        {
            s_held.Clear(); s_down.Clear(); s_up.Clear(); s_axes.Clear();
            s_touches = new Touch[0];
            mousePosition = Vector3.zero;
            location = new LocationService();
        }
        #endregion

        public static bool GetKey(KeyCode _key) { return s_held.Contains(_key); }
        public static bool GetKeyDown(KeyCode _key) { return s_down.Contains(_key); }
        public static bool GetKeyUp(KeyCode _key) { return s_up.Contains(_key); }
        public static bool GetKey(string _name) { return GetKey(ParseKey(_name)); }
        public static bool GetKeyDown(string _name) { return GetKeyDown(ParseKey(_name)); }
        public static bool GetKeyUp(string _name) { return GetKeyUp(ParseKey(_name)); }
        /// <summary>
        /// An unknown name gives KeyCode.None here, while Unity throws an ArgumentException. Spaces
        /// are dropped and case is ignored, so "left shift" maps to LeftShift, and a numeric string
        /// such as "1" parses as the raw value 1, not Alpha1.
        /// </summary>
        private static KeyCode ParseKey(string _name)
        {
            KeyCode k;
            return Enum.TryParse(_name.Replace(" ", ""), true, out k) ? k : KeyCode.None;
        }

        public static bool GetMouseButton(int _button) { return GetKey(KeyCode.Mouse0 + _button); }
        public static bool GetMouseButtonDown(int _button) { return GetKeyDown(KeyCode.Mouse0 + _button); }
        public static bool GetMouseButtonUp(int _button) { return GetKeyUp(KeyCode.Mouse0 + _button); }
        public static bool anyKey { get { return s_held.Count > 0; } }
        public static bool anyKeyDown { get { return s_down.Count > 0; } }

        public static float GetAxis(string _name) { float v; return s_axes.TryGetValue(_name, out v) ? v : 0f; }
        /// <summary>
        /// This returns the same set value as GetAxis, while Unity smooths GetAxis for keys and
        /// joysticks but not GetAxisRaw.
        /// </summary>
        public static float GetAxisRaw(string _name) { return GetAxis(_name); }
        public static bool GetButton(string _name) { return GetAxis(_name) != 0f; }
        /// <summary>
        /// This is always false here, as is GetButtonUp, while Unity reports the frame in which a
        /// virtual button was pressed or released.
        /// </summary>
        public static bool GetButtonDown(string _name) { return false; }
        public static bool GetButtonUp(string _name) { return false; }

        public static int touchCount { get { return s_touches.Length; } }
        public static Touch[] touches { get { return s_touches.ToArray(); } }
        public static Touch GetTouch(int _index) { return s_touches[_index]; }
    }
}
