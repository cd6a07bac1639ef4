/*
 * Shows a badge with the number of outdated multiplayer events, refreshed when a scene initializes
 * and when the app resumes. The static SceneInitialized subscription is paired with its removal in
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerEventsNotificationBadge : MonoBehaviour
{
    public GameObject badget;

    public Text quantityLabel;

    void Awake()
    {
        GameFSM.SceneInitialized += GameFSM_SceneInitialized;
    }

    void OnDestroy()
    {
        GameFSM.SceneInitialized -= GameFSM_SceneInitialized;
    }

    void OnApplicationPause(bool paused)
    {
        if (paused == false)
        {
            // On resume, the refresh is skipped while no game data is loaded.
            if (GameFSM.gameData == null)
            {
                return;
            }

            Refresh();
        }
    }

    void Refresh()
    {
        int outdated = MultiplayerEventsController.Instance.GetOutdadedEvents();

        // Zero or a negative count hides the badge; a positive count is shown as text.
        if (outdated > 0)
        {
            badget.gameObject.SetActive(true);
            quantityLabel.text = outdated.ToString();
        }
        else
        {
            badget.gameObject.SetActive(false);
        }
    }

    void GameFSM_SceneInitialized(UserInfo _userInfo)
    {
        Refresh();
    }
}
