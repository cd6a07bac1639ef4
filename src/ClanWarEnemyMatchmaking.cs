/*
 * Starts clan war matchmaking for a capture point and sends the player into a multiplayer fight.
 * LaunchClanWarMatchmaking checks the war state, loads the multiplayer event into a field, raises
 * the running flag, hooks the game state machine and then starts a coroutine that reads that
 * field, so the field must be set first. When the point's score is negative, the coroutine asks
 * the online service for enemies near the player's power and waits for the reply. It then picks
 * the first enemy not fought too recently; otherwise, or when none qualifies, enemyId stays null.
 * The flag drops once the state machine reaches combat or city.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClanWarEnemyMatchmaking : MonoBehaviour
{
    private const float MAX_POWER_DELTA_PERCENT = 0.2f;     // 20%: 85 => [68,102], 50 => [40,60]

    private ClanWarMultiplayerEvent multiplayerEvent;
    private bool matchmakingRunning;

    public void LaunchClanWarMatchmaking(ClanWarsCapturePoint _clanWarCapturePoint)
    {
        // Ignores repeat calls while a run is active, so no second coroutine or duplicate state
        // hook is started.
        if (matchmakingRunning)
        {
            return;
        }

        bool inClanWarState = false;

        // Debug builds and the developer menu also accept the preview state; release builds need
        // an active war.
        if (Debug.isDebugBuild || DeveloperMenu.DeveloperMenuEnabled)
        {
            inClanWarState = ClanWarsManager.Instance.ClanWarState == ClanWarState.InWar || ClanWarsManager.Instance.ClanWarState == ClanWarState.InPreview;
        }
        else
        {
            inClanWarState = ClanWarsManager.Instance.ClanWarState == ClanWarState.InWar;
        }

        string teamId = null;
        if (inClanWarState)
        {
            // also invert the condition as we're attacking
            bool showOtherClanEnemies = _clanWarCapturePoint.Score < 0;
            teamId = ClanWarsManager.Instance.MyTeam.teamId;
            multiplayerEvent = ClanWarsManager.Instance.LoadClanWarsMultiplayerEvent();

            matchmakingRunning = true;
            GameFSM.Instance.fsm.OnStateChange += GameFSM_Instance_fsm_OnStateChange;
            StartCoroutine(LaunchClanWarMatchmaking(teamId, showOtherClanEnemies));
        }
    }

    /// <summary>
    /// Removes itself on the first entry into combat or city, so each launch ends with one unhook
    /// and a cleared flag; other states leave both in place.
    /// </summary>
    void GameFSM_Instance_fsm_OnStateChange(FSM.FSMState _oldState, FSM.FSMState _newState)
    {
        if (_newState == GameFSM.Instance.combatState || _newState == GameFSM.Instance.cityState)
        {
            GameFSM.Instance.fsm.OnStateChange -= GameFSM_Instance_fsm_OnStateChange;
            matchmakingRunning = false;
        }
    }

    IEnumerator LaunchClanWarMatchmaking(string _teamId, bool _showOtherClanEnemies)
    {
        bool enemyFound = false;
        string enemyId = null;

        if (_showOtherClanEnemies)
        {
            DateTime serverTime = TimeManager.Instance.GetServerTime();
            bool requestEnded = false;
            bool requestSucceded = false;
            List<ClanWarDetails.WarPlayer> enemyPlayers = null;

            int combatPower = multiplayerEvent.GetTotalPower(MatchDifficulties.NONE);
            // Example: a power of 123 gives 123 × 0.2 = 24.6, which rounds to a delta of 25.
            int powerDelta = Mathf.RoundToInt(combatPower * MAX_POWER_DELTA_PERCENT);

            FENLAREXOnlineManager.Instance.ClanWarsFindEnemyPlayers(_teamId, combatPower, powerDelta, (_enemyPlayers, _success) =>
            {
                // Set on every reply, so a failed or empty result still ends the wait below; the
                // list is kept only on success with at least one player.
                requestEnded = true;

                if (_success && _enemyPlayers.Count > 0)
                {
                    requestSucceded = _success;
                    enemyPlayers = _enemyPlayers;
                }
            }
            );
            while (!requestEnded)
            {
                yield return new WaitForEndOfFrame();
            }

            if (requestSucceded)
            {
                GameData gameData = GameFSM.gameData;
                string name = multiplayerEvent.GetName();
                gameData.ClearLastFights(name, multiplayerEvent.secondsToAttackSamePlayer, serverTime);
                for (int i = 0; i < enemyPlayers.Count; i++)
                {
                    ClanWarDetails.WarPlayer enemyPlayer = enemyPlayers[i];
                    TimeSpan lastFightTimeSpan = gameData.CheckLastFight(name, enemyPlayer.id, serverTime);

                    // there is no prev fight. If true, time to attack the same player again has pased
                    bool validTimeToPreventSameAttack = lastFightTimeSpan.TotalSeconds > multiplayerEvent.secondsToAttackSamePlayer;
                    // List order decides: the first enemy past the cooldown is taken and the rest
                    // are skipped.
                    if (validTimeToPreventSameAttack)
                    {
                        enemyFound = true;
                        enemyId = enemyPlayer.id;

                        break;
                    }
                }
            }
        }

        // enemyId == null -> means no players found or we don't need to show other clan players, the enemy will be an AI raid
        GameFSM.Instance.GoToMultiplayerCombat(multiplayerEvent, MatchDifficulties.NORMAL, enemyId, null, true);
    }
}
