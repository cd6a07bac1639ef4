using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A multiplayer event: matches against other players' defence lineups, found on the event's
/// matchmaking leaderboard by the two scores it posts. It may have dates (with a preview before
/// the start), seasons after which the defence must be set again, a password, a geographic area
/// and limits on how often the same player can be attacked. Local events are assets under
/// Resources; others come from the server (online data).
/// </summary>
public class MultiplayerEvent : BaseMatch
{
    public enum LeaderboardUptdateTrigger
    {
        CURRENT_MATCH,
        HQ_LEVEL_UP
    }

    [Serializable]
    public class MatchmakingLeaderboard
    {
        public string leaderboardName;
    }

    /// <summary>
    /// One of the two scores posted to the leaderboard: the defence lineup's power or the fame.
    /// A power score only pairs players whose power is close enough.
    /// </summary>
    [Serializable]
    public class ScoreDefinition
    {
        public bool isPower;
        /// <summary>
        /// Largest difference allowed, as a fraction of the matchmaking power (0.2 is ±20%).
        /// </summary>
        public float maxPowerDifference = 0.2f;

        public bool PlayerHasValidScore(int _matchmakingValue, int _enemyScore)
        {
            return Mathf.Abs(_enemyScore - _matchmakingValue) <= _matchmakingValue * this.maxPowerDifference;
        }
    }

    private static readonly string ERROR_NO_SERVER_TIME = "MULTIPLAYER_EVENT_NO_SERVER_TIME";
    private static readonly string ERROR_NOT_AVAILABLE = "MULTIPLAYER_EVENT_NOT_AVAILABLE";
    private static readonly string ERROR_NOT_STARTED = "MULTIPLAYER_EVENT_NOT_STARTED";
    private static readonly string ERROR_ENDED = "MULTIPLAYER_EVENT_ENDED";

    public string eventNameKey;
    public bool isAvailable = true;
    public int orderIndex;
    public string startDate;
    public string endDate;
    public int previewHours;
    /// <summary>
    /// Resources path of the poster, or an address to download it from.
    /// </summary>
    public string posterPath;
    public string password;
    public string gpsCoordinates;
    public int gpsRadius;

    public MatchmakingLeaderboard matchmakingLeaderboard = new MatchmakingLeaderboard();
    public ScoreDefinition score1 = new ScoreDefinition();
    public ScoreDefinition score2 = new ScoreDefinition();
    public bool ignoreOnlinePlayersForMatchmaking;
    public bool useShield = true;
    public float shieldMultiplier = 1f;
    public bool briefShieldWhenEnemyPreviewed;
    public bool canChangeEnemy = true;
    public bool pairUsersOfSameClan;
    public double secondsToAttackSamePlayer;
    /// <summary>
    /// Opponents that can be searched by difficulty (NORMAL, HARD, EPIC); 0 is no limit.
    /// </summary>
    public int[] opponentSearchLimits = new int[0];

    /// <summary>
    /// Length of a season (0: the event is a single season) and the number of seasons.
    /// </summary>
    public int seasonDurationHours;
    public int maxSeasons = 1;

    [NonSerialized]
    public bool createdWithOnlineData;

    public static MultiplayerEvent[] LoadAllEvents()
    {
        return Resources.LoadAll<MultiplayerEvent>(MatchResultSummary.MULTIPLAYER_EVENTS_FOLDER);
    }

    public static T LoadEvent<T>(string _name) where T : MultiplayerEvent
    {
        return Resources.Load<T>(MatchResultSummary.MULTIPLAYER_EVENTS_FOLDER + _name);
    }

    public bool IsCreatedWithOnlineData()
    {
        return this.createdWithOnlineData;
    }

    public void LoadPoster(Action<Texture2D> _onLoaded)
    {
        if (string.IsNullOrEmpty(this.posterPath))
        {
            _onLoaded(null);
        }
        else if (this.posterPath.Contains("://"))
        {
            ImageDownloader.Instance.GetImage(this.posterPath, _onLoaded, true);
        }
        else
        {
            _onLoaded(Resources.Load<Texture2D>(this.posterPath));
        }
    }

    #region Dates
    public DateTime? GetStartDate()
    {
        return ParseDate(this.startDate);
    }

    public DateTime? GetEndDate()
    {
        return ParseDate(this.endDate);
    }

    /// <summary>
    /// Started (an event without a start date always is); false without server time.
    /// </summary>
    public bool IsReleased(DateTime? _now)
    {
        DateTime? start = this.GetStartDate();
        return !start.HasValue || (_now.HasValue && _now.Value >= start.Value);
    }

    /// <summary>
    /// Not started yet but shown, in the preview hours before the start.
    /// </summary>
    public bool IsInPreview(DateTime? _now)
    {
        DateTime? start = this.GetStartDate();
        return start.HasValue && _now.HasValue && _now.Value < start.Value && _now.Value >= start.Value.AddHours(-this.previewHours);
    }

