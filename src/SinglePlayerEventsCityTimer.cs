/*
 * Fills a city HUD container with one button per single-player event once online initialization is
 * done. It configures at most once, either at enable if GameFSM has already finished or when
 * OnOnlineInitialized fires. Preview events are added first, then active events, and a button is
 * made only when the event's private prerequisites are met. Each button comes from the event's own
 * Resources prefab path or a default one. The multiplayer button and city button are then moved
 * after them.
 */
using UnityEngine;

public class SinglePlayerEventsCityTimer : MonoBehaviour
{
    public Transform placeHolder;
    public GameObject cityButton;
    public GameObject MultiplayerButton;
    private const string DEFAULT_CITY_BUTTON_PREFAB_PATH = "DefaultSinglePlayerEventCItyTimer";
    /// <summary>
    /// Guards ConfigureTimers so that re-enabling, or a later initialization event, does not create
    /// duplicate buttons.
    /// </summary>
    private bool alreadyConfigured = false;
    private void OnEnable()
    {
        GameFSM.OnOnlineInitialized += GameFSM_OnOnlineInitialized;
        // Handles enabling after initialization has finished; the subscription above covers
        // enabling before it.
        if (GameFSM.Instance.IsInitializationDone)
            ConfigureTimers();
    }

    private void OnDisable()
    {
        GameFSM.OnOnlineInitialized -= GameFSM_OnOnlineInitialized;
    }

    private void GameFSM_OnOnlineInitialized()
    {
        ConfigureTimers();
    }

    private void ConfigureTimers()
    {
        if (this.alreadyConfigured)
            return;
        this.alreadyConfigured = true;
        CreateTimersForEvents(SinglePlayerEventsManager.Instance.previewEvents);
        CreateTimersForEvents(SinglePlayerEventsManager.Instance.activeEvents);
        this.MultiplayerButton.transform.SetAsLastSibling();
        // Moved last, so the order ends with the event buttons, then the multiplayer button, then
        // the city button.
        this.cityButton.transform.SetAsLastSibling();
    }

	private void CreateTimersForEvents(System.Collections.Generic.List<SerializableSinglePlayerEvent> _events)
	{
		for (int i = 0; i < _events.Count; i++)
		{
			var singlePlayerEvent = _events[i];
			string missingRequierementText = null;
			// The reason text for an unmet requirement is not used here, and such events get no
			// button.
			if (singlePlayerEvent.MeetPrivatePreRequiremenets(out missingRequierementText))
			{
				// SinglePlayerEventsCityButton
				string path = null;
				if (string.IsNullOrEmpty(singlePlayerEvent.cityButtonPrefabPath))
				{
					path = DEFAULT_CITY_BUTTON_PREFAB_PATH;
				}
				else
				{
					path = singlePlayerEvent.cityButtonPrefabPath;
				}
				// A path with no GameObject at it is skipped without error.
				GameObject generateEventSinglePlayerButtonPrefab = Resources.Load(path) as GameObject;
				if (generateEventSinglePlayerButtonPrefab != null)
				{
					GameObject instance = Instantiate(generateEventSinglePlayerButtonPrefab, placeHolder) as GameObject;
					// Resets the scale to 1 after parenting under the placeholder.
					instance.transform.localScale = new Vector3(1, 1, 1);
					var singlePlayerEventsCityButton = instance.GetComponent<SinglePlayerEventsCityButton>();
					if (singlePlayerEventsCityButton != null)
					{
						singlePlayerEventsCityButton.Initialize(singlePlayerEvent.GetId());
						singlePlayerEventsCityButton.transform.SetAsLastSibling();
					}
				}
			}
		}
	}
}
