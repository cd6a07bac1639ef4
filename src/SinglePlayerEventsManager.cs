/*
 * Keeps the player's single-player events sorted into preview, active and finished lists, plus a
 * separate list of every event the server holds, and derives stage rewards from them. Server
 * downloads arrive through callbacks that rebuild the lists. Each event passes through
 * ConfigureEventAndSave, which tunes it to the player's headquarters level and records it in the
 * game data, and then RegisterEvent files it by its dates. Update then moves events from preview
 * to active and from active to finished about once a second by re-registering them. Manually
 * registered events outlive every rebuild, and a development event is added in debug builds or
 * when the developer menu is on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class SinglePlayerEventsManager : MonoBehaviour
{
    /// <summary>
    /// Runs ConfigureEvent for downloaded and development events; its boolean result decides
    /// whether an event is kept at all.
    /// </summary>
    [SerializeField]
    public SinglePlayerEventConfigurator singlePlayerEventConfigurator;

    /// <summary>
    /// Its serializableEventTemplate is registered by AddDevelopmentEvent only in debug builds or
    /// with the developer menu enabled.
    /// </summary>
    [SerializeField]
    public SinglePlayerEventConfigurator developmentSinglePlayerEvent;

    /// <summary>
    /// The three lists partition registered events by date state; every insertion goes through
    /// UpdateOrAdd, so each list holds at most one entry per id.
    /// </summary>
    public List<SerializableSinglePlayerEvent> activeEvents = new List<SerializableSinglePlayerEvent>();
    public List<SerializableSinglePlayerEvent> previewEvents = new List<SerializableSinglePlayerEvent>();
    public List<SerializableSinglePlayerEvent> finishedEvents = new List<SerializableSinglePlayerEvent>();


    /// <summary>
    /// Events added through ManuallyRegisterConfiguredEvent, one per id; ClearEventsCollection
    /// keeps any list entry whose id appears here.
    /// </summary>
    private List<SerializableSinglePlayerEvent> manuallyRegisteredEvents = new List<SerializableSinglePlayerEvent>();

    /// <summary>
    /// Every valid event from the full server download, filled by RegisterAllEvent and independent
    /// of the three date lists.
    /// </summary>
    public List<SerializableSinglePlayerEvent> allEvents = new List<SerializableSinglePlayerEvent>();

    /// <summary>
    /// Raised after OnRetriveAllSinglePlayerEvents has refilled allEvents from a successful
    /// response.
    /// </summary>
    public static event Action OnAllSinglePlayerEventRegister;

    /// <summary>
    /// Prefix joined to each event's imgUrl in GetEventImage.
    /// </summary>
    private static readonly string DOWNLOAD_SERVER_URL = "gladiators-heroes/";

    /// <summary>
    /// Seconds between the date checks in Update.
    /// </summary>
    private const float TIME_TO_CHECK_DATES = 1.0f;


    /// <summary>
    /// Incremented by ImagedDonwloaded for each image callback and never reset here.
    /// </summary>
    private int donwloadedImagesCount;
    private float timeCounter;
    public static SinglePlayerEventsManager Instance { get; private set; }

    void Awake()
    {        
        // The last Awake wins; OnDestroy clears it, so callers get null once this object is gone.
        Instance = this;
    }

    void Start()
    {
        AddDevelopmentEvent();
    }

    void OnEnable()
    {
        // Subscribed on each enable; the handler unsubscribes itself, so it runs at most once per
        // subscription.
        GameFSM.OnOnlineInitialized += GameFSM_OnOnlineInitialized;
    }

    private void GameFSM_OnOnlineInitialized()
    {
        GameFSM.OnOnlineInitialized -= GameFSM_OnOnlineInitialized;
        // Registering again leaves the lists consistent because UpdateOrAdd replaces the entry
        // with the same id.
        AddDevelopmentEvent();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void Update()
    {
        // The counter reaches the threshold about once a second; it is reset before the checks and
        // deltaTime is added afterwards, so the next check comes one interval later.
        if (timeCounter >= TIME_TO_CHECK_DATES)
        {
            timeCounter = 0;
            for (int i = 0; i < previewEvents.Count; ++i)
            {
                SerializableSinglePlayerEvent serializableEvent = previewEvents[i];
                if (serializableEvent.HasStarted())
                {
                    // Removing and then stepping i back keeps the loop on the element that shifted
                    // into this slot. RegisterEvent skips configuration and files the event by its
                    // current dates: a started event goes to activeEvents, or straight to
                    // finishedEvents if it has also ended.
                    previewEvents.RemoveAt(i);
                    i--;
                    RegisterEvent(serializableEvent, false);
                }
            }

            for (int i = 0; i < activeEvents.Count; ++i)
            {
                SerializableSinglePlayerEvent serializableEvent = activeEvents[i];
                if (serializableEvent.HasFinished())
                {
                    // A finished event is re-registered so it lands in finishedEvents; if its id
                    // is now in inactiveEvents, RegisterEvent returns early and the event leaves
                    // every list.
                    activeEvents.RemoveAt(i);
                    i--;
                    RegisterEvent(serializableEvent, false);
                }
            }
        }

        timeCounter += Time.deltaTime;
    }

    public void DownloadActiveDateSinglePlayerEventsFromServer()
    {
        // Ids of events the player already completed are passed as the exclusion list for the
        // server query.
        string[] idsOfCompletedSinglePlayerEventsToExclude = GameFSM.gameData.GetArrayOfCompletedEventsIds();
        FENLAREXOnlineManager.Instance.GetActiveSinglePlayerAndSeasonEvents<SerializableSinglePlayerEvent>("singleplayerEvents", idsOfCompletedSinglePlayerEventsToExclude, OnRetriveSinglePlayerEvents);
    }

    public void DownloadAllSinglePlayerEventsFromServer()
    {
        FENLAREXOnlineManager.Instance.GetCollection<SerializableSinglePlayerEvent>("singleplayerEvents", OnRetriveAllSinglePlayerEvents);
    }

    /// <summary>
    /// On success, rebuilds the three date lists. Everything not manually registered is dropped,
    /// the development event is re-added, and each downloaded event is configured and filed. On
    /// error the lists and the downloaded flag stay untouched.
    /// </summary>
    void OnRetriveSinglePlayerEvents(GameSparks.Api.Responses.LogEventResponse _response, SerializableSinglePlayerEvent[] _events)
    {
        if (!_response.HasErrors)
        {
            ClearEventsCollection(activeEvents);
            ClearEventsCollection(previewEvents);
            ClearEventsCollection(finishedEvents);

            AddDevelopmentEvent();

            // Timed-out entries are cleaned from the game data's inactive events before
            // registering, because RegisterEvent skips any id still listed there.
            GameFSM.gameData.CleanTimeOutsEventsFromInactiveEvents();

            for (int i = 0; i < _events.Length; ++i)
            {
                RegisterEvent(_events[i], true);
            }

            // Set only after every downloaded event has been registered.
            GameFSM.Instance.downloadContentState.allSinglePlayerEventsDownloaded = true;
        }

    }

    /// <summary>
    /// Refills allEvents from a full download. The development event goes to the date lists through
    /// RegisterEvent, not into allEvents.
    /// </summary>
    void OnRetriveAllSinglePlayerEvents(GameSparks.Api.Responses.LogEventResponse _response, SerializableSinglePlayerEvent[] _events)
    {
        if (!_response.HasErrors)
        {
            ClearEventsCollection(allEvents);

            AddDevelopmentEvent();

            GameFSM.gameData.CleanTimeOutsEventsFromInactiveEvents();

            for (int i = 0; i < _events.Length; ++i)
            {
                RegisterAllEvent(_events[i]);
            }

            // Listeners are notified only after a successful response.
            if(OnAllSinglePlayerEventRegister != null)
            {
                OnAllSinglePlayerEventRegister();
            }
        }
    }

    /// <summary>
    /// Search the event by id in the 3 lists of events: previewEvents, activeEvents and finishedEvents
    /// </summary> 
    /// <returns>Returns a SerializableSinglePlayerEvent if it find the event by id in some of the all events lists, null if the event is not in any of the lists</returns>
    public SerializableSinglePlayerEvent SearchEventInAllLists(string _eventId)
    {
        // Lists are searched in the order preview, active, finished, and the first hit wins, so an
        // id present in two lists resolves to its earlier list.
        SerializableSinglePlayerEvent eventFound = SearchEvent(_eventId, previewEvents, false);

        if (eventFound == null)
        {
            eventFound = SearchEvent(_eventId, activeEvents, false);
        }

        if (eventFound == null)
        {
            eventFound = SearchEvent(_eventId, finishedEvents, false);
        }

        return eventFound;
    }

    /// <summary>
    /// Search the event by id in the activeEvents list
    /// </summary>
    /// <returns>Returns a SerializableSinglePlayerEvent if it find the event by id in the activeEvents list, will return null if the event is not in the activeEvents list</returns>
    public SerializableSinglePlayerEvent SearchActiveEvent(string _eventId)
    {
        SerializableSinglePlayerEvent eventFound = SearchEvent(_eventId, activeEvents);

        return eventFound;

    }



    /// <summary>
    /// Linear search by GetId; returns the first match, or null when the id is absent or the list
    /// is empty.
    /// </summary>
    private SerializableSinglePlayerEvent SearchEvent(string _eventId, List<SerializableSinglePlayerEvent> _collection, bool _showError = true)
    {
        SerializableSinglePlayerEvent eventFound = null;

        for (int i = 0; i < _collection.Count; i++)
        {
            if (_collection[i].GetId() == _eventId)
            {
                eventFound = _collection[i];
                break;
            }
        }

        return eventFound;
    }

    public bool ThereIsAnActiveSinglePlayerEvent()
    {
        return activeEvents.Count > 0;
    }

    public bool ThereIsAPreviewSinglePlayerEvent()
    {
        return previewEvents.Count > 0;
    }

    /// <summary>
    /// Starts one image download per event in the three date lists, then yields a single value and
    /// sets the images-downloaded flag when resumed; setting the flag does not depend on
    /// donwloadedImagesCount.
    /// </summary>
    public IEnumerator GetImagesFromAllEvents()
    {
        List<SerializableSinglePlayerEvent> allEvents = GetAllEvents();

        int allEventsCount = allEvents.Count;
       
        for(int i= 0; i < allEventsCount; ++i)
        {
            GetEventImage(allEvents[i]);
        }

        yield return allEventsCount > donwloadedImagesCount;
        GameFSM.Instance.downloadContentState.allSinglePlayerEventsImagesDownloaded = true;
    }

    public void GetEventImage(SerializableSinglePlayerEvent _singlePlayerEvent)
    {        
        // The request path is the prefix plus imgUrl, so an imgUrl of "banner.png" becomes
        // "gladiators-heroes/banner.png".
        ImageDownloader.Instance.GetImage(DOWNLOAD_SERVER_URL + _singlePlayerEvent.imgUrl, ImagedDonwloaded,true);
    }

    public void ImagedDonwloaded(Texture2D _image)
    {
        // The texture is not kept here; only the count changes.
        donwloadedImagesCount++;
    }

    public List<SerializableSinglePlayerEvent> GetAllEvents()
    {
        // Builds a new list in active, finished, preview order, so changing it does not alter the
        // stored lists.
        List<SerializableSinglePlayerEvent> allEvents = new List<SerializableSinglePlayerEvent>();
        allEvents.AddRange(activeEvents);
        allEvents.AddRange(finishedEvents);
        allEvents.AddRange(previewEvents);

        return allEvents;
    }

    public List<SerializableSinglePlayerEvent> GetAllServerEvents()
    {
        // Returns a shallow copy of allEvents, so callers can reorder or trim it without touching
        // the field.
        List<SerializableSinglePlayerEvent> allEvents = new List<SerializableSinglePlayerEvent>();
        allEvents.AddRange(this.allEvents);

        return allEvents;
    }

    /// <summary>
    /// Builds the reward for an event whose stored data has a reward pending by merging the special
    /// rewards of every stage up to the player's current one. With _claimReward it also stores that
    /// registry as pending and marks the event claimed.
    /// </summary>
    public RewardsRegistry GetCurrentRewardFromEvent(string _eventId, bool _claimReward = false)
    {
        RewardsRegistry rewardRegistry = null;
        // The stored data is dereferenced without a null check, so the event must already be known
        // to the game data.
        SinglePlayerEventData eventData = GameFSM.gameData.GetSinglePlayerEventData(_eventId);

        if (eventData.hasRewardToBeClaimed)
        {
            SerializableSinglePlayerEvent singlePlayerEvent = SearchEventInAllLists(_eventId);

            if (singlePlayerEvent != null)
            {
                // The search above only gates this branch; GetEventFromId supplies the instance
                // whose stages are read.
                List<ChestReward.ChestRewardInfo> rewardsList = GetInfoRewardsFromEventInCurrentStage(GetEventFromId(_eventId), GameFSM.gameData.GetCurrentStageByEventId(_eventId));
                rewardRegistry = GetRewardsEventFromRewardsInfo(rewardsList);
            }
        }

        // This block does not depend on the branch above: the flags change and the registry is
        // stored even when it is null.
        if (_claimReward)
        {
            GameFSM.gameData.StorePendingReward(rewardRegistry);

            eventData.hasRewardToBeClaimed = false;
            eventData.isClaimed = true;
        }


        return rewardRegistry;
    }

    public SerializableSinglePlayerEvent GetEventFromId(string _eventId)
    {
        SerializableSinglePlayerEvent somePlayerEvent = null;

        // There is no break, so when an id appears in more than one list the last match wins, in
        // the order active, finished, preview.
        List<SerializableSinglePlayerEvent> allEvents = GetAllEvents();

        for (int i = 0; i < allEvents.Count; ++i)
        {
            if (allEvents[i].GetId() == _eventId)
            {
                somePlayerEvent = allEvents[i];
            }
        }

        return somePlayerEvent;
    }

    /// <summary>
    /// Generates each chest reward at the fighters' tweaked metalevel and merges the non-empty ones
    /// into the first non-empty registry. Returns null for an empty list, or when every result is
    /// null or has no rewards.
    /// </summary>
    public RewardsRegistry GetRewardsEventFromRewardsInfo(List<ChestReward.ChestRewardInfo> _list)
    {
        RewardsRegistry rewardRegistry = null;

        int itemLevel = GameFSM.gameData.GetFightersTweakedMetalevel();

        for (int i = 0; i < _list.Count; ++i)
        {
            RewardsRegistry tempRewardRegistry = GameFSM.Instance.prefabs.chestRewardGenerator.GenerateReward(_list[i], itemLevel);
            
            if (tempRewardRegistry == null || tempRewardRegistry.GetTotalNumberOfRewards(true) == 0)
            {
                continue;
            }
            if (rewardRegistry == null)
            {
                rewardRegistry = tempRewardRegistry;
            }
            else
            {
                rewardRegistry.Merge(tempRewardRegistry);
            }

        }

        return rewardRegistry;
    }

    /// <summary>
    /// Collects special rewards from stages 0 through _currentStage inclusive: with _currentStage 2
    /// and special rewards on stages 0 and 2, two entries come back. _currentStage must be below
    /// the stage count or the indexer throws.
    /// </summary>
    public List<ChestReward.ChestRewardInfo> GetInfoRewardsFromEventInCurrentStage(SerializableSinglePlayerEvent _singlePlayerEvent, int _currentStage)
    {
        List<ChestReward.ChestRewardInfo> stageRewards = new List<ChestReward.ChestRewardInfo>();
        for (int i = 0; i <= _currentStage; ++i)
        {
            SerializableChainedMatch.Stage stage = _singlePlayerEvent.chainedMatches.stages[i];
            if (stage.hasSpecialReward)
            {
                stageRewards.Add(stage.specialReward);
            }
        }

        return stageRewards;
    }

    /// <summary>
    /// Returns a preview or active event whose stored data is marked new, or null. The active
    /// search runs after the preview one and overwrites the result, so a new active event takes
    /// precedence.
    /// </summary>
    public SerializableSinglePlayerEvent GetNewEvent()
    {
        SerializableSinglePlayerEvent newEvent = null;
        for (int i = 0; i < previewEvents.Count; i++)
        {
            SinglePlayerEventData eventData = GameFSM.gameData.GetSinglePlayerEventData(previewEvents[i].id);
            if (eventData != null && eventData.isNew)
            {
                newEvent = previewEvents[i];
                break;
            }
        }

        for (int i = 0; i < activeEvents.Count; i++)
        {
            SinglePlayerEventData eventData = GameFSM.gameData.GetSinglePlayerEventData(activeEvents[i].id);
            if (eventData != null && eventData.isNew)
            {
                newEvent = activeEvents[i];
                break;
            }
        }
        return newEvent;
    }


    /// <summary>
    /// Compares the stage index in _eventData with the next stage index computed from that index
    /// and from the headquarters level saved when the player joined. With no saved data for _event
    /// the result is false.
    /// </summary>
    public bool IsSinglePlayerEventCompleted(SerializableSinglePlayerEvent _event, SinglePlayerEventData _eventData)
    {
        bool isEventCompleted = false;
        SinglePlayerEventData eventData = GameFSM.gameData.GetSinglePlayerEventData(_event.id);
        if(eventData != null)
        {
            int nextStage = _event.chainedMatches.GetNextStageIndex(_eventData.stageIndex, eventData.playerHqLevelWhenJoined);
            if (_eventData.stageIndex >= nextStage)
                isEventCompleted = true;
        }
        
        return isEventCompleted;
    }

    public void SetSinglePlayerEventStage(string _eventId, int _stage)
    {
        // The event must already have stored data, since the result is dereferenced directly.
        SinglePlayerEventData eventData = GameFSM.gameData.GetSinglePlayerEventData(_eventId);
        eventData.stageIndex = _stage;
    }

    /// <summary>
    /// Remembers the event once per id so list rebuilds keep it, then registers it without running
    /// the configurator. A repeat call with the same id re-registers it and replaces list entries
    /// with that id.
    /// </summary>
    public void ManuallyRegisterConfiguredEvent(SerializableSinglePlayerEvent _configuredSinglePlayerEvent)
    {
        if (!manuallyRegisteredEvents.Exists(x => x.GetId() == _configuredSinglePlayerEvent.GetId()))
        {
            manuallyRegisteredEvents.Add(_configuredSinglePlayerEvent);
        }

        RegisterEvent(_configuredSinglePlayerEvent, false);
    }

    private void AddDevelopmentEvent()
    {
        if (Debug.isDebugBuild || DeveloperMenu.DeveloperMenuEnabled)
        {
            if (developmentSinglePlayerEvent != null)
            {
                RegisterEvent(developmentSinglePlayerEvent.serializableEventTemplate, true, true);
            }
        }
    }

    /// <summary>
    /// Skips ids present in the game data's inactive events and events rejected by
    /// ConfigureEventAndSave, then files the event by date, checking finished first, then started,
    /// then previewable. An event matching none of these is still saved to the game data but added
    /// to no list.
    /// </summary>
    private void RegisterEvent(SerializableSinglePlayerEvent _event, bool _configurationNeeded, bool _developmentEvent = false)
    {
        if(GameFSM.gameData.inactiveEvents.ContainsKey(_event.GetId()))
        {
            return;
        }

        bool isValidEvent = ConfigureEventAndSave(_event, _configurationNeeded);
        if (!isValidEvent)
        {
            return;
        }

        if (_event.HasFinished())
        {
            UpdateOrAdd(_event, finishedEvents);
        }
        else if (_event.HasStarted())
        {
            UpdateOrAdd(_event, activeEvents);
        }
        else if (_event.CanBePreviewed())
        {
            UpdateOrAdd(_event, previewEvents);
        }
    }

    /// <summary>
    /// Configures and saves like RegisterEvent, but without the inactive check or date sorting, and
    /// appends without looking for an existing id.
    /// </summary>
    private void RegisterAllEvent(SerializableSinglePlayerEvent _event, bool _developmentEvent = false)
    {
        

        bool isValidEvent = ConfigureEventAndSave(_event, true);
        if (!isValidEvent)
        {
            return;
        }


        allEvents.Add(_event);
    }

    /// <summary>
    /// Configures the event for a headquarters level, records it in the game data, and returns
    /// whether it is valid.
    /// </summary>
    private bool ConfigureEventAndSave(SerializableSinglePlayerEvent _event, bool _configure)
    {
        string eventId = _event.GetId();

        bool isEventAlreadyAdded = GameFSM.gameData.IsEventAlreadyAdded(eventId);

        // An already known event keeps the level saved when the player joined, so its
        // configuration stays stable: joined at level 4 and now at level 9, it is still configured
        // for 4. A new event uses the current level.
        int playerHqLevel = 0;
        if (isEventAlreadyAdded)
        {
            SinglePlayerEventData eventData = GameFSM.gameData.GetSinglePlayerEventData(eventId);
            playerHqLevel = eventData.playerHqLevelWhenJoined;
        }
        else
        {
            playerHqLevel = GameFSM.gameData.GetHqLevel();
        }

        bool isValidEvent = false;
        if (_configure)
        {
            // When _configure is false the event counts as valid without running the configurator.
            isValidEvent = singlePlayerEventConfigurator.ConfigureEvent(_event, playerHqLevel);
        }
        else
        {
            isValidEvent = true;
        }

        if (isValidEvent && !isEventAlreadyAdded)
        {
            GameFSM.gameData.AddNewEvent(_event);
        }

        if (isValidEvent)
        {
            SinglePlayerEventData eventData = GameFSM.gameData.GetSinglePlayerEventData(eventId);
            // A saved join level of 0 is treated as unset and filled with the level used above,
            // for new events and for stored ones that never got one.
            if (eventData != null && eventData.playerHqLevelWhenJoined == 0)
            {
                eventData.SetHqLevelForThisEvent(playerHqLevel);
            }
        }

        return isValidEvent;
    }

    /// <summary>
    /// Replaces an entry with the same id in place, keeping its position, or appends when none
    /// exists.
    /// </summary>
    private void UpdateOrAdd(SerializableSinglePlayerEvent _event, List<SerializableSinglePlayerEvent> _collection)
    {
        int index = -1;
        for(int i = 0; i < _collection.Count; i++)
        {
            if(_collection[i].GetId() == _event.GetId())
            {
                index = i;
                break;
            }
        }
        
        if( index == -1)
        {
            _collection.Add(_event);
        }
        else
        {
            _collection[index] = _event;
        }
    }

    /// <summary>
    /// Clears the list except for entries whose id belongs to a manually registered event; with
    /// none registered it simply clears.
    /// </summary>
    private void ClearEventsCollection(List<SerializableSinglePlayerEvent> _collection)
    {
        if (manuallyRegisteredEvents.Count == 0)
        {
            _collection.Clear();
        }
        else
        {
            _collection.RemoveAll(x => !manuallyRegisteredEvents.Exists(y => y.GetId() == x.id));
        }
    }

}
