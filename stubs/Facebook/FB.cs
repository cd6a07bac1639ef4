// Stand-in for the Facebook SDK for Unity (Facebook.Unity): initialises, but nobody is ever signed in;
// a login answers cancelled and there is no access token.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T _result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public class AccessToken
    {
        public string TokenString { get; private set; }
        public string UserId { get; private set; }

        /// <summary>The signed-in user's token: never any here.</summary>
        public static AccessToken CurrentAccessToken { get { return null; } }
    }

    public static class FB
    {
        private sealed class CancelledLogin : ILoginResult
        {
            public string Error { get { return null; } }
            public bool Cancelled { get { return true; } }
            public string RawResult { get { return "{\"cancelled\":true}"; } }
            public AccessToken AccessToken { get { return null; } }
        }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return false; } }

        public static void Init(Action _onInitComplete)
        {
            IsInitialized = true;
            if (_onInitComplete != null)
            {
                _onInitComplete();
            }
        }

        public static void ActivateApp()
        {
        }

        /// <summary>The player does not sign in: the callback gets a cancelled result.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> _permissions, FacebookDelegate<ILoginResult> _callback)
        {
            if (_callback != null)
            {
                _callback(new CancelledLogin());
            }
        }

        public static void LogOut()
        {
        }
    }
}
