/*
 * Watches connectivity and app pauses during a multiplayer match and exits combat when the player
 * has been away too long. A lost connection starts a counter in Update; if no found-connection
 * event arrives within five seconds, combat exits with CONNECTION_LOST. On resume, the gap in
 * server time since pausing is compared with awayTimeToQuitPlayerAutomatically, and combat exits
 * with TIME_OUT if it is reached. Initialize also places a brief shield on a human enemy when the
 * event asks for it, and the exit handler removes it for some exit reasons.
 */
using UnityEngine;
using System;
using GameSparks.RT;
using GameSparks.Api.Responses;

public class MultiplayerCombatModule : CombatModule
{
    /// <summary>
    /// Seconds, compared against the TotalSeconds of the server-time gap while paused.
    /// </summary>
    public int awayTimeToQuitPlayerAutomatically = 600;

    float offlineTimeCounter = 0;
    private bool isOffline = false;

    private static readonly float MAX_TIME_OFFLINE = 5f;

    /// <summary>
    /// Server time of the last pause; Start sets an initial value.
    /// </summary>
    DateTime dateTameWhenBackgound = DateTime.MinValue;

	private MultiplayerEvent multiplayerEvent;

    void Awake()
    {
        // The events are static, so they are subscribed here and removed in OnDestroy.
        InternetConnectionChecker.OnInternetConnectionLost += new InternetConnectionChecker.InternetConnectionLost(InternetConnectionChecker_OnInternetConnectionLost);
        InternetConnectionChecker.OnInternetConnectionFound += new InternetConnectionChecker.InternetConnectionFound(InternetConnectionChecker_OnInternetConnectionFound);
    }

    void Start()
    {
        dateTameWhenBackgound = TimeManager.Instance.GetServerTime();
    }

    void OnDestroy()
    {
        InternetConnectionChecker.OnInternetConnectionLost -= InternetConnectionChecker_OnInternetConnectionLost;
        InternetConnectionChecker.OnInternetConnectionFound -= InternetConnectionChecker_OnInternetConnectionFound;
    }

    void OnDisable()
    {
        // Removing a handler that Initialize never added is a no-op for C# events.
        if (CombatManager.Instance != null) CombatManager.Instance.OnExit -= CombatManager_Instance_OnExit;
    }

    void Update()
    {
        if (isOffline)
        {
            offlineTimeCounter += Time.deltaTime;
            // Both fields are reset before exiting, so one loss requests a single exit.
            if (offlineTimeCounter >= MAX_TIME_OFFLINE)
            {
                isOffline = false;
                offlineTimeCounter = 0;
                combatManager.Exit(CombatManager.EXIT_REASON.CONNECTION_LOST);
            }
        }
    }

    public override void Initialize(CombatManager _combatManager)
    {
        base.Initialize(_combatManager);

        multiplayerEvent = _combatManager.BaseMatch as MultiplayerEvent;

        if (CombatManager.Instance.MatchSnapshot.enemyInfo.isHuman && multiplayerEvent.briefShieldWhenEnemyPreviewed) {
            FENLAREXOnlineManager.Instance.AddBriefShield(CombatManager.Instance.MatchSnapshot.enemyInfo.id, null);
            CombatManager.Instance.OnExit += CombatManager_Instance_OnExit;
        }
    }

    void CombatManager_Instance_OnExit(CombatManager.EXIT_REASON _reason)
    {
        // The shield is subtracted only when leaving to find the next opponent or for lack of
        // energy; other exit reasons leave it in place.
        if ((_reason == CombatManager.EXIT_REASON.FIND_NEXT || _reason == CombatManager.EXIT_REASON.NO_ENERGY) && CombatManager.Instance.MatchSnapshot.enemyInfo.isHuman && multiplayerEvent.briefShieldWhenEnemyPreviewed)
            FENLAREXOnlineManager.Instance.SubtractShield(CombatManager.Instance.MatchSnapshot.enemyInfo.id, -1, null);
    }

    void InternetConnectionChecker_OnInternetConnectionLost()
    {
        isOffline = true;
        offlineTimeCounter = 0;
    }

    void InternetConnectionChecker_OnInternetConnectionFound()
    {
        isOffline = false;
        offlineTimeCounter = 0;
    }

    void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            // With the default 600, resuming after a 700-second pause exits with TIME_OUT. The
            // lost-connection handler is then removed so a later loss cannot start the offline
            // countdown and request another exit.
            if ((TimeManager.Instance.GetServerTime() - dateTameWhenBackgound).TotalSeconds >= awayTimeToQuitPlayerAutomatically)
            {
                combatManager.Exit(CombatManager.EXIT_REASON.TIME_OUT);
                InternetConnectionChecker.OnInternetConnectionLost -= InternetConnectionChecker_OnInternetConnectionLost;
            }
        }
        else
        {
            dateTameWhenBackgound = TimeManager.Instance.GetServerTime();
        }
    }
}
