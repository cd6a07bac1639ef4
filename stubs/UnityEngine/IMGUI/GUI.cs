// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUILayoutOption, GUIStyle, GUISkin): nothing is
// drawn; controls return what they were given. A button returns true only when a click was queued for its text
// (GUI.QueueClick, stand-in only: what the host's input does for an OnGUI panel).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(string _styleName) { this.name = _styleName; }
        /// <summary>
        /// Only name, fontSize, fontStyle, alignment, wordWrap and richText are copied, so font
        /// stays null, while Unity's copy constructor copies every setting of the source style.
        /// </summary>
        public GUIStyle(GUIStyle _other) { this.name = _other.name; this.fontSize = _other.fontSize; this.fontStyle = _other.fontStyle; this.alignment = _other.alignment; this.wordWrap = _other.wordWrap; this.richText = _other.richText; }
        public string name { get; set; } = string.Empty;
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; } = true;
        public Font font { get; set; }
        public static GUIStyle none { get { return new GUIStyle(); } }
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle label { get; set; } = new GUIStyle("label");
        public GUIStyle button { get; set; } = new GUIStyle("button");
        public GUIStyle box { get; set; } = new GUIStyle("box");
        public GUIStyle textField { get; set; } = new GUIStyle("textfield");
        public GUIStyle toggle { get; set; } = new GUIStyle("toggle");
        public GUIStyle window { get; set; } = new GUIStyle("window");
        public Font font { get; set; }
    }

    public sealed class GUILayoutOption
    {
        public enum Type { Width, Height, MinWidth, MaxWidth, MinHeight, MaxHeight, ExpandWidth, ExpandHeight }
        public readonly Type type;
        public readonly object value;
        internal GUILayoutOption(Type _type, object _value) { this.type = _type; this.value = _value; }
    }

    public class GUI
    {
        private static readonly List<string> clicks = new List<string>();
        private static GUISkin s_Skin;

        public static GUISkin skin { get { if (s_Skin == null) s_Skin = ScriptableObject.CreateInstance<GUISkin>(); return s_Skin; } set { s_Skin = value; } }
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static int depth { get; set; }
        public static bool changed { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        /// <summary>Stand-in only: the next enabled button drawn with this text reports a click.</summary>
        public static void QueueClick(string _buttonText) { clicks.Add(_buttonText); }

        internal static bool TakeClick(string _text)
        {
            if (!enabled || _text == null || !clicks.Remove(_text)) return false;
            changed = true;
            return true;
        }

        public static bool Button(Rect _position, string _text) { return TakeClick(_text); }
        public static bool Button(Rect _position, string _text, GUIStyle _style) { return TakeClick(_text); }
        public static void Label(Rect _position, string _text) { }
        public static void Label(Rect _position, string _text, GUIStyle _style) { }
        public static void Box(Rect _position, string _text) { }
        public static void DrawTexture(Rect _position, Texture _image) { }
        public static string TextField(Rect _position, string _text) { return _text; }
        public static bool Toggle(Rect _position, bool _value, string _text) { return TakeClick(_text) ? !_value : _value; }
        public static void BeginGroup(Rect _position) { }
        public static void EndGroup() { }
    }

    public class GUILayout
    {
        public static GUILayoutOption Width(float _width) { return new GUILayoutOption(GUILayoutOption.Type.Width, _width); }
        public static GUILayoutOption Height(float _height) { return new GUILayoutOption(GUILayoutOption.Type.Height, _height); }
        public static GUILayoutOption MinWidth(float _minWidth) { return new GUILayoutOption(GUILayoutOption.Type.MinWidth, _minWidth); }
        public static GUILayoutOption MinHeight(float _minHeight) { return new GUILayoutOption(GUILayoutOption.Type.MinHeight, _minHeight); }
        public static GUILayoutOption ExpandWidth(bool _expand) { return new GUILayoutOption(GUILayoutOption.Type.ExpandWidth, _expand); }
        public static GUILayoutOption ExpandHeight(bool _expand) { return new GUILayoutOption(GUILayoutOption.Type.ExpandHeight, _expand); }

        public static void Label(string _text, params GUILayoutOption[] _options) { }
        public static void Label(string _text, GUIStyle _style, params GUILayoutOption[] _options) { }
        public static void Label(Texture _image, params GUILayoutOption[] _options) { }
        public static void Box(string _text, params GUILayoutOption[] _options) { }
        public static bool Button(string _text, params GUILayoutOption[] _options) { return GUI.TakeClick(_text); }
        public static bool Button(string _text, GUIStyle _style, params GUILayoutOption[] _options) { return GUI.TakeClick(_text); }
        public static bool Toggle(bool _value, string _text, params GUILayoutOption[] _options) { return GUI.TakeClick(_text) ? !_value : _value; }
        public static string TextField(string _text, params GUILayoutOption[] _options) { return _text; }
        public static string TextField(string _text, int _maxLength, params GUILayoutOption[] _options) { return _text; }
        public static string TextArea(string _text, params GUILayoutOption[] _options) { return _text; }
        public static void Space(float _pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] _options) { }
        public static void BeginHorizontal(GUIStyle _style, params GUILayoutOption[] _options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] _options) { }
        public static void BeginVertical(GUIStyle _style, params GUILayoutOption[] _options) { }
        public static void EndVertical() { }
        public static void BeginArea(Rect _screenRect) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 _scrollPosition, params GUILayoutOption[] _options) { return _scrollPosition; }
        public static void EndScrollView() { }
    }
}
