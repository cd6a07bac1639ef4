using System;
using System.Collections.Generic;

/// <summary>
/// A clan as read from the server, and the player's own clan (Current).
/// </summary>
public class Clan
{
    /// <summary>
    /// Clan XP needed for level 2; each further level needs this much more than the one before
    /// (level n starts at XP_STEP_PER_LEVEL * n * (n - 1) / 2).
    /// </summary>
    private const int XP_STEP_PER_LEVEL = 1000;

    #region Static
    /// <summary>
    /// The player's clan, or null when the player has none or it was not loaded yet.
    /// </summary>
    public static Clan Current;
    /// <summary>
    /// True while a request for the player's clan is on its way.
    /// </summary>
    public static bool RequestRunning;

    public static bool HasClan
    {
        get { return Current != null; }
    }

    /// <summary>
    /// The player's own entry in the current clan, or null.
    /// </summary>
    public static ClanMember CurrentMember
    {
        get
        {
            if (Current == null || Current.members == null || GameFSM.userSaveGame == null)
            {
                return null;
            }
            string myId = GameFSM.userSaveGame.GetUserInfo().GetUserId();
            return Current.members.Find((x) => x.id == myId);
        }
    }

    /// <summary>
    /// Asks the server for the player's clan and stores it in Current when the request succeeds
    /// (null when the player has no clan). The callback gets the success flag.
    /// </summary>
    public static void GetMyClan(Action<bool> _callback)
    {
        RequestRunning = true;
        FENLAREXOnlineManager.Instance.GetMyClan((Clan _clan, bool _success) =>
        {
            RequestRunning = false;
            if (_success)
            {
                Current = _clan;
            }
            if (_callback != null)
            {
                _callback(_success);
            }
        });
    }

    /// <summary>
    /// Level reached with the given clan XP, starting at 1: 0-999 gives 1, 1000-2999 gives 2,
    /// 3000-5999 gives 3.
    /// </summary>
    public static int CalculateLevel(int _xp)
    {
        int level = 1;
        while (_xp >= XP_STEP_PER_LEVEL * (level + 1) * level / 2)
        {
            level++;
        }
        return level;
    }
    #endregion

    public string teamId;
    public string teamName;
    public string masterId;
    public string masterName;
    public string bannerBase64;
    public string description;
    public string language;
    /// <summary>
    /// Fame a player needs to join.
    /// </summary>
    public int minRank;
    public bool isOpen;
    /// <summary>
    /// Sum of the members' fame.
    /// </summary>
    public int totalRank;
    public int totalPower;
    /// <summary>
    /// Position in the clan ranking (0 when unknown).
    /// </summary>
    public int ranking;
    public int totalPrestige;
    public ClanWarState warState;
    public int xp;
    public int level;
    public float activity;
    public float longitude;
    public int matchmakingPower;
    public int weightedPower;
    public int warWins;
    public int clanFame;

    public List<ClanMember> members;
    /// <summary>
    /// True when this player asked to join this closed clan less than a day ago.
    /// </summary>
    public bool joinRequestPending;
    /// <summary>
    /// Last clan event seen, sent back so the server can answer "up to date".
    /// </summary>
    public long lastEvent;
    public DateTime nextWar;

    public Clan(string _teamId, string _teamName, string _masterId, string _masterName, string _bannerBase64, string _description, string _language,
        int _minRank, bool _isOpen, int _totalRank, int _totalPower, int _ranking, int _totalPrestige, ClanWarState _warState, int _xp, int _level,
        float _activity, float _longitude, int _matchmakingPower, int _weightedPower, int _warWins, int _clanFame)
    {
        this.teamId = _teamId;
        this.teamName = _teamName;
        this.masterId = _masterId;
        this.masterName = _masterName;
        this.bannerBase64 = _bannerBase64;
        this.description = _description;
        this.language = _language;
        this.minRank = _minRank;
        this.isOpen = _isOpen;
        this.totalRank = _totalRank;
        this.totalPower = _totalPower;
        this.ranking = _ranking;
        this.totalPrestige = _totalPrestige;
        this.warState = _warState;
        this.xp = _xp;
        this.level = _level;
        this.activity = _activity;
        this.longitude = _longitude;
        this.matchmakingPower = _matchmakingPower;
        this.weightedPower = _weightedPower;
        this.warWins = _warWins;
        this.clanFame = _clanFame;
        this.members = new List<ClanMember>();
    }
}
