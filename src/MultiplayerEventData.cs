using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the player keeps for one multiplayer event, saved with the game data: the defence lineup
/// (fighters and their places), when it was set and for which season, the password entered and
/// the last position checked for a geo-restricted event. A lineup of another season, or one
/// that lost a fighter, is outdated and must be set again.
/// </summary>
[Serializable]
public class MultiplayerEventData
{
    [Serializable]
    public class FighterEventConfig
    {
        public string fighterId;
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
    }

    public string eventId;
    public List<FighterEventConfig> fightersConfig = new List<FighterEventConfig>();
    public DateTime lastUpdate;
    public int seasonIndex = -1;
    public bool forcedOutdated;
    public string password;
    public bool hasGpsCoordinates;
    public Vector2 gpsCoordinates;
    public DateTime gpsCoordinatesDate;

    public static MultiplayerEventData NewFromMultiplayerEvent(MultiplayerEvent _event)
    {
        MultiplayerEventData data = new MultiplayerEventData();
        data.eventId = _event.GetName();
        return data;
    }

    /// <summary>
    /// The defence lineup the player set in a configuration match (its first round); keeps the
    /// password and position already saved for the event. Null when the snapshot has no event.
    /// </summary>
    public static MultiplayerEventData NewFromMatchSnapshot(MatchSnapshot _snapshot)
    {
        MultiplayerEvent multiplayerEvent = _snapshot.LoadBaseMatch<MultiplayerEvent>();
        if (multiplayerEvent == null)
        {
            return null;
        }
        MultiplayerEventData data = NewFromMultiplayerEvent(multiplayerEvent);
        MultiplayerEventData old = GameFSM.gameData.SearchMultiplayerEvent(data.eventId);
        if (old != null)
        {
            data.password = old.password;
            data.hasGpsCoordinates = old.hasGpsCoordinates;
            data.gpsCoordinates = old.gpsCoordinates;
            data.gpsCoordinatesDate = old.gpsCoordinatesDate;
        }

        RoundSnapshot round = _snapshot.GetRoundSnapshot(0, true);
        for (int i = 0; i < round.fightersIds.Count; i++)
        {
            FighterEventConfig config = new FighterEventConfig();
            config.fighterId = round.fightersIds[i];
            config.position = round.positions[i];
            config.rotation = round.rotations[i];
            data.fightersConfig.Add(config);
        }
        return data;
    }

    public bool IsOutdated(UserInfo _user, MultiplayerEvent _event)
    {
        return this.IsOutdated(_user, _event, TimeManager.Instance.GetServerTime());
    }

    public bool IsOutdated(UserInfo _user, MultiplayerEvent _event, DateTime _date)
    {
        return this.forcedOutdated || this.fightersConfig.Count == 0 || this.seasonIndex != _event.GetCurrentSeasonConfigIndex(_user, _date);
    }

    public void ForceOutdate()
    {
        this.forcedOutdated = true;
    }

    public void RefreshDate(DateTime _date)
    {
        this.lastUpdate = _date;
        this.forcedOutdated = false;
    }

    public void RefreshSeasonIndex(int _seasonIndex)
    {
        this.seasonIndex = _seasonIndex;
    }

    public string GetSavedPassword()
    {
        return this.password;
    }

    public void SavePassword(string _password)
    {
        this.password = _password;
    }

    public void CacheGpsCoordinates(Vector2 _coordinates, DateTime _date)
    {
        this.hasGpsCoordinates = true;
        this.gpsCoordinates = _coordinates;
        this.gpsCoordinatesDate = _date;
    }

    public bool GetCachedGpsCoordinates(out Vector2 _coordinates, out DateTime _date)
    {
        _coordinates = this.gpsCoordinates;
        _date = this.gpsCoordinatesDate;
        return this.hasGpsCoordinates;
    }
}
