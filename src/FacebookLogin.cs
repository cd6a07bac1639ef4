/*
 * Runs Facebook sign-in from a component that survives scene loads and is reachable through
 * Instance. LogIn initialises the SDK first when needed, then asks for the read permissions and
 * hands the result to the caller.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Facebook sign-in for the game: initialises the SDK when needed and logs in with the read
/// permissions the game uses.
/// </summary>
public class FacebookLogin : MonoBehaviour
{
    private static readonly List<string> READ_PERMISSIONS = new List<string> { "public_profile", "email", "user_friends" };

    public static FacebookLogin Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    private void OnDestroy()
    {
        // Destroying an older copy leaves a newer Instance in place.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void LogIn(Action<ILoginResult> _onFinished)
    {
        if (!FB.IsInitialized)
        {
            // The login waits for the Init callback.
            FB.Init(() => this.DoLogIn(_onFinished));
        }
        else
        {
            this.DoLogIn(_onFinished);
        }
    }

    private void DoLogIn(Action<ILoginResult> _onFinished)
    {
        FB.LogInWithReadPermissions(READ_PERMISSIONS, (ILoginResult _result) =>
        {
            // A null callback is allowed and the result is dropped.
            if (_onFinished != null)
            {
                _onFinished(_result);
            }
        });
    }
}
