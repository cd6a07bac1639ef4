/*
 * Wraps the clan-war server events in asynchronous calls: each method fills a request with its
 * arguments and sends it. The response handler turns the returned script data into ClanWarDetails,
 * arena, attacker, history or player objects, then calls the optional callback with that result
 * and a success flag. Missing numeric fields fall back to fixed defaults, and in the full war view
 * the war-level clamp and dead-zone values seed the per-arena defaults. Posting an attack result
 * first waits for the season-end check, then compares the team with the owner of the war held by
 * FENLAREXOnlineManager, so that war must already be loaded there.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine.SceneManagement;
using GameSparks.RT;
using GameSparks.Core;
using System.Security.Cryptography;
using UnityEngine.UI;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using DG.Tweening;

public partial class GameSparksManager : MonoBehaviour
{
    /// <summary>
    /// Session state read before an attack result is posted (login, owner of the loaded war).
    /// </summary>
    private FENLAREXOnlineManager gameManager { get { return FENLAREXOnlineManager.Instance; } }



    #region Event Handling: Clan Wars
    /// <summary>
    /// Fetches the whole war state for a team; the callback receives the parsed details (or null),
    /// whether the request succeeded, and whether the server marked the war as ending.
    /// </summary>
    public void ClanWarsGetDetails(string teamId, long lastEventSeen, Action<ClanWarDetails, bool, bool> callback)
    {
        var request = new LogEventRequest_CLAN_WARS_GET_DETAILS();
        request.Set_teamId(teamId);
        request.Set_lastEventSeen(lastEventSeen);
        request.Send((response) =>
        {
            // Stays null when the request fails or carries no script data, so callers must handle
            // a null result even though the callback still runs.
            ClanWarDetails ret = null;

            if (!response.HasErrors)
            {
                GSData returnData = response.ScriptData;
                if (returnData != null)
                {
                    ret = new ClanWarDetails();
                    // Every missing integer becomes 0, so a zero score cannot be told apart from
                    // an absent field.
                    ret.yourScore = returnData.GetInt("YourScore") ?? 0;
                    ret.enemyScore = returnData.GetInt("EnemyScore") ?? 0;
                    ret.xp = returnData.GetInt("XP") ?? 0;
                    ret.fame = returnData.GetInt("Fame") ?? 0;
                    ret.timeLeft = MSToTimeSpan(returnData.GetInt("TimeLeft") ?? 0);
                    ret.lastHeartbeat = EpochToDateTime(returnData.GetLong("LastHeartbeat") ?? 0);
                    ret.isDetailed = returnData.GetBoolean("IsDetailed") ?? false;
                    ret.isParticipant = returnData.GetBoolean("IsParticipant") ?? false;

                    // Only a detailed response carries the Details object; otherwise extraData is
                    // left unset and callers get just the summary scores and flags.
                    if (ret.isDetailed)
                    {
                        ret.extraData = new ClanWarDetails.ExtraData();

                        // When IsDetailed is true the code expects Details to be present, since
                        // its fields are read right away without a null check.
                        var details = returnData.GetGSData("Details");
                        ret.extraData.ownerTeamId = details.GetString("ownerTeamID");
                        ret.extraData.warStartedAt = EpochToDateTime(details.GetLong("warStartedAt") ?? 0);
                        ret.extraData.endDate = EpochToDateTime(details.GetLong("endDate") ?? 0);
                        ret.extraData.lastEventEpoch = details.GetLong("lastEvent") ?? 0;
                        // These war-level defaults of 10 and 50 are read before the arena loop
                        // because each arena falls back to them for its own clamp and dead zone.
                        ret.extraData.deadZone = details.GetInt("deadZone") ?? 10;
                        ret.extraData.clamp = details.GetInt("clamp") ?? 50;
                        ret.extraData.compatVersion = details.GetInt("compatVersion") ?? 0;
                        ret.extraData.tier = details.GetInt("tier") ?? 0;
                        ret.extraData.yourXP = details.GetInt("yourXP") ?? 0;
                        ret.extraData.yourFame = details.GetInt("yourFame") ?? 0;
                        ret.extraData.maxXP = details.GetInt("maxXP") ?? 0;
                        ret.extraData.maxFame = details.GetInt("maxFame") ?? 0;

                        List<GSData> teams = details.GetGSDataList("teams");
                        List<GSData> arenas = details.GetGSDataList("arenas");

                        // Teams and arenas are filled only when both lists exist; if either is
                        // missing, both collections stay as they were created, with no partial
                        // fill.
                        if (teams != null && arenas != null)
                        {

                            for (int i = 0; i < teams.Count; i++)
                            {
                                GSData teamEntry = teams[i];

                                ClanWarDetails.WarTeamData team = new ClanWarDetails.WarTeamData();
                                team.teamId = teamEntry.GetString("id");
                                team.teamName = teamEntry.GetString("teamName");
                                team.bannerBase64 = teamEntry.GetString("banner");
                                team.warPoints = teamEntry.GetInt("warPoints") ?? 0;
                                team.totalRank = teamEntry.GetInt("totalRank") ?? 0;
                                team.totalPrestige = teamEntry.GetInt("totalPrestige") ?? 0;
                                team.memberCount = teamEntry.GetInt("memberCount") ?? 0;
                                team.xp = teamEntry.GetInt("xp") ?? 0;
                                GSData ordersData = teamEntry.GetGSData("orders");
                                if (ordersData != null)
                                {
                                    // The orders object is keyed by some identifier and is walked
                                    // as a plain dictionary; the cast throws if the underlying
                                    // data is not a Dictionary<string, object>.
                                    Dictionary<string, object> orders = (Dictionary<string, object>)((IDictionary<string, object>)(ordersData.BaseData));
                                    // Orders are added in the dictionary's enumeration order, not
                                    // sorted by time or player, so callers should not rely on
                                    // their sequence.
                                    foreach (string key in orders.Keys)
                                    {
                                        // Each value must be a GSData object for the cast to
                                        // succeed; null entries are skipped instead of producing
                                        // an empty order.
                                        GSData order = (GSData)orders[key];
                                        if (order != null)
                                        {
                                            ClanWarDetails.WarOrder warOrder = new ClanWarDetails.WarOrder();
                                            warOrder.playerId = order.GetString("playerId");
                                            warOrder.orderType = order.GetInt("orderType") ?? 0;
                                            warOrder.targetIndex = order.GetInt("targetIndex") ?? 0;
                                            warOrder.extraData = order.GetString("extraData");
                                            warOrder.time = EpochToDateTime(order.GetLong("time") ?? 0);

                                            team.orders.Add(warOrder);

                                        }
                                    }
                                }
                                ret.extraData.teams.Add(team);
                            }


                            for (int i = 0; i < arenas.Count; i++)
                            {
                                GSData arenaEntry = arenas[i];

                                ClanWarDetails.WarArenaData arena = new ClanWarDetails.WarArenaData();
                                arena.score = arenaEntry.GetInt("score") ?? 0;
                                // A missing multiplier defaults to 1, so a score multiplied by it
                                // is left unchanged.
                                arena.multiplier = arenaEntry.GetFloat("multiplier") ?? 1f;
                                arena.nextAttack = EpochToDateTime(arenaEntry.GetLong("nextAttack") ?? 0);
                                arena.lastStateChange = EpochToDateTime(arenaEntry.GetLong("lastStateChange") ?? 0);
                                arena.multiplier1 = arenaEntry.GetFloat("multiplier1") ?? 1f;
                                arena.multiplier2 = arenaEntry.GetFloat("multiplier2") ?? 1f;
                                // Per-arena values override the war-level ones only when present;
                                // for example, with no deadZone field (war value 10) and no
                                // deadZone1 field, deadZone1 also becomes 10.
                                arena.clamp1 = arenaEntry.GetInt("clamp1") ?? ret.extraData.clamp;
                                arena.clamp2 = arenaEntry.GetInt("clamp2") ?? ret.extraData.clamp;
                                arena.deadZone1 = arenaEntry.GetInt("deadZone1") ?? ret.extraData.deadZone;
                                arena.deadZone2 = arenaEntry.GetInt("deadZone2") ?? ret.extraData.deadZone;
                                arena.heat1 = arenaEntry.GetInt("heat1") ?? 0;
                                arena.heat2 = arenaEntry.GetInt("heat2") ?? 0;

                                ret.extraData.arenas.Add(arena);
                            }
                        }
                    }
                }
            }

            if (callback != null)
            {
                bool IsEnding = false;
                // The ENDING flag is read separately from the details, so it is reported even when
                // IsDetailed is false, and it is false whenever the request failed.
                if (!response.HasErrors && response.ScriptData != null && response.ScriptData.ContainsKey("ENDING"))
                {
                    IsEnding = response.ScriptData.GetBoolean("ENDING") ?? false;
                }

                callback(ret, !response.HasErrors, IsEnding);
            }
        });
    }

    /// <summary>
    /// Refreshes one arena; lastEventSeen lets the server reply that nothing changed since that
    /// event, in which case no arena data is built.
    /// </summary>
    public void ClanWarsGetArenaDetails(string teamId, int arenaIndex, long lastEventSeen, Action<ClanWarDetails.WarArenaData, bool> callback)
    {
        var request = new LogEventRequest_CLAN_WARS_GET_ARENA_DETAILS();
        request.Set_teamId(teamId);
        request.Set_arenaIndex(arenaIndex);
        request.Set_lastEventSeen(lastEventSeen);
        request.Send((response) =>
        {
            ClanWarDetails.WarArenaData ret = null;

            if (!response.HasErrors)
            {
                GSData returnData = response.ScriptData;
                if (returnData != null)
                {
                    // When upToDate is true, or the result object is missing, the callback
                    // receives null together with success true, meaning the caller's cached arena
                    // is still current.
                    bool isUpToDate = returnData.GetBoolean("upToDate") ?? false;
                    if (!isUpToDate)
                    {
                        returnData = returnData.GetGSData("result");

                        if (returnData != null)
                        {
                            ret = new ClanWarDetails.WarArenaData();

                            ret.score = returnData.GetInt("score") ?? 0;
                            // Unlike the full war view, a missing multiplier here becomes 0 and
                            // the clamp and dead-zone defaults are the fixed 50 and 10 rather than
                            // war-level values.
                            ret.multiplier = returnData.GetFloat("multiplier") ?? 0f;
                            ret.nextAttack = EpochToDateTime(returnData.GetLong("nextAttack") ?? 0);
                            ret.lastStateChange = EpochToDateTime(returnData.GetLong("lastStateChange") ?? 0);
                            ret.multiplier1 = returnData.GetFloat("multiplier1") ?? 1f;
                            ret.multiplier2 = returnData.GetFloat("multiplier2") ?? 1f;
                            ret.clamp1 = returnData.GetInt("clamp1") ?? 50;
                            ret.clamp2 = returnData.GetInt("clamp2") ?? 50;
                            ret.deadZone1 = returnData.GetInt("deadZone1") ?? 10;
                            ret.deadZone2 = returnData.GetInt("deadZone2") ?? 10;
                            // Missing fame values fall back to 65 for the arena and both sides.
                            ret.fame = returnData.GetInt("fame") ?? 65;
                            ret.fame1 = returnData.GetInt("fame1") ?? 65;
                            ret.fame2 = returnData.GetInt("fame2") ?? 65;
                            // The returned lastEvent is kept on the arena so the caller can pass
                            // it back as lastEventSeen on the next refresh.
                            ret.lastEventSeen = returnData.GetLong("lastEvent") ?? 0;
                            ret.heat1 = returnData.GetFloat("heat1") ?? 0f;
                            ret.heat2 = returnData.GetFloat("heat2") ?? 0f;

                            List<GSData> attackers = returnData.GetGSDataList("attackers");
                            if (attackers != null && attackers.Count > 0)
                            {

                                for (int i = 0; i < attackers.Count; i++)
                                {
                                    GSData attackerEntry = attackers[i];

                                    ClanWarDetails.WarAttackerEntry attacker = new ClanWarDetails.WarAttackerEntry();
                                    attacker.id = attackerEntry.GetString("id");
                                    attacker.name = attackerEntry.GetString("name");
                                    attacker.score = attackerEntry.GetInt("score") ?? 0;
                                    attacker.attackCount = attackerEntry.GetInt("attackCount") ?? 0;
                                    attacker.state = attackerEntry.GetInt("state") ?? 0;
                                    attacker.isYourTeam = attackerEntry.GetBoolean("isYourTeam") ?? false;

                                    // Only attackers with state 1 or higher are kept; entries with
                                    // state 0 or no state field (which defaults to 0) are dropped.
                                    if (attacker.state >= 1)
                                    {
                                        ret.attackers.Add(attacker);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (callback != null)
            {
                callback(ret, !response.HasErrors);
            }
        });
    }

    /// <summary>
    /// Lists the team's attackers with their scores and attack counts, and returns the newest event
    /// stamp for the next incremental call.
    /// </summary>
    public void ClanWarsGetParticipationDetails(string teamId, long lastEventSeen, Action<List<ClanWarDetails.WarAttackerEntry>, long, bool> callback)
    {
        var request = new LogEventRequest_CLAN_WARS_GET_PARTICIPATION_DETAILS();
        request.Set_teamId(teamId);
        request.Set_lastEventSeen(lastEventSeen);
        request.Send((response) =>
        {
            // Three outcomes reach the callback: a failed request or missing script data gives an
            // empty list, an empty or absent attackers list gives null, and otherwise the filled
            // list.
            List<ClanWarDetails.WarAttackerEntry> ret = new List<ClanWarDetails.WarAttackerEntry>();
            long newEvent = 0;

            if (!response.HasErrors)
            {
                GSData returnData = response.ScriptData;
                if (returnData != null)
                {
                    List<GSData> attackers = returnData.GetGSDataList("attackers");
                    // Stays 0 when the request fails or the field is missing; it is read before
                    // the attacker check, so it is reported even when the list comes back null.
                    newEvent = returnData.GetLong("lastEvent") ?? 0;

                    if (attackers != null && attackers.Count > 0)
                    {

                        for (int i = 0; i < attackers.Count; i++)
                        {
                            GSData attackerEntry = attackers[i];

                            ClanWarDetails.WarAttackerEntry attacker = new ClanWarDetails.WarAttackerEntry();
                            attacker.name = attackerEntry.GetString("name");
                            attacker.id = attackerEntry.GetString("id");
                            attacker.score = attackerEntry.GetInt("score") ?? 0;
                            attacker.attackCount = attackerEntry.GetInt("attackCount") ?? 0;
                            // The participation list has no state field, so every entry is marked
                            // state 1, the same threshold the arena view uses to keep an attacker.
                            attacker.state = 1;

                            ret.Add(attacker);
                        }
                    }
                    else
                    {
                        ret = null;
                    }
                }
            }

            if (callback != null)
            {
                callback(ret, newEvent, !response.HasErrors);
            }
        });
    }

    /// <summary>
    /// Pages through finished wars: entryCount is the page size and offset the number of entries to
    /// skip.
    /// </summary>
    public void ClanWarsGetMatchHistory(string teamId, int entryCount, int offset, Action<List<ClanWarHistory>, bool> callback)
    {
        var request = new LogEventRequest_CLAN_WARS_GET_MATCH_HISTORY();
        request.Set_teamId(teamId);
        request.Set_entryCount(entryCount);
        request.Set_offset(offset);
        // Requests the compact form; teams in history entries are built without orders, and
        // attackers without state or team flags.
        request.Set_compact(1);
        request.Send((response) =>
        {
            List<ClanWarHistory> ret = new List<ClanWarHistory>();

            if (!response.HasErrors)
            {
                GSData returnData = response.ScriptData;

                if (returnData != null)
                {
                    List<GSData> historyEntries = returnData.GetGSDataList("ClanWarHistory");
                    if (historyEntries != null)
                    {
                        for (int i = 0; i < historyEntries.Count; i++)
                        {
                            GSData entry = historyEntries[i];
                            ClanWarHistory history = new ClanWarHistory();
                            history.fame = entry.GetInt("fame") ?? 0;
                            history.xp = entry.GetInt("xp") ?? 0;
                            history.maxFame = entry.GetInt("maxFame") ?? 0;
                            history.maxXP = entry.GetInt("maxXP") ?? 0;
                            history.time = EpochToDateTime(entry.GetLong("time") ?? 0);
                            history.startDate = EpochToDateTime(entry.GetLong("startDate") ?? 0);

                            List<GSData> teams = entry.GetGSDataList("teams");
                            List<GSData> attackers = entry.GetGSDataList("attackers");

                            // A missing teams list leaves the history entry with no teams but
                            // still adds it to the result.
                            if (teams != null)
                            {
                                for (int ii = 0; ii < teams.Count; ii++)
                                {
                                    GSData teamEntry = teams[ii];

                                    ClanWarDetails.WarTeamData team = new ClanWarDetails.WarTeamData();
                                    team.teamId = teamEntry.GetString("id");
                                    team.teamName = teamEntry.GetString("teamName");
                                    team.bannerBase64 = teamEntry.GetString("banner");
                                    team.warPoints = teamEntry.GetInt("warPoints") ?? 0;
                                    team.totalRank = teamEntry.GetInt("totalRank") ?? 0;
                                    team.totalPrestige = teamEntry.GetInt("totalPrestige") ?? 0;
                                    team.memberCount = teamEntry.GetInt("memberCount") ?? 0;
                                    team.xp = teamEntry.GetInt("xp") ?? 0;

                                    history.teams.Add(team);
                                }
                            }

                            if (attackers != null && attackers.Count > 0)
                            {

                                for (int ii = 0; ii < attackers.Count; ii++)
                                {
                                    GSData attackerEntry = attackers[ii];

                                    ClanWarDetails.WarAttackerEntry attacker = new ClanWarDetails.WarAttackerEntry();
                                    attacker.name = attackerEntry.GetString("name");
                                    attacker.id = attackerEntry.GetString("id");
                                    attacker.score = attackerEntry.GetInt("score") ?? 0;
                                    attacker.attackCount = attackerEntry.GetInt("attackCount") ?? 0;
                                    // History attackers get state 1 for the same reason as in the
                                    // participation list.
                                    attacker.state = 1;

                                    history.attackers.Add(attacker);
                                }
                            }

                            ret.Add(history);
                        }
                    }
                }
            }

            if (callback != null)
            {
                callback(ret, !response.HasErrors);
            }
        });
    }

    /// <summary>
    /// Tells the server that an attack on one arena has begun; the callback only reports whether
    /// the request succeeded.
    /// </summary>
    public void ClanWarsAttackStarted(string teamId, int arenaIndex, Action<bool> callback)
    {
        var request = new LogEventRequest_CLAN_WARS_ATTACK_STARTED();
        request.Set_teamId(teamId);
        request.Set_arenaIndex(arenaIndex);

        request.Send((response) =>
        {
            if (response.HasErrors)
            {
            }

            if (callback != null)
                callback(!response.HasErrors);
        });
    }

    /// <summary>
    /// Reports an attack's points and rewards for an arena; the callback receives the team total,
    /// the arena's next attack time, the health-state change flag, and success.
    /// </summary>
    public void ClanWarsPostAttackResult(string teamId, int points, int arenaIndex, int reward1, int reward2, int reward3, Action<int, DateTime, bool, bool> callback)
    {
        // The whole post waits for the season-end check, so nothing is sent until that
        // asynchronous answer arrives.
        this.CheckSeasonEnd((seasonHasEnded) =>
        {
            // The null check on the current war comes before reading ownerTeamId, and the
            // short-circuit order keeps that access safe. Results are sent only for the war that
            // is currently loaded and only when its owner matches teamId.
            if (seasonHasEnded || !gameManager.IsUserLoggedIn() || gameManager.GetCurrentClanWarDetails() == null || string.IsNullOrEmpty(gameManager.GetCurrentClanWarDetails().ownerTeamId) || gameManager.GetCurrentClanWarDetails().ownerTeamId != teamId)
            {
                // A refused post reports score 0, a zero DateTime, no change and failure, the same
                // values a failed server request produces.
                if (callback != null)
                    callback(0, new DateTime(0), false, false);
                return;
            }

            var request = new LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT();
            request.Set_teamId(teamId);
            request.Set_score(points);
            request.Set_arenaIndex(arenaIndex);
            request.Set_reward1(reward1);
            request.Set_reward2(reward2);
            request.Set_reward3(reward3);

            request.Send((response) =>
            {
                int score = 0;
                DateTime date = new DateTime(0);
                bool ending = false;

                if (!response.HasErrors && response.ScriptData != null)
                {
                    score = response.ScriptData.GetInt("TeamTotalScore") ?? 0;
                    date = EpochToDateTime(response.ScriptData.GetLong("ArenaNextAttack") ?? 0);
                    // The third callback value comes from ChangedToHealthState, so it reflects an
                    // arena changing state, not the ENDING flag used in ClanWarsGetDetails.
                    ending = response.ScriptData.GetBoolean("ChangedToHealthState") ?? false;
                }

                if (callback != null)
                    callback(score, date, ending, !response.HasErrors);
            });
        });
    }

    /// <summary>
    /// Configures the war's arenas on the server; clamp is sent as the maximum score per arena.
    /// </summary>
    public void ClanWarsSetupMatch(string teamId, int compatVersion, int tier, int deadZone, int clamp, List<ClanWarArenaConfig> arenas, Action<bool> callback)
    {
        Dictionary<string, object> arenaData = new Dictionary<string, object>();
        if (arenas != null)
        {
            for (int i = 0; i < arenas.Count; i++)
            {
                // Each arena config is turned into a dictionary and wrapped as GSData so it can be
                // nested inside the arenas object.
                GSData data = new GSData(arenas[i].ConvertToDictionary());
                string key = arenas[i].arenaIndex.ToString();
                // A negative arenaIndex falls back to the arena's position in the list, so the key
                // is always a non-negative index string.
                if (arenas[i].arenaIndex < 0) key = i.ToString();

                // The first arena with a given key wins and later ones are silently dropped; for
                // example, indices [-1, 0] both produce key "0", so only the first is sent.
                if (!arenaData.ContainsKey(key))
                {
                    arenaData.Add(key, data);
                }
            }
        }

        GSData arenaDataGs = new GSData(arenaData);

        var request = new LogEventRequest_CLAN_WARS_SETUP_ARENAS();
        request.Set_teamId(teamId);
        request.Set_compatVersion(compatVersion);
        request.Set_tier(tier);
        request.Set_deadZone(deadZone);
        request.Set_maxScorePerArena(clamp);
        request.Set_arenas(arenaDataGs);

        request.Send((response) =>
        {
            if (response.HasErrors)
            {
            }

            if (callback != null)
                callback(!response.HasErrors);
        });
    }

    /// <summary>
    /// Asks the server for opposing players whose power is within maxPowerDelta of playerPower;
    /// each result keeps only an id and a power value, with power 0 when it is missing.
    /// </summary>
    public void ClanWarsFindEnemyPlayers(string teamId, int playerPower, int maxPowerDelta, System.Action<List<ClanWarDetails.WarPlayer>, bool> callback)
    {
        var request = new LogEventRequest_CLAN_WARS_FIND_PLAYERS();
        request.Set_teamId(teamId);
        request.Set_playerPower(playerPower);
        request.Set_maxPowerDelta(maxPowerDelta);

        request.Send((response) =>
        {
            List<ClanWarDetails.WarPlayer> ret = new List<ClanWarDetails.WarPlayer>();

            if (!response.HasErrors)
            {
                GSData returnData = response.ScriptData;
                if (returnData != null)
                {
                    List<GSData> playerEntries = returnData.GetGSDataList("players");
                    if (playerEntries != null)
                    {
                        for (int i = 0; i < playerEntries.Count; i++)
                        {
                            ClanWarDetails.WarPlayer player = new ClanWarDetails.WarPlayer();
                            player.id = playerEntries[i].GetString("id");
                            player.playerPower = playerEntries[i].GetInt("power") ?? 0;

                            ret.Add(player);
                        }
                    }
                }
            }

            if (callback != null)
            {
                callback(ret, !response.HasErrors);
            }
        });
    }

    public void ClanWarsGiveOrder(string teamId, int orderType, int targetIndex, string extraData, Action<bool> callback)
    {
        // An empty or null extraData is sent as the literal text "null", so the server always
        // receives a string attribute.
        if (string.IsNullOrEmpty(extraData)) extraData = "null";

        // Built as a generic event with attributes set by name, so the key and attribute names
        // must match the server-side event exactly.
        var request = new LogEventRequest();
        request.SetEventKey("CLAN_WARS_GIVE_ORDER");
        request.SetEventAttribute("teamId", teamId);
        request.SetEventAttribute("orderType", orderType);
        request.SetEventAttribute("targetIndex", targetIndex);
        request.SetEventAttribute("extraData", extraData);

        request.Send((response) =>
        {
            if (response.HasErrors)
            {
            }

            if (callback != null)
                callback(!response.HasErrors);
        });
    }

    /// <summary>
    /// Asks the server to close the war owned by ownerTeamId; force is sent as 1 or 0 because the
    /// request takes an integer.
    /// </summary>
    public void ClanWarsEndClanWar(string ownerTeamId, bool force, Action<bool> callback)
    {
        var request = new LogEventRequest_CLAN_WARS_END_CLAN_WAR();
        request.Set_ownerTeamId(ownerTeamId);
        request.Set_force(force ? 1 : 0);

        request.Send((response) =>
        {
            if (response.HasErrors)
            {
            }

            if (callback != null)
                callback(!response.HasErrors);
        });
    }

    /// <summary>
    /// Sends a keep-alive for the owner's war, with force encoded as 1 or 0; the lastHeartbeat time
    /// read in ClanWarsGetDetails is its server-side counterpart.
    /// </summary>
    public void ClanWarsHeartbeat(string ownerTeamId, bool force, Action<bool> callback)
    {
        var request = new LogEventRequest_CLAN_WARS_HEARTBEAT();
        request.Set_ownerTeamId(ownerTeamId);
        request.Set_force(force ? 1 : 0);

        request.Send((response) =>
        {
            if (response.HasErrors)
            {
            }

            if (callback != null)
                callback(!response.HasErrors);
        });
    }
    #endregion
}
