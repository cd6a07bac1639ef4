using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The player's profile as the server knows it: ids and names, device, city level and XP, fame,
/// prestige, power, division, season, flags set by the studio and the multiplayer events joined.
/// The progression numbers are kept twice: plainly (what the server sends, the *OLD setters) and
/// as scrambled ints (the safe reads).
/// </summary>
[Serializable]
public class UserInfo
{
    /// <summary>
    /// The player's state in one multiplayer event, sent to the server as Json.
    /// </summary>
    [Serializable]
    public class MultiplayerEvent
    {
        public string eventId;
        public DateTime lastSyncDate;
        public int seasonIndex = -1;

        public static string ToJSON(MultiplayerEvent _event)
        {
            return JsonConvert.SerializeObject(_event);
        }

        public static MultiplayerEvent FromJSON(string _json)
        {
            return JsonConvert.DeserializeObject<MultiplayerEvent>(_json);
        }
    }

    public string userId;
    public string customUsername;
    public string deviceName;
    public string nationality;
    public string country;
    public bool useFB;

    public int level;
    public int xp;
    public int fame;
    public int prestige;
    public int playerPower;
    public int division;
    public ScrambledInt scrambledLevel = new ScrambledInt(0);
    public ScrambledInt scrambledXp = new ScrambledInt(0);
    public ScrambledInt scrambledFame = new ScrambledInt(0);
    public ScrambledInt scrambledPrestige = new ScrambledInt(0);
    public ScrambledInt scrambledPlayerPower = new ScrambledInt(0);
    public ScrambledInt scrambledDivision = new ScrambledInt(0);

    public bool maintenance;
    public bool forceMaintenanceUpdate;
    public bool banned;
    public int compatibilityVersion;
    public string gameVersion;
    public string gameDataUploadId;
    public int seasonIndex = -1;
    public int multiplayerAttackSeasonIndex = -1;
    public Dictionary<string, MultiplayerEvent> multiplayerEvents = new Dictionary<string, MultiplayerEvent>();

    public DateTime lastTimeWriteLocalUtc;
    public DateTime lastTimeWriteOnlineUtc;

    public UserInfo()
    {
    }

    /// <summary>
    /// The name shown for the player: the chosen one, or the player id without one.
    /// </summary>
    [JsonIgnore]
    public string Username
    {
        get { return !string.IsNullOrEmpty(this.customUsername) ? this.customUsername : (this.userId ?? string.Empty); }
    }

