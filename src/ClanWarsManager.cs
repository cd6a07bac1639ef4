using System;
using UnityEngine;

/// <summary>
/// Follows the clan war of the player's clan: its state (read from the player's clan), the war
/// details from the server, and whether the end of the last war was shown to the player.
/// </summary>
public class ClanWarsManager : MonoBehaviour
{
    #region Constants
    /// <summary>
    /// Share of the war reward a clan gets when it loses.
    /// </summary>
    public const float PERCENTAGE_OF_REWARD_WHEN_LOSS = 0.25f;
    /// <summary>
    /// Share of the war reward each clan gets on a draw.
    /// </summary>
    public const float PERCENTAGE_OF_REWARD_WHEN_DRAW = 0.5f;
    /// <summary>
    /// Last ended war whose result was shown to the player.
    /// </summary>
    private const string END_WAR_NOTIFIED_KEY = "CLAN_WAR_END_NOTIFIED";
    #endregion

    public static ClanWarsManager Instance;
    /// <summary>
    /// Raised with the old and the new state whenever the war state changes.
    /// </summary>
    public static Action<ClanWarState, ClanWarState> OnStateChange;

    [SerializeField]
    private ClanWarMultiplayerEvent clanWarsMultiplayerEvent;

    private bool requestingDetails;
    private ClanWarState lastState = ClanWarState.None;

    /// <summary>
    /// Details of the current or last war, null until read.
    /// </summary>
    public ClanWarDetails Details { get; private set; }

    /// <summary>
    /// The arena of the attack being fought (the capture point the player tapped).
    /// </summary>
    public int AttackedArenaIndex { get; set; }

    /// <summary>
    /// War state of the player's clan (None without clan).
    /// </summary>
    public ClanWarState ClanWarState
    {
        get { return Clan.Current != null ? Clan.Current.warState : ClanWarState.None; }
    }

    /// <summary>
    /// The player's clan among the teams of the war, or null.
    /// </summary>
    public ClanWarDetails.WarTeamData MyTeam
    {
        get
        {
            if (Clan.Current == null || this.Details == null || this.Details.extraData == null)
            {
                return null;
            }
            return this.Details.extraData.teams.Find((x) => x.teamId == Clan.Current.teamId);
        }
    }

    #region Unity
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void Update()
    {
        ClanWarState state = this.ClanWarState;
        if (state != this.lastState)
        {
            ClanWarState oldState = this.lastState;
            this.lastState = state;
            if (this.HasWar())
            {
                this.GetClanWarsDetails();
            }
            if (OnStateChange != null)
            {
                OnStateChange(oldState, state);
            }
        }
    }
    #endregion

    /// <summary>
    /// True when the player's clan has a war in preview, running or ended (details to read).
    /// </summary>
    private bool HasWar()
    {
        return this.ClanWarState != ClanWarState.None && this.ClanWarState != ClanWarState.Searching;
    }

    /// <summary>
    /// Reloads the player's clan and, when it has a war, the war details.
    /// </summary>
    public void Initialize()
    {
        Clan.GetMyClan((bool _success) =>
        {
            if (_success && this.HasWar())
            {
                this.GetClanWarsDetails();
            }
        });
    }

    /// <summary>
    /// Asks the server for the war details of the player's clan; IsRequestingDetails is true
    /// until the answer arrives. Without a clan nothing is asked.
    /// </summary>
    public void GetClanWarsDetails()
    {
        if (Clan.Current == null || this.requestingDetails)
        {
            return;
        }

        this.requestingDetails = true;
        long lastEventSeen = (this.Details != null && this.Details.extraData != null) ? this.Details.extraData.lastEventEpoch : 0;
        FENLAREXOnlineManager.Instance.ClanWarsGetDetails(Clan.Current.teamId, lastEventSeen, (ClanWarDetails _details, bool _success, bool _ending) =>
        {
            this.requestingDetails = false;
            if (_success && _details != null)
            {
                // An answer without the detailed part keeps the teams and arenas already read.
                if (!_details.isDetailed && this.Details != null)
                {
                    _details.extraData = this.Details.extraData;
                }
                this.Details = _details;
            }
        });
    }

    /// <summary>
    /// Posts the points of an attack on the arena the player tapped; the server's answer (the
    /// arena's score, when it may be attacked again) updates the arena in the war details.
    /// </summary>
    public void PostAttackResult(int _points)
    {
        int arenaIndex = this.AttackedArenaIndex;
        FENLAREXOnlineManager.Instance.ClanWarsPostAttackResult(Clan.Current.teamId, _points, arenaIndex, (int _score, DateTime _nextAttack, bool _clamped, bool _success) =>
        {
            if (!_success || this.Details == null || this.Details.extraData == null || arenaIndex < 0 || arenaIndex >= this.Details.extraData.arenas.Count)
            {
                return;
            }
            ClanWarDetails.WarArenaData arena = this.Details.extraData.arenas[arenaIndex];
            arena.score = _score;
            arena.nextAttack = _nextAttack;
            if (_clamped)
            {
                Debug.Log("[ClanWarsManager] the points of the attack on arena " + arenaIndex + " were clamped");
            }
        });
    }

    public bool IsRequestingDetails()
    {
        return this.requestingDetails;
    }

    public ClanWarMultiplayerEvent LoadClanWarsMultiplayerEvent()
    {
        return this.clanWarsMultiplayerEvent;
    }

    /// <summary>
    /// False once for each ended war whose result was not shown yet (the war is then marked as
    /// shown); true otherwise.
    /// </summary>
    public bool CheckIfEndWarIsNotificated()
    {
        if (this.ClanWarState != ClanWarState.Ended || this.Details == null || this.Details.extraData == null)
        {
            return true;
        }

        string warKey = this.Details.extraData.ownerTeamId + "_" + this.Details.extraData.warStartedAt.Ticks;
        if (PlayerPrefs.GetString(END_WAR_NOTIFIED_KEY, string.Empty) == warKey)
        {
            return true;
        }
        PlayerPrefs.SetString(END_WAR_NOTIFIED_KEY, warKey);
        PlayerPrefs.Save();
        return false;
    }
}
