/*
 * Holds the season event currently on offer and keeps its generated single player event in step
 * with the calendar. When online initialisation finishes it downloads the active event. Each
 * result is passed through the default configurator and registered with SinglePlayerEventsManager,
 * and the player's saved event data is reset when the day index changes. While in the city, Update
 * checks about once a second whether a joined event has moved to a new day and, if so,
 * reconfigures it and raises OnSeasonEventDailyCombatReset. In debug builds or with the developer
 * menu, a development template becomes the active event at start.
 */
using System.Collections.Generic;
using UnityEngine;

public class SeasonEventsManager : MonoBehaviour {

    /// <summary>
    /// Key under which the player's event data stores the day index last configured, as a decimal
    /// string.
    /// </summary>
    private const string LAST_PLAYED_DAY = "PLAYED_DAY";

    /// <summary>
    /// Assigned in Awake, so the most recently awakened instance is the one returned.
    /// </summary>
    public static SeasonEventsManager Instance { get; private set; }

    public delegate void SeasonEventDailyCombatsReset();
    public delegate void SeasonEventsDownloaded();

    public event SeasonEventDailyCombatsReset OnSeasonEventDailyCombatReset;
    public event SeasonEventsDownloaded OnAllSeasonEventsDownloaded;


    public SerializableSeasonEvent ActiveSeasonEvent { get; private set; }
    public List<SerializableSeasonEvent> AllSeasonEvents { get; private set; }

    public SeasonEventConfigurator defaultSeasonEventConfigurator;
    public SeasonEventConfigurator developmentSeasonEventConfigurator;

    /// <summary>
    /// Seconds between day-change checks in Update.
    /// </summary>
    private const float TIME_TO_CHECK_DAY_CHANGE = 1.0f;
    private float timeCounter = 0.0f;

    private void Awake() {
        Instance = this;
    }

    private void Start() {
        AddDevelopmentEvent();
    }

    private void OnEnable() {
        GameFSM.OnOnlineInitialized += GameFSM_OnOnlineInitialized;
    }
    private void OnDisable() {
        GameFSM.OnOnlineInitialized -= GameFSM_OnOnlineInitialized;
    }
    private void OnDestroy() {
        GameFSM.OnOnlineInitialized -= GameFSM_OnOnlineInitialized;
    }

    private void GameFSM_OnOnlineInitialized() {
        DownloadActiveSeasonEvents();
    }

    void Update() {

        // The counter is checked before it is advanced and is reset only when a check runs in the
        // City state, so outside the city the check waits until the player returns.
        if (timeCounter >= TIME_TO_CHECK_DAY_CHANGE && GameFSM.Instance.ActualGameState() == GameFSM.GameStates.City) {
            timeCounter = 0.0f;
            //verificacion de dia cambiado
            bool seasonEventOn = ThereIsASeasonEventActive();
            if (seasonEventOn) {
                bool alreadyJoined = GameFSM.gameData.IsJoinedToSinglePlayerEvent(ActiveSeasonEvent.GetId());
                bool hasDayChanged = HasToConfigureEvent(ActiveSeasonEvent);
                // Reconfiguration needs both conditions: the player has joined the event and the
                // stored day differs from the current one.
                if (alreadyJoined && hasDayChanged) {
                    ActiveSeasonEvent = ConfigureEvent(ActiveSeasonEvent);
                    if (OnSeasonEventDailyCombatReset != null) OnSeasonEventDailyCombatReset();
                }
            }
        }

        timeCounter += Time.deltaTime;
    }

    /// <summary>
    /// True only when an active season event exists, its single player event is registered, and
    /// that event's private prerequisites, such as a required tutorial, are met.
    /// </summary>
    public bool ThereIsASeasonEventActive() {
        bool seasonEventOn = false;
        if (ActiveSeasonEvent != null) {
            SerializableSinglePlayerEvent singlePlayerEventAttached = SinglePlayerEventsManager.Instance.GetEventFromId(ActiveSeasonEvent.GetId());
            if (singlePlayerEventAttached != null) {
                string notUsed = null;
                seasonEventOn = singlePlayerEventAttached.MeetPrivatePreRequiremenets(out notUsed);
            }
        }
        return seasonEventOn;
    }

