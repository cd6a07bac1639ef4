// Stand-in for Unity's Social API (Social, SocialPlatforms ILocalUser/IAchievement..., GameCenter.GameCenterPlatform):
// there is no platform account here: the local user is never authenticated, Authenticate answers false, reports and
// loads answer false or empty.
using System;

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
        UserState state { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        void LoadFriends(Action<bool> callback);
        IUserProfile[] friends { get; }
        bool authenticated { get; }
        bool underage { get; }
    }

    public interface IAchievement
    {
        void ReportProgress(Action<bool> callback);
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    /// <summary>The user of a device with no platform account: never signed in.</summary>
    public class LocalUser : ILocalUser
    {
        /// <summary>
        /// Authenticate always reports failure here; Unity's Local platform, which is active in the
        /// editor, signs in a placeholder user and reports success.
        /// </summary>
        public void Authenticate(Action<bool> _callback) { if (_callback != null) _callback(false); }
        public void Authenticate(Action<bool, string> _callback) { if (_callback != null) _callback(false, "No social platform"); }
        public void LoadFriends(Action<bool> _callback) { if (_callback != null) _callback(false); }
        public IUserProfile[] friends { get { return new IUserProfile[0]; } }
        public bool authenticated { get { return false; } }
        public bool underage { get { return false; } }
        public string userName { get { return string.Empty; } }
        public string id { get { return string.Empty; } }
        public bool isFriend { get { return false; } }
        public UserState state { get { return UserState.Offline; } }
        public Texture2D image { get { return null; } }
    }

    /// <summary>A platform nobody is signed in to: every request fails.</summary>
    public class Local : ISocialPlatform
    {
        private readonly LocalUser user = new LocalUser();
        public ILocalUser localUser { get { return this.user; } }
        public void ReportProgress(string _achievementID, double _progress, Action<bool> _callback) { if (_callback != null) _callback(false); }
        public void ReportScore(long _score, string _board, Action<bool> _callback) { if (_callback != null) _callback(false); }
        public void ShowAchievementsUI() { }
        public void ShowLeaderboardUI() { }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform : Local
    {
        public static void ShowDefaultAchievementCompletionBanner(bool _value) { }
        public static void ResetAllAchievements(Action<bool> _callback) { if (_callback != null) _callback(false); }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static SocialPlatforms.ISocialPlatform Active { get; set; } = new SocialPlatforms.Local();
        public static SocialPlatforms.ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportProgress(string _achievementID, double _progress, Action<bool> _callback) { Active.ReportProgress(_achievementID, _progress, _callback); }
        public static void ReportScore(long _score, string _board, Action<bool> _callback) { Active.ReportScore(_score, _board, _callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}
