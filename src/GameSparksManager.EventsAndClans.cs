/*
 * Wraps GameSparks requests for message cleanup, push-subscription flags, event and offer lookups,
 * property fetches and the clan lifecycle. Each method builds a request, sends it and reports back
 * through an optional callback that is null-checked before use. Apart from the offline branch of
 * GetProperties, callbacks run inside the response handler, so results arrive asynchronously and
 * no method returns data directly. Most methods report success as !response.HasErrors, and some
 * show a localized error for specific server error keys. GetMyClan and FindClans build Clan and
 * ClanMember objects from the server's team lists together with a separate block of extra data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;
using UnityEngine;

#pragma warning disable 618


public partial class GameSparksManager : MonoBehaviour
{
    public void DeleteOldMessages(int expiryDays, int consumedDays, string typeFilter, Action<bool> callback)
    {
        // An empty or null filter is sent as the literal text "null", so the request always
        // carries a typeFilter value.
        if (string.IsNullOrEmpty(typeFilter))
        {
            typeFilter = "null";
        }
        new LogEventRequest_DELETE_OLD_MESSAGES()
            .Set_expiryDays(expiryDays)
            .Set_consumedDays(consumedDays)
            .Set_typeFilter(typeFilter)
            .Send(response =>
            {
                // The callback gets only a success flag, with nothing from the response body.
                if (callback != null)
                    callback(!response.HasErrors);
            });
    }

    public void SetPushSubscriptionState(
        string pushKey,
        bool subscribe,
        Action<bool> callback)
    {
        new LogEventRequest_SET_PUSH_MESSAGE_FLAG()
            .Set_key(pushKey)
            .Set_state(subscribe ? 1 : 0)
            .Send(response =>
            {
                if (callback != null)
                    callback(!response.HasErrors);
            });
    }

    public void GetPushSubscriptionState(
        string pushKey,
        Action<bool, bool> callback)
    {
        new LogEventRequest_GET_PUSH_MESSAGE_FLAG()
            .Set_key(pushKey)
            .Send(response =>
            {
                // Defaults to subscribed, so a failed request or a missing flag reports true. The
                // second callback argument lets the caller tell a real true from this fallback.
                var isSubscribed = true;

                if (!response.HasErrors)
                {
                    var data = response.ScriptData;
                    if (data != null)
                    {
                        // A missing "isSubscribed" entry makes GetBoolean yield null, which also
                        // falls back to true.
                        isSubscribed = data.GetBoolean("isSubscribed") ?? true;
                    }
                }

                if (callback != null)
                    callback(isSubscribed, !response.HasErrors);
            });
    }
    /// <summary>
    /// Fetches events from the named collection, excluding the given completed ids. When offline or
    /// GameSparks is unavailable, nothing is sent and _onComplete is never invoked, so callers must
    /// not wait on it in that state.
    /// </summary>
    public void GetActiveSinglePlayerAndSeasonEvents<T>(string _collectionName, string[] _completedEventsIds, Action<LogEventResponse, T[]> _onComplete) where T : CollectionEntry, new()
    {
        if (onlineActivated && GS.Available)
        {
            // The id array goes through a JSON round trip (JsonUtility string, GSJson dictionary,
            // then GSData) so it can be attached to the request as a GSData object.
            string strCompletdEventsIds = JsonUtility.ToJson(_completedEventsIds);
            var completedEventsIds = (IDictionary<string, object>)GSJson.From(strCompletdEventsIds);
            GSData arrayOfExceptions = new GSData(completedEventsIds);
            LogEventRequest_GET_SP_AND_SEASON_EVENTS request = new LogEventRequest_GET_SP_AND_SEASON_EVENTS();
            request.Set_collectionName(_collectionName);
            request.Set_arrayOfExceptions(arrayOfExceptions);
            request.Send((LogEventResponse _response) =>
            {
                // Stays null on error, so an error response always reaches the callback with a
                // null array.
                T[] thisResult = null;
                if (_response.HasErrors)
                {
                    if (_onComplete != null)
                        _onComplete(_response, thisResult);
                }
                else
                {
                    // GetCollectionsEntriesFromResponse builds a T for each entry, which is why T
                    // must have a parameterless constructor.
                    thisResult = GetCollectionsEntriesFromResponse<T>(_response);
                    if (_onComplete != null)
                        _onComplete(_response, thisResult);

                }
            }
            ); //End request.Send			
        }
    }
    /// <summary>
    /// Same guard as the event lookup: offline, the callback is never called.
    /// </summary>
    public void GetActiveEventOffer(OnlineOfferDefinition.TierCategory _tier, Action<LogEventResponse, OnlineOfferDefinition> _onComplete)
    {
        if (onlineActivated && GS.Available)
        {
            // The tier enum is sent as its underlying integer value.
            var tier = (int)_tier;
            LogEventRequest_GET_EVENT_OFFER request = new LogEventRequest_GET_EVENT_OFFER();
            request.Set_tier(tier);
            request.Send((LogEventResponse _response) =>
            {
                OnlineOfferDefinition result = null;
                if (_response.HasErrors)
                {
                    if (_onComplete != null)
                        _onComplete(_response, result);
                }
                else
                {
                    // The offer is read from the "result" object inside ScriptData. Success
                    // therefore requires ScriptData to be present.
                    result = GetCollectionsEntryFromResponse<OnlineOfferDefinition>(_response.ScriptData.GetGSData("result"));
                    if (_onComplete != null)
                        _onComplete(_response, result);
                }
            }
            ); //End request.Send			
        }
    }

    /// <summary>
    /// Unlike the event lookups, this method always answers. When offline, or when deserialization
    /// yields null, the callback receives default(T) together with the shared
    /// getPropertyErrorResponse instead of the real response.
    /// </summary>
    public void GetProperties<T>(string _propertyShortCode, Action<T, GetPropertyResponse> _onComplete) where T : new()
    {
        T propertyObject = default(T);
        if (onlineActivated && GS.Available)
        {
            GetPropertyRequest getPropertyRequest = new GetPropertyRequest();
            getPropertyRequest.SetPropertyShortCode(_propertyShortCode);
            getPropertyRequest.Send(delegate (GetPropertyResponse _response)
            {
                if (!_response.HasErrors)
                {
                    // The property's JSON is deserialized with a null TypeNameHandling argument.
                    propertyObject = FENLAREXSerializator<T>.Deserialize(_response.Property.JSON, default(TypeNameHandling?));
                    // A successful request whose JSON deserializes to null is reported the same
                    // way as the offline case, so callers can check the response they get to tell
                    // failure apart.
                    if (propertyObject == null)
                    {
                        if (_onComplete != null)
                            _onComplete(propertyObject, getPropertyErrorResponse);
                    }
                    else
                    {
                        if (_onComplete != null)
                            _onComplete(propertyObject, _response);
                    }

                }
                else
                {
                    // On a server error, propertyObject is still default(T) and the real error
                    // response is passed through.
                    if (_onComplete != null)
                        _onComplete(propertyObject, _response);
                }
            }
            ); //End getPropertyRequest.Send
        }
        else
        {
            if (_onComplete != null)
                _onComplete(propertyObject, getPropertyErrorResponse);
        } //End onlineActivated
    }

    /// <summary>
    /// Creates a team of type "CLAN". Description, banner, open flag, minimum fame and language
    /// travel in script data, not as team fields.
    /// </summary>
    public void CreateClan(string teamName, string description, string bannerBase64, bool isOpen, int minFame, string language, Action<string, bool> callback)
    {
        var request = new CreateTeamRequest();
        var data = new GSRequestData();
        data.Add("description", description);
        data.Add("banner", bannerBase64);
        data.Add("isOpen", isOpen);
        data.Add("minFame", minFame);
        data.Add("language", language);
        request.SetTeamType("CLAN");
        request.SetTeamName(teamName);
        request.SetScriptData(data);
        request.Send(response =>
        {
            // Null unless creation succeeded, so the callback receives (null, false) on any error.
            string teamId = null;
            if (!response.HasErrors)
            {
                teamId = response.TeamId;
            }
            else
            {
                // Only TOO_MANY_CLANS_CREATED shows a message, and only when an
                // ErrorMessageManager instance exists. Other errors fail silently apart from the
                // callback.
                if (response.Errors.ContainsKey("TOO_MANY_CLANS_CREATED") && ErrorMessageManager.Instance != null)
                {
                    ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("TOO_MANY_CLANS_CREATED"), true);
                }
            }

            if (callback != null)
                callback(teamId, !response.HasErrors);
        });
    }

    /// <summary>
    /// The callback receives a success flag and the raw error JSON. The error string is empty on
    /// success.
    /// </summary>
    public void JoinClan(string teamId, Action<bool, string> _callback)
    {
        var request = new JoinTeamRequest();
        request.SetTeamId(teamId);
        request.SetTeamType("CLAN");
        request.Send(response =>
                     {
                         // Starts as success. Only an error set without PERMISSION_REQUIRED turns
                         // it false.
                         var result = true;
                         var error = string.Empty;
                         if (response.HasErrors)
                         {
                             // A PERMISSION_REQUIRED error still counts as success. For example,
                             // errors holding only PERMISSION_REQUIRED give result true with a
                             // non-empty error string, so callers must inspect the string to tell
                             // this case from a plain join.
                             if (!response.Errors.ContainsKey("PERMISSION_REQUIRED"))
                             {
                                 result = false;
                             }

                             if (ErrorMessageManager.Instance != null)
                             {
                                 // TOO_MANY_REQUESTS takes priority over RECENTLY_KICKED, so at
                                 // most one message is shown per response.
                                 if (response.Errors.ContainsKey("TOO_MANY_REQUESTS"))
                                 {
                                     ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("TOO_MANY_REQUESTS"), true);
                                 }
                                 else if (response.Errors.ContainsKey("RECENTLY_KICKED"))
                                 {
                                     ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("RECENTLY_KICKED"), true);
                                 }
                             }

                             // Set for every error, including the PERMISSION_REQUIRED case that
                             // still reports success.
                             error = response.Errors.JSON;
                         }

                         if (_callback != null)
                             _callback(result, error);
                     });
    }

    public void LeaveClan(string teamId, Action<bool> callback)
    {
        var request = new LeaveTeamRequest();
        request.SetTeamId(teamId);
        request.SetTeamType("CLAN");
        // The team id is sent both as the request's team id and again inside script data under
        // "teamId".
        var scriptData = new GSRequestData();
        scriptData.Add("teamId", teamId);
        request.SetScriptData(scriptData);
        request.Send(response =>
        {
            if (callback != null)
                callback(!response.HasErrors);
        });
    }

    public void KickPlayerFromClan(string teamId, string targetPlayerId, Action<bool> callback)
    {
        // Kicking goes through a custom log event instead of a built-in team request, identified
        // by team and target player ids.
        new LogEventRequest_KICK_FROM_CLAN()
            .Set_teamID(teamId)
            .Set_targetPlayerID(targetPlayerId)
            .Send(response =>
            {
                if (callback != null)
                    callback(!response.HasErrors);
            });
    }





    public void SetClanRole(string teamId, string targetPlayerId, ClanRole roleEnum, Action<bool> callback)
    {
        // The role is sent as the enum member's name. GetMyClan parses role names back with
        // Enum.Parse, so renaming a ClanRole member changes what the server stores and reads.
        new LogEventRequest_SET_CLAN_ROLE()
            .Set_teamId(teamId)
            .Set_targetPlayerId(targetPlayerId)
            .Set_role(roleEnum.ToString())
            .Send(response =>
            {
                if (callback != null)
                    callback(!response.HasErrors);
            });


    }

    public void DropClan(string teamId, Action<bool> callback)
    {
        // Dropping uses the built-in DropTeamRequest restricted to team type "CLAN".
        var request = new DropTeamRequest();
        request.SetTeamId(teamId);
        request.SetTeamType("CLAN");
        request.Send(response =>
        {
            if (response.HasErrors)
            {
                // Only the CLAN_WAR_ACTIVE error shows a message, using the ERROR_CANT_DROP_CLAN
                // localization key.
                if (response.Errors.ContainsKey("CLAN_WAR_ACTIVE"))
                    ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("ERROR_CANT_DROP_CLAN"), true);
            }

            if (callback != null)
                callback(!response.HasErrors);
        });
    }

    public void MigrateClanMaster(string teamId, string targetPlayerId, bool leaveClanOnSuccess, Action<bool> callback)
    {
        // The request is built in one chain. leaveClanOnSuccess is sent as 1 or 0 so the server
        // can also remove the caller after the transfer.
        var request = new LogEventRequest_MIGRATE_CLAN_MASTER()
            .Set_teamID(teamId)
            .Set_targetPlayerID(targetPlayerId)
            .Set_leaveClanOnSuccess(leaveClanOnSuccess ? 1 : 0);

        request.Send(response =>
        {
            if (callback != null)
                callback(!response.HasErrors);
        });
    }

    public void ModifyClanData(string teamId, string teamName, string description, string bannerBase64, bool isOpen, int minFame, string language, Action<bool> callback)
    {
        // Every clan field is sent on each update, so the caller must pass current values for the
        // fields it does not mean to change. isOpen is sent as 1 or 0.
        new LogEventRequest_MODIFY_CLAN_DATA()
            .Set_teamID(teamId)
            .Set_teamName(teamName)
            .Set_teamDescription(description)
            .Set_banner(bannerBase64)
            .Set_isOpen(isOpen ? 1 : 0)
            .Set_minFame(minFame)
            .Set_languageCode(language)
            .Send(response =>
            {
                if (callback != null)
                    callback(!response.HasErrors);
            });
    }

    /// <summary>
    /// lastEventSeen lets the server answer "upToDate". In that case the callback gets Clan.Current
    /// back unchanged instead of a freshly built clan.
    /// </summary>
    public void GetMyClan(long lastEventSeen, Action<Clan, bool> callback)
    {
        var request = new LogEventRequest_GET_MY_TEAM();
        request.Set_lastEventSeen(lastEventSeen);
        request.Send(response =>
        {
            // Stays null on error, when teams or extra data are missing, or when no team has type
            // "CLAN".
            Clan newClan = null;
            if (!response.HasErrors)
            {
                var scriptData = response.ScriptData;
                var extraData = scriptData.GetGSData("extra");
                var teams = scriptData.GetGSDataList("teams");
                // A missing "upToDate" flag counts as out of date, so the full parse runs.
                var isUpToDate = scriptData.GetBoolean("upToDate") ?? false;
                if (isUpToDate)
                {
                    newClan = Clan.Current;
                }
                else if (teams != null && extraData != null)
                {
                    // find and iterate over all teams
                    for (int i = 0; i < teams.Count; i++)
                    {
                        // Every CLAN team in the list is parsed against the same extraData block,
                        // and each overwrites newClan. If several match, the last one wins.
                        GSData team = teams[i];
                        var teamType = team.GetString("teamType");
                        if (teamType == "CLAN")
                        {
                            var banner = extraData.GetString("banner");
                            var description = extraData.GetString("description");
                            var language = extraData.GetString("language");
                            // These fields use .Value and therefore must be present in the extra
                            // data, or Nullable.Value throws inside the handler. Fields read with
                            // ?? fall back to zero or false instead.
                            var minRank = extraData.GetInt("minRank").Value;
                            var isOpen = extraData.GetBoolean("isOpen").Value;
                            var totalRank = extraData.GetInt("totalRank").Value;
                            var totalPower = extraData.GetInt("totalPower").Value;
                            var totalPrestige = extraData.GetInt("totalPrestige") ?? 0;
                            var unseenMessages = extraData.GetBoolean("hasUnseenMessages") ?? false;
                            var roles = extraData.GetGSDataList("roles");
                            // The team's member list comes from the team record, but each member's
                            // level, fame, power, icon and activity come from lists in extraData
                            // that are matched by position.
                            List<GSData> members = team.GetGSDataList("members");
                            GSData owner = team.GetGSData("owner");
                            var masterId = owner.GetString("id");
                            var masterDisplayName = owner.GetString("displayName");
                            var teamName = team.GetString("teamName");
                            var teamId = team.GetString("teamId");
                            var time = extraData.GetDouble("time").Value;
                            var memberLevels = extraData.GetIntList("playerLevel");
                            var memberFame = extraData.GetIntList("playerFame");
                            var memberPower = extraData.GetIntList("playerPower");
                            var memberIcons = extraData.GetIntList("playerIcon");
                            var memberActivity = extraData.GetDoubleList("playerActivity");
                            // A missing war state becomes 0 before the cast to ClanWarState.
                            var warState = (ClanWarState)(extraData.GetInt("clanWarState") ?? 0);
                            var xp = extraData.GetInt("xp") ?? 0;
                            var level = extraData.GetInt("level") ?? 0;
                            var activity = extraData.GetFloat("activity") ?? 0;
                            var lon = extraData.GetFloat("longitude") ?? 0;
                            var matchmakingPower = extraData.GetInt("matchmakingPower") ?? 0;
                            var weightedPower = extraData.GetInt("weightedPower") ?? 0;
                            var clanFame = extraData.GetInt("clanFame") ?? 0;
                            var last = extraData.GetLong("lastEvent") ?? 0;
                            var warWins = extraData.GetInt("warWins") ?? 0;
                            var wNext = extraData.GetLong("nextWar") ?? 0;
                            // The "nextWar" value goes through EpochToDateTime, and 0 is used when
                            // it is absent.
                            DateTime next = EpochToDateTime(wNext);

                            // The twelfth constructor argument is always passed as 0 here. The
                            // parsed values fill the remaining positions.
                            newClan = new Clan(teamId, teamName, masterId, masterDisplayName, banner, description, language, 
                            minRank, isOpen, totalRank, totalPower, 0, totalPrestige, warState, xp, level, activity, lon, 
                            matchmakingPower, weightedPower, warWins, clanFame);

                            // lastEvent is stored so a later call can pass it back as
                            // lastEventSeen and get an "upToDate" answer.
                            newClan.lastEvent = last;
                            newClan.nextWar = next;
                            var memberCount = members.Count;
                            // Members are added only if the level list is at least as long as the
                            // member list. The fame, power, icon and activity lists are indexed by
                            // the same j, so they must be at least that long too.
                            if (memberLevels.Count >= memberCount)
                            {
                                for (var j = 0; j < memberCount; j++)
                                {
                                    var id = members[j].GetString("id");
                                    var displayName = members[j].GetString("displayName");
                                    // Each member record must carry "online", because .Value
                                    // throws when it is absent.
                                    var online = members[j].GetBoolean("online").Value;

                                    ClanRole role = ClanRole.None;
                                    // The team owner is always ClanMaster, whatever the roles list
                                    // says.
                                    if (id == masterId)
                                    {
                                        role = ClanRole.ClanMaster;
                                    }
                                    else if (roles != null && roles.Count > 0)
                                    {
                                        var rolesCount = roles.Count;
                                        // The loop scans every role entry without breaking early,
                                        // so if a player appears twice, the last valid entry
                                        // decides the role.
                                        for (var k = 0; k < rolesCount; k++)
                                        {
                                            var roleData = roles[k];
                                            if (id == roleData.GetString("playerID"))
                                            {
                                                var roleIdentifier = roleData.GetString("role");
                                                // Enum.IsDefined with a string needs an exact,
                                                // case-sensitive member name. Unknown names leave
                                                // the role as None.
                                                if (Enum.IsDefined(typeof(ClanRole), roleIdentifier))
                                                {
                                                    role = (ClanRole)Enum.Parse(typeof(ClanRole), roleIdentifier);
                                                    // A "ClanMaster" role from the roles list is
                                                    // downgraded to None, so only the owner can hold
                                                    // ClanMaster.
                                                    if (role == ClanRole.ClanMaster)
                                                    {
                                                        role = ClanRole.None;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Members with an empty id are skipped, but j still advances,
                                    // so the positional lists stay aligned with the member list.
                                    if (!string.IsNullOrEmpty(id))
                                    {
                                        // Days since the member's last activity: the difference
                                        // from the server "time" is divided by MS_PER_DAY. For
                                        // example, a gap of exactly two MS_PER_DAY units gives
                                        // 2.0.
                                        float activityDiff = (float)((time - memberActivity[j]) / MS_PER_DAY);
                                        newClan.members.Add(new ClanMember(id, displayName, online, role, memberFame[j], memberLevels[j], memberPower[j], memberIcons[j], activityDiff));
                                    }
                                }
                            }

                            // The unseen-chat callback fires only when the server flags unseen
                            // messages. The static button flag is still updated either way,
                            // including being reset to false.
                            if (unseenMessages && unseenChatCallback != null)
                            {
                                unseenChatCallback.Invoke();
                            }

                            UIClanChatButton.unseenMessages = unseenMessages;
                        }
                    }
                }
            }

            if (callback != null)
                callback(newClan, !response.HasErrors);
        });
    }

    /// <summary>
    /// Pages through clans using pageSize as the entry count and skip as the offset. The
    /// includePrivate parameter is not sent with the request.
    /// </summary>
    public void FindClans(string nameFilter, int pageSize, int skip, bool includePrivate, Action<List<Clan>, bool> callback)
    {
        var request = new LogEventRequest_GET_CLAN_LIST();
        request.Set_entryCount(pageSize);
        request.Set_offset(skip);
        if (!string.IsNullOrEmpty(nameFilter))
        {
            request.Set_nameFilter(nameFilter);
        }
        else
        {
            // As in DeleteOldMessages, an empty filter is sent as the literal text "null".
            request.Set_nameFilter("null");
        }
        request.Send(response =>
        {
            // Always a non-null list, so the callback gets an empty list on errors or when nothing
            // matches.
            var clans = new List<Clan>();
            if (!response.HasErrors)
            {
                var baseData = response.BaseData;
                var scriptData = response.ScriptData;
                if (scriptData != null)
                {
                    var extraData = scriptData.GetGSData("extraData");

                    var joinRequests = scriptData.GetGSDataList("joinRequests");
                    var teams = scriptData.GetGSDataList("teams");
                    if (teams != null)
                    {
                        List<string> myJoinRequests = new List<string>();
                        bool myJoinRequesting = false;
                        // Collects clans the player asked to join within the last day. Older
                        // requests are ignored.
                        if (joinRequests != null && joinRequests.Count > 0)
                        {
                            for (var i = 0; i < joinRequests.Count; i++)
                            {
                                var joinData = joinRequests[i];
                                var clanId = joinData.GetString("teamID");
                                var timestamp = joinData.GetLong("time").Value;
                                double millis = Convert.ToDouble(timestamp);
                                // "time" is read as milliseconds since the Unix epoch in UTC and
                                // must be present for every join request.
                                DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(millis);
                                float diff = (float)(DateTime.UtcNow - time).TotalDays;
                                // Only requests less than one day old count. One made 30 hours ago
                                // gives diff 1.25 and is dropped, while one made 6 hours ago gives
                                // 0.25 and is kept.
                                if (diff < 1)
                                {
                                    myJoinRequests.Add(clanId);
                                    myJoinRequesting = true;
                                }
                            }
                        }
                        for (var i = 0; i < teams.Count; i++)
                        {
                            var team = teams[i];
                            var teamType = team.GetString("teamType");
                            var owner = team.GetGSData("owner");

                            // Entries without an owner or with another team type are skipped.
                            if (teamType == "CLAN" && owner != null)
                            {
                                var teamName = team.GetString("teamName");
                                var teamId = team.GetString("teamId");
                                var masterId = owner.GetString("id");
                                var masterDN = owner.GetString("displayName");
                                // Clans are listed only when extraData holds an entry keyed by
                                // their teamId. Teams without extra data are left out of the
                                // result.
                                if (extraData.ContainsKey(teamId))
                                {
                                    var extra = extraData.GetGSData(teamId);
                                    var description = extra.GetString("description");
                                    var language = extra.GetString("language");
                                    // "isOpen" must be present for each listed clan, because
                                    // .Value throws otherwise. The other numeric fields default to
                                    // 0.
                                    var isOpen = extra.GetBoolean("isOpen")
                                        .Value;
                                    var banner = extra.GetString("banner");
                                    var minRank = extra.GetInt("minRank")
                                      ?? 0;
                                    var totalPower = extra.GetInt("totalPower")
                                     ?? 0;
                                    var totalRank = extra.GetInt("totalRank")
                                     ?? 0;
                                    var members = extra.GetInt("memberCount")
                                    ?? 0;
                                    var xp = extra.GetInt("xp") ?? 0;
                                    // List entries carry only summary data. War state is None and
                                    // the remaining numeric fields are 0, unlike the full clan
                                    // built by GetMyClan.
                                    var clan = new Clan(teamId, teamName, masterId, masterDN, banner, description, language, minRank, isOpen, totalRank, totalPower, 0, 0, ClanWarState.None, xp, 0, 0, 0, 0, 0, 0, 0);
                                    clan.members = new List<ClanMember>();
                                    // A pending join is marked only for closed clans, since open
                                    // clans can be joined directly.
                                    if (myJoinRequesting && !clan.isOpen && myJoinRequests.Contains(teamId))
                                    {
                                        clan.joinRequestPending = true;
                                    }

                                    // The member list is filled with empty ClanMember placeholders
                                    // so its Count equals "memberCount", without any real member
                                    // data.
                                    for (int j = 0; j < members; j++)
                                    {
                                        var member = new ClanMember();
                                        clan.members.Add(member);
                                    }

                                    clans.Add(clan);
                                }
                            }
                        }
                    }
                }
            }

            if (callback != null)
                callback(clans, !response.HasErrors);
        });
    }
}