    /// <summary>
    /// Same as ThereIsASeasonEventActive, but false once the season event has finished.
    /// </summary>
    public bool ThereIsASeasonEventActiveAndNotFinished() {
        bool seasonEventOn = false;
        if (ActiveSeasonEvent != null) {
            SerializableSinglePlayerEvent singlePlayerEventAttached = SinglePlayerEventsManager.Instance.GetEventFromId(ActiveSeasonEvent.GetId());
            if (singlePlayerEventAttached != null && !ActiveSeasonEvent.HasFinished()) {
                string notUsed = null;
                seasonEventOn = singlePlayerEventAttached.MeetPrivatePreRequiremenets(out notUsed);
            }
        }
        return seasonEventOn;
    }

    public SerializableSeasonEvent GetActiveSeasonEvent() {
        return ActiveSeasonEvent;
    }

    /// <summary>
    /// Requests the active season event only when internet is available; otherwise nothing happens
    /// and no callback runs.
    /// </summary>
    public void DownloadActiveSeasonEvents() {

        string[] eventsAssumedToBeDownloaded = new string[1];
        if (FENLAREXOnlineManager.Instance.InternetAvailable)
            FENLAREXOnlineManager.Instance.GetActiveSinglePlayerAndSeasonEvents<SerializableSeasonEvent>("seasonEvents", eventsAssumedToBeDownloaded, OnRetriveActiveSeasonEvent);
    }

    public void DownloadAllSeasonEventsFromServer() {
        if (FENLAREXOnlineManager.Instance.InternetAvailable) {
            FENLAREXOnlineManager.Instance.GetCollection<SerializableSeasonEvent>("seasonEvents", OnRetriveAllSeasonEvents);
        }
    }
    /// <summary>
    /// Uses only the first returned event. A different id, or no active event yet, triggers a full
    /// configure; the same id re-registers the single player event last generated by the default
    /// configurator without redrawing. Errors and empty results leave the active event unchanged.
    /// </summary>
    private void OnRetriveActiveSeasonEvent(GameSparks.Api.Responses.LogEventResponse _response, SerializableSeasonEvent[] _event) {
        if (!_response.HasErrors) {
            if (_event.Length > 0) {
                SerializableSeasonEvent retrivedEvent = _event[0];

                if (ActiveSeasonEvent == null || (ActiveSeasonEvent != null && ActiveSeasonEvent.GetId() != retrivedEvent.id)) {
                    ActiveSeasonEvent = ConfigureEvent(retrivedEvent);
                }
                else if (ActiveSeasonEvent != null && ActiveSeasonEvent.GetId() == retrivedEvent.id) {
                    SinglePlayerEventsManager.Instance.ManuallyRegisterConfiguredEvent(defaultSeasonEventConfigurator.generatedSinglePlayerEvent);
                }

            }
        }
    }
    /// <summary>
    /// Replaces AllSeasonEvents with every returned event after configuring each one, which also
    /// registers those inside their preview or play window, then notifies listeners. On error the
    /// previous list is kept and no notification is sent.
    /// </summary>
    private void OnRetriveAllSeasonEvents(GameSparks.Api.Responses.LogEventResponse _response, SerializableSeasonEvent[] _allEvents) {
        if (!_response.HasErrors) {

            AllSeasonEvents = new List<SerializableSeasonEvent>();
            for (int i = 0; i < _allEvents.Length; i++) {
                SerializableSeasonEvent congueredEvent = ConfigureEvent(_allEvents[i]);
                AllSeasonEvents.Add(congueredEvent);
            }

            if (OnAllSeasonEventsDownloaded != null) OnAllSeasonEventsDownloaded();
        }
    }

    /// <summary>
    /// The development template is configured through the default configurator, the same path as
    /// downloaded events.
    /// </summary>
    private void AddDevelopmentEvent() {
        if (Debug.isDebugBuild || DeveloperMenu.DeveloperMenuEnabled) {
            if(developmentSeasonEventConfigurator != null) {
                ActiveSeasonEvent = ConfigureEvent(developmentSeasonEventConfigurator.seasonEventTemplate, true);
            }
        }
    }

