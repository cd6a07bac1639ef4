/*
 * Shows one leaderboard player's user id, name, score2 and upload id in a developer row. Its
 * attack button calls the developer menu's ConfigureGameFSMBeforeExitting, then GameFSM's
 * GoToMultiplayerCombat with NORMAL difficulty and that player's user id.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerMatchmakingDeveloperRow : MonoBehaviour
{
    public Text userLabel;
    public Text fameLabel;
    public InputField uploadIdLabel;
    public InputField userId;
    public Button attackButton;

    public void Initialize(LeaderboardPlayerInfo _playerLeaderboardInfo, MultiplayerEvent _multiplayerEvent)
    {
        userId.text = _playerLeaderboardInfo.userId;
        userLabel.text = _playerLeaderboardInfo.username;
        fameLabel.text = _playerLeaderboardInfo.score2.ToString();
        uploadIdLabel.text = _playerLeaderboardInfo.gameDataUploadId;
        attackButton.onClick.AddListener(() =>
        {
            DeveloperMenu.instance.ConfigureGameFSMBeforeExitting();
            // The entry and event captured when Initialize ran are the ones used at click time.
            GameFSM.Instance.GoToMultiplayerCombat(_multiplayerEvent, MatchDifficulties.NORMAL, _playerLeaderboardInfo.userId, null, true);
        });
    }
}
