using System.Collections.Generic;
using Helpshift;
using UnityEngine;

/// <summary>
/// The game's wrapper of the Helpshift support SDK: installs it with the game's keys, sends the
/// player's data as metadata, and opens the support conversation or a FAQ section.
/// </summary>
public class HelpShiftManager : MonoBehaviour
{
    public string apiKey;
    public string domainName;
    public string appId;

    private HelpshiftSdk sdk;

    public bool IsSetup { get; private set; }

    public void Inititialize()
    {
        if (this.IsSetup)
        {
            return;
        }
        this.sdk = HelpshiftSdk.getInstance();
        this.sdk.install(this.apiKey, this.domainName, this.appId, new Dictionary<string, object>());
        this.IsSetup = true;
        this.SetMetaDataToUser();
    }

    /// <summary>
    /// The player's id, name, level and versions, shown to support with each conversation.
    /// </summary>
    public void SetMetaDataToUser()
    {
        if (!this.IsSetup || GameFSM.userSaveGame == null)
        {
            return;
        }
        UserInfo user = GameFSM.userSaveGame.GetUserInfo();
        Dictionary<string, object> metaData = new Dictionary<string, object>();
        metaData["userId"] = user.GetUserId();
        metaData["userName"] = user.Username;
        metaData["level"] = user.GetLevel();
        metaData["fame"] = user.GetFame();
        metaData["gameVersion"] = user.gameVersion;
        metaData["device"] = user.GetDeviceName();
        this.sdk.updateMetaData(metaData);
    }

    public void ShowConversation()
    {
        this.Inititialize();
        this.sdk.showConversation(new Dictionary<string, object>());
    }

    public void ShowFAQSection(string _sectionId)
    {
        this.Inititialize();
        this.sdk.showFAQSection(_sectionId, new Dictionary<string, object>());
    }
}