    /// <summary>
    /// Returns true only when saved data exists, holds a parsable day index and that index differs
    /// from today's; missing data, an empty value or an unreadable value all count as unchanged.
    /// </summary>
    private bool HasToConfigureEvent(SerializableSeasonEvent _event) {
        bool eventHasChanged = false;
        string eventId = _event.GetId();
        SinglePlayerEventData eventPlayerData = GameFSM.gameData.GetSinglePlayerEventData(eventId);
        if (eventPlayerData != null) {
            int currentDayIndex = _event.GetCurrentDayIndex();
            string lastPlayedDateIndex = eventPlayerData.GetExtraData(LAST_PLAYED_DAY);
            if (!string.IsNullOrEmpty(lastPlayedDateIndex)) {
                int lastPlayedDayIndex = 0;
                bool success = int.TryParse(lastPlayedDateIndex, out lastPlayedDayIndex);
                if (success && currentDayIndex != lastPlayedDayIndex) {
                    eventHasChanged = true;
                }
            }
        }
        return eventHasChanged;
    }

    /// <summary>
    /// Configures the event and, when it is previewable or started and not finished, registers the
    /// generated single player event and syncs saved progress with the day. The first time, it
    /// records today's index. On a new day it stores the current HQ level, clears snapshot data,
    /// marks the event not completed, sets the stage index to -1 and saves the new day. The event
    /// is returned whether or not configuration succeeded.
    /// </summary>
    private SerializableSeasonEvent ConfigureEvent(SerializableSeasonEvent _seasonEvent, bool _developmentEvent = false) {
        bool hasBeenConfigured = defaultSeasonEventConfigurator.ConfigureEvent(ref _seasonEvent);
        if (hasBeenConfigured) {
            if (_seasonEvent.CanBePreviewed() || _seasonEvent.HasStarted()) {
                if (!_seasonEvent.HasFinished()) {
                    string eventId = _seasonEvent.GetId();
                    SinglePlayerEventData jsonData = null;
                    SinglePlayerEventsManager.Instance.ManuallyRegisterConfiguredEvent(defaultSeasonEventConfigurator.generatedSinglePlayerEvent);
                    jsonData = GameFSM.gameData.GetSinglePlayerEventData(eventId);

                    if (jsonData != null) {
                        int currentDayIndex = _seasonEvent.GetCurrentDayIndex();
                        if (!jsonData.HasExtraData(LAST_PLAYED_DAY)) {
                            jsonData.RegisterExtraData(LAST_PLAYED_DAY, currentDayIndex.ToString());
                        }
                        else {
                            string lastPlayedDateIndex = jsonData.GetExtraData(LAST_PLAYED_DAY);
                            int lastPlayedDayIndex = int.Parse(lastPlayedDateIndex);
                            if (currentDayIndex != lastPlayedDayIndex) {
                                jsonData.SetHqLevelForThisEvent(GameFSM.gameData.GetHqLevel());
                                jsonData.generationDataForSnapshots = null;
                                jsonData.isCompleted = false;
                                jsonData.stageIndex = -1;
                                jsonData.UpdateExtraData(LAST_PLAYED_DAY, currentDayIndex.ToString());
                            }
                        }
                    }

                }

            }
        }
        return _seasonEvent;
    }

    /// <summary>
    /// Maps a season resource to the resource type set on the active event by reading the first
    /// entry of the matching list; any other value returns HALLOWEEN_SPECIAL_TICKET. It needs an
    /// active event whose lists are not empty.
    /// </summary>
    public ResourceTypes GetResourceTypeForSeasonResource(SeasonResourcesType _seasonResource) {
        ResourceTypes resourceType = ResourceTypes.HALLOWEEN_SPECIAL_TICKET;
        switch (_seasonResource) {
            case SeasonResourcesType.Ticket: {
                    resourceType = ActiveSeasonEvent.extraFixedRewardsAllMatches[0].type;
                }
                break;
            case SeasonResourcesType.NormalKey: {
                    resourceType = ActiveSeasonEvent.smallChestResourcesToBuy[0].type;
                }
                break;
            case SeasonResourcesType.SpecialKey: {
                    resourceType = ActiveSeasonEvent.specialChestResourcesToBuy[0].type;
                }
                break;
        }
        return resourceType;
    }

}
