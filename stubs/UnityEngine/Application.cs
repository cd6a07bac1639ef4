// Stand-in for Unity's Application, RuntimePlatform, SystemLanguage, NetworkReachability, SystemInfo, Screen and
// SleepTimeout: an Android player (not the editor). Stand-in-only: Application.persistentDataPath is settable (the host
// sets the data folder; default: a "persistent" folder under the temp folder), Application.openedUrls records OpenURL,
// Application.quitRequested is set by Quit (the host stops), Screen.SetResolution sets width/height.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        private static string s_persistentDataPath;
        public delegate void LogCallback(string _condition, string _stackTrace, LogType _type);

        public static string persistentDataPath
        {
            get
            {
                if (s_persistentDataPath == null) { persistentDataPath = Path.Combine(Path.GetTempPath(), "persistent"); }
                return s_persistentDataPath;
            }
            set
            {
                s_persistentDataPath = value;
                // Unlike Unity, where this path is read-only, setting it here also creates the
                // folder and calls PlayerPrefs.ClearCache.
                Directory.CreateDirectory(value);
                PlayerPrefs.ClearCache();
            }
        }
        public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        /// <summary>
        /// This stub always reports false, whereas Unity reports true when running inside the
        /// editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        /// <summary>
        /// This stub always reports true, whereas Unity reports false in edit mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get; set; } = true;
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.company.game";
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "Company";
        public static string unityVersion { get { return "2017.4.0f1"; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        public static readonly List<string> openedUrls = new List<string>();
        public static bool quitRequested { get; set; }

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        internal static void RaiseLog(string _condition, string _stackTrace, LogType _type)
        {
            LogCallback a = logMessageReceived, b = logMessageReceivedThreaded;
            if (a != null) { a(_condition, _stackTrace, _type); }
            if (b != null) { b(_condition, _stackTrace, _type); }
        }

        /// <summary>
        /// This stub only appends the URL to openedUrls, whereas Unity hands it to the system to
        /// open.
        /// </summary>
        public static void OpenURL(string _url) { openedUrls.Add(_url); }
        /// <summary>
        /// Both Quit overloads only set quitRequested here, whereas Unity ends the player.
        /// </summary>
        public static void Quit() { quitRequested = true; }
        public static void Quit(int _exitCode) { quitRequested = true; }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "Stand-in Android device";
        public static string deviceName { get; set; } = Environment.MachineName;
        public static string deviceUniqueIdentifier { get; set; } = "standin-device-0001";
        public static string graphicsDeviceName { get; set; } = "Stand-in GPU";
        public static int graphicsMemorySize { get; set; } = 1024;
        public static int systemMemorySize { get; set; } = 4096;
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string operatingSystem { get; set; } = "Android OS 9 / API-28";
        public static bool supportsGyroscope { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi { get; set; } = 320f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        /// <summary>
        /// This stub always returns the whole screen, whereas Unity can return a smaller area on
        /// devices whose display has cut-outs.
        /// </summary>
        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }
        public static void SetResolution(int _width, int _height, bool _fullscreen) { width = _width; height = _height; fullScreen = _fullscreen; }
    }
}
