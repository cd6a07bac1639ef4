// Stand-in for Unity's Debug and LogType: log lines go to standard output ("Warning: "/"Error: " prefixes) and to
// Application.logMessageReceived; Assert logs failures; drawing calls do nothing (no screen).
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>
        /// This property can be set here and stays false until it is set; Unity's isDebugBuild is
        /// read-only.
        /// </summary>
        public static bool isDebugBuild { get; set; }
        public static bool developerConsoleVisible { get; set; }

        /// <summary>
        /// The context argument is ignored here; Unity uses it to highlight that object when the
        /// console message is selected.
        /// </summary>
        internal static void Write(LogType _type, object _message, Object _context)
        {
            string text = _message == null ? "Null" : _message.ToString();
            string prefix = _type == LogType.Log ? "" : (_type == LogType.Warning ? "Warning: " : (_type == LogType.Exception ? "Exception: " : "Error: "));
            Console.Out.WriteLine(prefix + text);
            Application.RaiseLog(text, _type == LogType.Exception || _type == LogType.Error ? Environment.StackTrace : "", _type);
        }

        public static void Log(object _message) { Write(LogType.Log, _message, null); }
        public static void Log(object _message, Object _context) { Write(LogType.Log, _message, _context); }
        public static void LogFormat(string _format, params object[] _args) { Write(LogType.Log, string.Format(_format, _args), null); }
        public static void LogFormat(Object _context, string _format, params object[] _args) { Write(LogType.Log, string.Format(_format, _args), _context); }
        public static void LogWarning(object _message) { Write(LogType.Warning, _message, null); }
        public static void LogWarning(object _message, Object _context) { Write(LogType.Warning, _message, _context); }
        public static void LogWarningFormat(string _format, params object[] _args) { Write(LogType.Warning, string.Format(_format, _args), null); }
        public static void LogError(object _message) { Write(LogType.Error, _message, null); }
        public static void LogError(object _message, Object _context) { Write(LogType.Error, _message, _context); }
        public static void LogErrorFormat(string _format, params object[] _args) { Write(LogType.Error, string.Format(_format, _args), null); }
        public static void LogException(Exception _exception) { Write(LogType.Exception, _exception, null); }
        public static void LogException(Exception _exception, Object _context) { Write(LogType.Exception, _exception, _context); }
        public static void LogAssertion(object _message) { Write(LogType.Assert, _message, null); }

        public static void Assert(bool _condition) { if (!_condition) { Write(LogType.Assert, "Assertion failed", null); } }
        public static void Assert(bool _condition, object _message) { if (!_condition) { Write(LogType.Assert, _message, null); } }
        public static void Assert(bool _condition, string _message) { if (!_condition) { Write(LogType.Assert, _message, null); } }
        public static void Assert(bool _condition, object _message, Object _context) { if (!_condition) { Write(LogType.Assert, _message, _context); } }
        public static void AssertFormat(bool _condition, string _format, params object[] _args) { if (!_condition) { Write(LogType.Assert, string.Format(_format, _args), null); } }

        /// <summary>
        /// Does nothing in this stub; Unity pauses the editor here.
        /// </summary>
        public static void Break() { }
        public static void ClearDeveloperConsole() { }
        public static void DrawLine(Vector3 _start, Vector3 _end) { }
        public static void DrawLine(Vector3 _start, Vector3 _end, Color _color) { }
        public static void DrawLine(Vector3 _start, Vector3 _end, Color _color, float _duration) { }
        public static void DrawLine(Vector3 _start, Vector3 _end, Color _color, float _duration, bool _depthTest) { }
        public static void DrawRay(Vector3 _start, Vector3 _dir) { }
        public static void DrawRay(Vector3 _start, Vector3 _dir, Color _color) { }
        public static void DrawRay(Vector3 _start, Vector3 _dir, Color _color, float _duration) { }
        public static void DrawRay(Vector3 _start, Vector3 _dir, Color _color, float _duration, bool _depthTest) { }
    }
}
