/*
 * A serializable holder of public fields whose initializers are the defaults for a fresh save.
 * GetUserInfo replaces a null user with a new UserInfo, so callers always get an object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Device-side save: the player's user info plus the options of this device (language, sound,
/// graphics, notifications) and the server's ban and update answers.
/// </summary>
[Serializable]
public class UserLocalData
{
    public UserInfo user = new UserInfo();
    /// <summary>
    /// The default is the lowercased enum name of the system language; for example,
    /// SystemLanguage.English gives "english".
    /// </summary>
    public string language = Application.systemLanguage.ToString().ToLower();

    public bool music = true;
    public bool fx = true;
    public bool localNotifications = true;
    public bool hasBeenAskedAboutNotifications;
    public List<int> androidNotificationsId = new List<int>();
    public bool autoLoginFacebook;
    public bool forceMultiplayerTutorial;
    public string currentUpdateNewsWindowId;

    public bool hasChangedGraphicOptions;
    public bool antialiasingCity;
    public bool antialiasingCombat;
    public bool beautify;
    public bool hdr;
    public bool hdTextures;
    public bool hqShaders;
    public bool multipleGladiatorsCity;
    public int shadowQuality;
    public int resolutionMultiplier;

    /// <summary>
    /// Unlike updateInfo, banInfo has no initializer, so it stays null until it is set.
    /// </summary>
    public BanInfo banInfo;
    public UpdateInfo updateInfo = new UpdateInfo();

    public UserLocalData()
    {
    }

    public UserInfo GetUserInfo()
    {
        if (this.user == null)
        {
            this.user = new UserInfo();
        }
        return this.user;
    }

    public void SetUserInfo(UserInfo _user)
    {
        // A null passed here is replaced by the next GetUserInfo call.
        this.user = _user;
    }
}