    /// <summary>
    /// Takes every value of another user info (the cloud one replacing the local one).
    /// </summary>
    public void Initialize(UserInfo _other)
    {
        JsonConvert.PopulateObject(JsonConvert.SerializeObject(_other), this, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
        this.OnLoad();
    }

    /// <summary>
    /// After loading: missing collections are made and scrambled values missing from older saves
    /// are taken from the plain ones.
    /// </summary>
    public void OnLoad()
    {
        if (this.multiplayerEvents == null)
        {
            this.multiplayerEvents = new Dictionary<string, MultiplayerEvent>();
        }
        this.scrambledLevel = this.scrambledLevel ?? new ScrambledInt(this.level);
        this.scrambledXp = this.scrambledXp ?? new ScrambledInt(this.xp);
        this.scrambledFame = this.scrambledFame ?? new ScrambledInt(this.fame);
        this.scrambledPrestige = this.scrambledPrestige ?? new ScrambledInt(this.prestige);
        this.scrambledPlayerPower = this.scrambledPlayerPower ?? new ScrambledInt(this.playerPower);
        this.scrambledDivision = this.scrambledDivision ?? new ScrambledInt(this.division);
    }

    #region Ids and device
    /// <summary>
    /// The player id given by the server; before there is one, this device's id stands in unless
    /// _deviceFallback is false (then it is empty).
    /// </summary>
    public string GetUserId(bool _deviceFallback = true)
    {
        if (string.IsNullOrEmpty(this.userId) && _deviceFallback)
        {
            return SystemInfo.deviceUniqueIdentifier;
        }
        return this.userId;
    }

    public void SetUserId(string _userId)
    {
        this.userId = _userId;
    }

    public string GetUserName()
    {
        return this.customUsername;
    }

    public void SetUserName(string _name)
    {
        this.customUsername = _name;
    }

    public string GetDeviceName()
    {
        return this.deviceName;
    }

    public void SetDeviceName(string _deviceName)
    {
        this.deviceName = _deviceName;
    }

    public void RefreshDeviceName()
    {
        this.deviceName = SystemInfo.deviceName;
    }

    public void SetCountry(string _country)
    {
        this.country = _country;
    }

    public void UpdateGameVersion()
    {
        if (GameFSM.Instance != null)
        {
            this.gameVersion = GameFSM.Instance.gameVersion;
            this.compatibilityVersion = GameFSM.Instance.compatibilityVersion;
        }
    }

    public int GetCompatibilityVersion()
    {
        return this.compatibilityVersion;
    }

    public bool IsUnderMaintenance()
    {
        return this.maintenance;
    }
    #endregion

    #region Progression
    public int GetXp(bool _safe = true)
    {
        return _safe ? this.scrambledXp.GetUnsafeValue() : this.xp;
    }

    /// <summary>
    /// Adds city XP; _save writes the save game at once (e.g. on a new level).
    /// </summary>
    public void AddXp(int _xp, bool _save)
    {
        this.xp += _xp;
        this.scrambledXp.Add(_xp);
        if (_save && SaveGameManager.Instance != null)
        {
            SaveGameManager.Instance.SaveGame();
        }
    }

    public void OverrideXp(int _xp)
    {
        this.scrambledXp.Assign(_xp);
    }

    public void OverrideXpOLD(int _xp)
    {
        this.xp = _xp;
    }

    public int GetLevel(bool _safe = true)
    {
        return _safe ? this.scrambledLevel.GetUnsafeValue() : this.level;
    }

    public void OverrideLevel(int _level)
    {
        this.scrambledLevel.Assign(_level);
    }

    public void OverrideLevelOLD(int _level)
    {
        this.level = _level;
    }

    public int GetFame(bool _safe = true)
    {
        return _safe ? this.scrambledFame.GetUnsafeValue() : this.fame;
    }

    public void OverrideFame(int _fame)
    {
        this.scrambledFame.Assign(_fame);
    }

    public void OverrideFameOLD(int _fame)
    {
        this.fame = _fame;
    }

    public int GetPrestige(bool _safe = true)
    {
        return _safe ? this.scrambledPrestige.GetUnsafeValue() : this.prestige;
    }

    public void OverridePrestige(int _prestige)
    {
        this.scrambledPrestige.Assign(_prestige);
    }

    public void OverridePrestigeOLD(int _prestige)
    {
        this.prestige = _prestige;
    }

    public int GetPlayerPower(bool _safe = true)
    {
        return _safe ? this.scrambledPlayerPower.GetUnsafeValue() : this.playerPower;
    }

    public void OverridePlayerPower(int _power)
    {
        this.scrambledPlayerPower.Assign(_power);
    }

    public void OverridePlayerPowerOLD(int _power)
    {
        this.playerPower = _power;
    }

    public int GetDivision(bool _safe = true)
    {
        return _safe ? this.scrambledDivision.GetUnsafeValue() : this.division;
    }

    public void SetDivision(int _division)
    {
        this.division = _division;
        this.scrambledDivision.Assign(_division);
    }
    #endregion

    #region Write times
    public DateTime GetLastTimeWriteLocalUtc()
    {
        return this.lastTimeWriteLocalUtc;
    }

    public void SetLastTimeWriteLocalUtc(DateTime _time)
    {
        this.lastTimeWriteLocalUtc = _time;
    }

    public DateTime GetLastTimeWriteOnlineUtc()
    {
        return this.lastTimeWriteOnlineUtc;
    }

    public void SetLastTimeWriteOnlineUtc(DateTime _time)
    {
        this.lastTimeWriteOnlineUtc = _time;
    }
    #endregion

    #region Multiplayer events
    public Dictionary<string, MultiplayerEvent> GetMultiplayerEvents()
    {
        return this.multiplayerEvents;
    }

    public bool IsTakingPartInEvent(string _eventId)
    {
        return this.multiplayerEvents.ContainsKey(_eventId);
    }

    public void CreateMultiplayerEventIfNeeded(MultiplayerEventData _data)
    {
        if (!this.multiplayerEvents.ContainsKey(_data.eventId))
        {
            MultiplayerEvent multiplayerEvent = new MultiplayerEvent();
            multiplayerEvent.eventId = _data.eventId;
            multiplayerEvent.seasonIndex = this.seasonIndex;
            this.multiplayerEvents.Add(_data.eventId, multiplayerEvent);
        }
    }

    public void UpdateMultiplayerEventSyncData(string _eventId, DateTime _syncDate)
    {
        MultiplayerEvent multiplayerEvent;
        if (this.multiplayerEvents.TryGetValue(_eventId, out multiplayerEvent))
        {
            multiplayerEvent.lastSyncDate = _syncDate;
            multiplayerEvent.seasonIndex = this.seasonIndex;
        }
    }

    /// <summary>
    /// On a new server season: records it, and the league event's entry moves to it. True when
    /// the season changed (the save must be written).
    /// </summary>
    public bool CheckSeasonChangeOperations(LeagueEvent _leagueEvent, int _seasonIndex)
    {
        if (_seasonIndex < 0 || _seasonIndex == this.seasonIndex)
        {
            return false;
        }

        this.seasonIndex = _seasonIndex;
        MultiplayerEvent multiplayerEvent;
        if (_leagueEvent != null && this.multiplayerEvents.TryGetValue(_leagueEvent.name, out multiplayerEvent))
        {
            multiplayerEvent.seasonIndex = _seasonIndex;
        }
        return true;
    }
    #endregion
}
