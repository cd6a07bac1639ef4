// Stand-in for Unity's Handheld and FullScreenMovieControlMode: full-screen movies are recorded, not shown; vibration
// and the activity indicator do nothing visible.
using System;

namespace UnityEngine
{
    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }
    public static class Handheld
    {
        /// <summary>The last movie asked for (nothing plays here).</summary>
        public static string lastMovie { get; private set; }
        public static bool PlayFullScreenMovie(string _path) { lastMovie = _path; return true; }
        public static bool PlayFullScreenMovie(string _path, Color _bgColor) { lastMovie = _path; return true; }
        public static bool PlayFullScreenMovie(string _path, Color _bgColor, FullScreenMovieControlMode _controlMode) { lastMovie = _path; return true; }
        public static bool PlayFullScreenMovie(string _path, Color _bgColor, FullScreenMovieControlMode _controlMode, FullScreenMovieScalingMode _scalingMode) { lastMovie = _path; return true; }
        public static void Vibrate() { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }
}