    /// <summary>
    /// Seconds since the event ended; zero or less while it runs (or has no end date).
    /// </summary>
    public double SecondsSinceEnd(DateTime? _now)
    {
        DateTime? end = this.GetEndDate();
        if (!end.HasValue || !_now.HasValue)
        {
            return -1.0;
        }
        return (_now.Value - end.Value).TotalSeconds;
    }

    /// <summary>
    /// Whether the event ends at or before the given date.
    /// </summary>
    public bool HasExpired(DateTime? _date)
    {
        DateTime? end = this.GetEndDate();
        return end.HasValue && _date.HasValue && end.Value <= _date.Value;
    }

    /// <summary>
    /// Null when the event can be played at that time, else the key of the reason.
    /// </summary>
    public string CanBePlayed(DateTime? _now)
    {
        if (!_now.HasValue)
        {
            return ERROR_NO_SERVER_TIME;
        }
        if (!this.isAvailable)
        {
            return ERROR_NOT_AVAILABLE;
        }
        if (!this.IsReleased(_now))
        {
            return ERROR_NOT_STARTED;
        }
        if (this.SecondsSinceEnd(_now) > 0.0)
        {
            return ERROR_ENDED;
        }
        return null;
    }
    #endregion

    #region Seasons
    public int GetMaxSeasons(UserInfo _user)
    {
        return this.seasonDurationHours > 0 ? Mathf.Max(1, this.maxSeasons) : 1;
    }

    /// <summary>
    /// The season running at that date, counted from the start.
    /// </summary>
    public int GetCurrentSeasonConfigIndex(UserInfo _user, DateTime _date)
    {
        if (this.seasonDurationHours <= 0)
        {
            return 0;
        }
        double hours = (_date - this.GetSeasonsOrigin()).TotalHours;
        int index = hours > 0 ? (int)(hours / this.seasonDurationHours) : 0;
        return Mathf.Min(index, this.GetMaxSeasons(_user) - 1);
    }

    /// <summary>
    /// When the current season ends (the event's end for a single season).
    /// </summary>
    public DateTime GetNextEndOfSeason()
    {
        DateTime now = TimeManager.Instance.GetServerTime();
        if (this.seasonDurationHours <= 0)
        {
            DateTime? end = this.GetEndDate();
            return end.HasValue ? end.Value : DateTime.MaxValue;
        }
        int index = this.GetCurrentSeasonConfigIndex(GameFSM.userSaveGame.GetUserInfo(), now);
        return this.GetSeasonsOrigin().AddHours((index + 1) * (double)this.seasonDurationHours);
    }

    private DateTime GetSeasonsOrigin()
    {
        DateTime? start = this.GetStartDate();
        return start.HasValue ? start.Value : new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    }
    #endregion

    #region Password and area
    public bool HasPassword()
    {
        return !string.IsNullOrEmpty(this.password);
    }

    public bool IsPasswordValid(string _password)
    {
        return !this.HasPassword() || this.password == _password;
    }

    public bool IsGeoRestricted()
    {
        return !string.IsNullOrEmpty(this.gpsCoordinates) && this.gpsRadius > 0;
    }
    #endregion

    #region Matchmaking
    public bool HasOpponentSearchLimit(MatchDifficulties _difficulty)
    {
        return this.GetOpponentSearchLimit(_difficulty) > 0;
    }

    public int GetOpponentSearchLimit(MatchDifficulties _difficulty)
    {
        int index = (int)_difficulty;
        return index >= 0 && index < this.opponentSearchLimits.Length ? this.opponentSearchLimits[index] : 0;
    }

    public int GetScore1(string _leaderboardName)
    {
        return this.GetScore(this.score1);
    }

    public int GetScore2(string _leaderboardName)
    {
        return this.GetScore(this.score2);
    }

    /// <summary>
    /// The player's value for a score: the power of the defence lineup saved for this event, or
    /// the fame.
    /// </summary>
    private int GetScore(ScoreDefinition _score)
    {
        if (!_score.isPower)
        {
            return GameFSM.userSaveGame.GetUserInfo().GetFame();
        }
        int power = 0;
        MultiplayerEventData data = GameFSM.gameData.SearchMultiplayerEvent(this.GetName());
        if (data != null)
        {
            foreach (MultiplayerEventData.FighterEventConfig config in data.fightersConfig)
            {
                FighterData fighter = GameFSM.gameData.fighters.Find(f => f.id == config.fighterId);
                if (fighter != null)
                {
                    power += fighter.power;
                }
            }
        }
        return power;
    }
    #endregion

    private static DateTime? ParseDate(string _date)
    {
        DateTime date;
        if (!string.IsNullOrEmpty(_date) && DateTime.TryParse(_date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date))
        {
            return date;
        }
        return null;
    }
}
