using System;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using UnityEngine;

/// <summary>
/// Keeps the multiplayer events: the local ones (assets) and the ones the server's events board
/// offers, each made from a local event with the board's settings. Also asks the server for the
/// results of the matches played against the player's defences, and posts the player's scores
/// to the events' leaderboards.
/// </summary>
public class MultiplayerEventsController : MonoBehaviour
{
    /// <summary>
    /// One event of the server's board: the local event it is based on and what it changes.
    /// </summary>
    public class EventEntry : CollectionEntry
    {
        public string baseEvent;
        public string eventNameKey;
        public bool isAvailable = true;
        public int orderIndex;
        public string startDate;
        public string endDate;
        public string posterPath;
        public string password;
        public string gpsCoordinates;
        public int gpsRadius;
    }

    private static readonly string BOARD_COLLECTION = "multiplayerEvents";

    public static MultiplayerEventsController Instance { get; private set; }

    public static Action OnNewMultiplayerResultsRequestEnds;

    private MultiplayerEvent[] cachedEvents = new MultiplayerEvent[0];
    private List<MatchResultSummary> newMatchResults = new List<MatchResultSummary>();

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public MultiplayerEvent[] GetAllLocalEvents()
    {
        return MultiplayerEvent.LoadAllEvents();
    }

    public MultiplayerEvent[] GetCachedEventsFromServer()
    {
        return this.cachedEvents;
    }

    public void RetrieveMultiplayerEventsBoardEntries()
    {
        this.RetrieveMultiplayerEventsBoardEntries(null);
    }

    /// <summary>
    /// Downloads the board and hands over its events (null when the request failed).
    /// </summary>
    public void RetrieveMultiplayerEventsBoardEntries(Action<MultiplayerEvent[]> _onFinished)
    {
        FENLAREXOnlineManager.Instance.GetCollection<EventEntry>(BOARD_COLLECTION, (LogEventResponse _response, EventEntry[] _entries) =>
        {
            MultiplayerEvent[] events = null;
            if (!_response.HasErrors && _entries != null)
            {
                List<MultiplayerEvent> list = new List<MultiplayerEvent>();
                foreach (EventEntry entry in _entries)
                {
                    MultiplayerEvent multiplayerEvent = CreateEvent(entry);
                    if (multiplayerEvent != null)
                    {
                        list.Add(multiplayerEvent);
                    }
                }
                events = list.ToArray();
                this.cachedEvents = events;
            }
            if (_onFinished != null)
            {
                _onFinished(events);
            }
        });
    }

    /// <summary>
    /// Refreshes a board event from the server before it is played; true for a local event.
    /// </summary>
    public void RetrieveAndUpdateMultiplayerEvent(MultiplayerEvent _event, Action<bool> _onFinished)
    {
        if (!_event.IsCreatedWithOnlineData())
        {
            _onFinished(true);
            return;
        }
        FENLAREXOnlineManager.Instance.GetCollectionEntry<EventEntry>(BOARD_COLLECTION, _event.name, (LogEventResponse _response, EventEntry _entry) =>
        {
            bool success = !_response.HasErrors && _entry != null;
            if (success)
            {
                ApplyEntry(_event, _entry);
            }
            _onFinished(success);
        });
    }

    public MultiplayerEvent SearchInLocalAndCachedMultiplayerEventsFromData(MultiplayerEventData _data)
    {
        foreach (MultiplayerEvent multiplayerEvent in this.GetAllEvents())
        {
            if (multiplayerEvent.GetName() == _data.eventId)
            {
                return multiplayerEvent;
            }
        }
        return null;
    }

    /// <summary>
    /// Events running now whose defence lineup is missing or outdated.
    /// </summary>
    public int GetOutdadedEvents()
    {
        DateTime now = TimeManager.Instance.GetServerTime();
        UserInfo user = GameFSM.userSaveGame.GetUserInfo();
        int count = 0;
        foreach (MultiplayerEvent multiplayerEvent in this.GetAllEvents())
        {
            if (multiplayerEvent.CanBePlayed(now) != null)
            {
                continue;
            }
            MultiplayerEventData data = GameFSM.gameData.SearchMultiplayerEvent(multiplayerEvent.GetName());
            if (data == null || data.IsOutdated(user, multiplayerEvent, now))
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Asks the server for the results of matches played against the player; announced through
    /// OnNewMultiplayerResultsRequestEnds.
    /// </summary>
    public void ForceCheckForNewMultiplayerResults()
    {
        GameSparksManager gameSparks = FENLAREXOnlineManager.Instance.GetComponent<GameSparksManager>();
        gameSparks.RetrieveMatchResults(false, (LogEventResponse _response, List<MatchResultSummary> _results) =>
        {
            this.newMatchResults = _results ?? new List<MatchResultSummary>();
            if (OnNewMultiplayerResultsRequestEnds != null)
            {
                OnNewMultiplayerResultsRequestEnds();
            }
        });
    }

    /// <summary>
    /// The results of the last check (matches played against the player).
    /// </summary>
    public List<MatchResultSummary> GetMatchResults()
    {
        return this.newMatchResults;
    }

    public bool ThereAreNewMatchResults()
    {
        return this.newMatchResults.Count > 0;
    }

    /// <summary>
    /// Posts the player's scores to the leaderboard of every event where a defence is set.
    /// </summary>
    public void UpdateAllLeaderboardsScores(MultiplayerEvent.LeaderboardUptdateTrigger _trigger)
    {
        foreach (MultiplayerEvent multiplayerEvent in this.GetAllEvents())
        {
            if (GameFSM.gameData.SearchMultiplayerEvent(multiplayerEvent.GetName()) != null)
            {
                FENLAREXOnlineManager.Instance.UpdateLeaderboardScore(multiplayerEvent, _trigger);
            }
        }
    }

    private List<MultiplayerEvent> GetAllEvents()
    {
        List<MultiplayerEvent> events = new List<MultiplayerEvent>(this.GetAllLocalEvents());
        events.AddRange(this.cachedEvents);
        return events;
    }

    /// <summary>
    /// A copy of the board entry's base event with the entry's settings; null without base.
    /// </summary>
    private static MultiplayerEvent CreateEvent(EventEntry _entry)
    {
        MultiplayerEvent baseEvent = MultiplayerEvent.LoadEvent<MultiplayerEvent>(_entry.baseEvent);
        if (baseEvent == null)
        {
            return null;
        }
        MultiplayerEvent multiplayerEvent = UnityEngine.Object.Instantiate(baseEvent);
        multiplayerEvent.name = _entry.id;
        multiplayerEvent.createdWithOnlineData = true;
        ApplyEntry(multiplayerEvent, _entry);
        return multiplayerEvent;
    }

    private static void ApplyEntry(MultiplayerEvent _event, EventEntry _entry)
    {
        _event.eventNameKey = _entry.eventNameKey;
        _event.isAvailable = _entry.isAvailable;
        _event.orderIndex = _entry.orderIndex;
        _event.startDate = _entry.startDate;
        _event.endDate = _entry.endDate;
        _event.posterPath = _entry.posterPath;
        _event.password = _entry.password;
        _event.gpsCoordinates = _entry.gpsCoordinates;
        _event.gpsRadius = _entry.gpsRadius;
    }
}
