using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The developer scene's menu: its presence turns the developer mode on; its toggles choose
/// whether saving and tutorials run, and it lists the save's gladiators for editing and the players
/// of a multiplayer event's leaderboard to attack.
/// </summary>
public class DeveloperMenu : MonoBehaviour
{
    public static DeveloperMenu instance;
    public static bool DeveloperMenuEnabled;
    public static bool SaveGameEnabled = true;
    public static bool TutorialEnabled = true;
    public static bool VideoMode;

    public Toggle saveGameToggle;
    public Toggle tutorialToggle;
    public Toggle videoModeToggle;
    public FighterDeveloperWindow fighterDeveloperWindow;
    public FighterDeveloperInfo fighterInfoPrefab;
    public Transform fightersContainer;
    public MultiplayerEvent multiplayerEvent;
    public PlayerMatchmakingDeveloperRow playerRowPrefab;
    public Transform playersContainer;

    /// <summary>
    /// How many players of the leaderboard are listed.
    /// </summary>
    private const int PLAYERS_TO_LIST = 18;

    private void Awake()
    {
        instance = this;
        DeveloperMenuEnabled = true;
        // The scene lists its gladiators and players once the game has initialized it (DeveloperSceneState).
        GameFSM.SceneInitialized += this.HandleSceneInitialized;
        if (this.saveGameToggle != null)
        {
            this.saveGameToggle.isOn = SaveGameEnabled;
        }
        if (this.tutorialToggle != null)
        {
            this.tutorialToggle.isOn = TutorialEnabled;
        }
        if (this.videoModeToggle != null)
        {
            this.videoModeToggle.isOn = VideoMode;
        }
    }

    private void HandleSceneInitialized(UserInfo _user)
    {
        this.RefreshFightersInfos();
        this.RefreshPlayers();
    }

    private void OnDestroy()
    {
        GameFSM.SceneInitialized -= this.HandleSceneInitialized;
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Takes the menu's choices into the game before leaving the developer scene.
    /// </summary>
    public void ConfigureGameFSMBeforeExitting()
    {
        SaveGameEnabled = this.saveGameToggle == null || this.saveGameToggle.isOn;
        TutorialEnabled = this.tutorialToggle == null || this.tutorialToggle.isOn;
        VideoMode = this.videoModeToggle != null && this.videoModeToggle.isOn;

        GameFSM.Instance.EnableSaveGame = SaveGameEnabled;
        GameFSM.Instance.enableTutorial = TutorialEnabled;
        GameFSM.Instance.enableDebugPanel = true;
    }

    /// <summary>
    /// Leaves the developer scene for the City, with the menu's choices.
    /// </summary>
    public void GoToCity()
    {
        this.ConfigureGameFSMBeforeExitting();
        GameFSM.Instance.GoToCityScene();
    }

    /// <summary>
    /// Asks the event's matchmaking leaderboard for the players around the player's power and
    /// lists one row per player, each with its attack (none offline).
    /// </summary>
    public void RefreshPlayers()
    {
        MultiplayerEvent multiplayerEvent = this.multiplayerEvent;
        FENLAREXOnlineManager.Instance.MatchmakingRetrievePlayerByDifficulty(multiplayerEvent.matchmakingLeaderboard.leaderboardName,
            multiplayerEvent.GetTotalPower(MatchDifficulties.NORMAL), GameFSM.userSaveGame.GetUserInfo().GetFame(false), PLAYERS_TO_LIST, false, false,
            (List<LeaderboardPlayerInfo> _players) =>
            {
                if (_players == null || this == null)
                {
                    return;
                }
                foreach (LeaderboardPlayerInfo player in _players)
                {
                    Instantiate(this.playerRowPrefab, this.playersContainer).Initialize(player, multiplayerEvent);
                }
            });
    }

    /// <summary>
    /// Rebuilds one entry per gladiator of the save.
    /// </summary>
    public void RefreshFightersInfos()
    {
        if (this.fighterInfoPrefab == null || this.fightersContainer == null)
        {
            return;
        }
        foreach (FighterDeveloperInfo info in this.fightersContainer.GetComponentsInChildren<FighterDeveloperInfo>(true))
        {
            Destroy(info.gameObject);
        }
        foreach (FighterData fighter in GameFSM.gameData.fighters)
        {
            FighterDeveloperInfo info = Instantiate(this.fighterInfoPrefab, this.fightersContainer);
            info.Initialize(fighter, this);
        }
    }
}
