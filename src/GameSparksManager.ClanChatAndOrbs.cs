/*
 * Wraps GameSparks requests for clan lookup and leaderboards, clan chat, join-request answers, orb
 * requests and donations, and clan war matchmaking. Each request method builds a request, sends
 * it, and in the response lambda turns the response data into game types before calling the
 * caller's callback, which may be null and is checked first. The listener methods turn messages
 * pushed by the server into ClanMessage or OrbDonation values and pass them to the multicast
 * delegates clanChatCallback and recievedOrbsCallback. Subscribers join and leave these delegates
 * through the matching Add and Remove methods.
 */
using System;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class GameSparksManager : MonoBehaviour {
    #region Clan Methods
    /// <summary>
    /// Builds a list of clans from the team data and the "extraData" script data, which is keyed by
    /// clan id, then calls back with the list and a success flag. If the response has no script
    /// data, the list is empty but success is still reported as true.
    /// </summary>
    public void FindClanById(string _teamId, Action<List<Clan>, bool> callback) {
        var request = new GetTeamRequest();
        request.SetTeamId(_teamId);
        request.SetTeamType("CLAN");
        request.Send((response) => {
            var returnedClans = new List<Clan>();
            if (!response.HasErrors) {
                var baseData = response.BaseData;
                var scriptData = response.ScriptData;

                if (scriptData != null) {
                    var allClanData = scriptData.GetGSData("extraData");
                    // Only teams whose teamType is "CLAN" and whose id also has an entry in
                    // extraData become Clan objects, so the returned list can be shorter than the
                    // teams list.
                    var teams = baseData.GetGSDataList("teams");
                    if (teams != null) {
                        for (int i = 0; i < teams.Count; i++) {
                            var teamData = teams[i];
                            var teamType = teamData.GetString("teamType");

                            if (teamType == "CLAN") {
                                var clanName = teamData.GetString("teamName");
                                var clanID = teamData.GetString("teamId");
                                var owner = teamData.GetGSData("owner");
                                var members = teamData.GetGSDataList("members");
                                // The owner's id is read here and later compared with each member
                                // id to decide who gets the ClanMaster role.
                                var ownerId = owner.GetString("id");
                                var ownerName = owner.GetString("displayName");

                                if (allClanData.ContainsKey(clanID)) {
                                    var clanData = allClanData.GetGSData(clanID);
                                    var description = clanData.GetString("description");
                                    var language = clanData.GetString("language");
                                    // A missing isOpen flag is read as open, and each missing
                                    // number is read as 0.
                                    var isOpen = clanData.GetBoolean("isOpen") ?? true;
                                    var banner = clanData.GetString("banner");
                                    var minRank = clanData.GetInt("minRank") ?? 0;
                                    var totalRank = clanData.GetInt("totalRank") ?? 0;
                                    var totalPower = clanData.GetInt("totalPower") ?? 0;
                                    var memberCount = clanData.GetInt("memberCount") ?? 0;
                                    var fame = clanData.GetInt("xp") ?? 0;
                                    var wars = clanData.GetInt("warWins") ?? 0;
                                    var clanFame = clanData.GetInt("clanFame") ?? 0;

                                    var roles = clanData.GetGSDataList("roles");

                                    var clan = new Clan(clanID, clanName, ownerId, ownerName, banner, description, language, minRank, isOpen, totalRank, totalPower, 0, 0, ClanWarState.None, fame, 0, 0, 0, 0, 0, wars, clanFame);
                                    // The member list is replaced with a fresh list right after
                                    // construction, so only members from this response end up in
                                    // it.
                                    clan.members = new List<ClanMember>();

                                    // Computed once per clan so that the role scan below can be
                                    // skipped when the roles list is missing or empty.
                                    var hasRolesData = roles != null && roles.Count > 0;

                                    if (members != null) {
                                        for (int j = 0; j < members.Count; j++) {
                                            var memberInfo = members[j];
                                            var memberID = memberInfo.GetString("id");

                                            // Entries without an id are dropped, so clan.members
                                            // can hold fewer entries than the server's members
                                            // list.
                                            if (!string.IsNullOrEmpty(memberID)) {
                                                var member = new ClanMember();
                                                member.id = memberID;
                                                member.name = memberInfo.GetString("displayName");
                                                member.online = memberInfo.GetBoolean("online") ?? false;

                                                var memberData = memberInfo.GetGSData("scriptData");
                                                if (memberData != null) {
                                                    member.fame = memberData.GetInt("fame") ?? 0;
                                                    member.level = memberData.GetInt("level") ?? 0;
                                                    member.power = memberData.GetInt("playerPower") ?? 0;

                                                    // A member with no stored seasonIndex gets -1. With
                                                    // a live season of 5, a member stored at season 3,
                                                    // or with no season, gets fame -1. With a live
                                                    // season of -1, fame is left as read.
                                                    int seasonIndex = memberData.GetInt("seasonIndex") ?? -1;
                                                    if (GameFSM.liveData.seasonIndex >= 0 && GameFSM.liveData.seasonIndex > seasonIndex) {
                                                        member.fame = -1;
                                                    }
                                                }

                                                // Clan Master role
                                                if (member.id == ownerId) {
                                                    // The owner is given ClanMaster here whatever the
                                                    // roles list says, and the roles list is not
                                                    // searched for the owner.
                                                    member.role = ClanRole.ClanMaster;
                                                }
                                                // Other members
                                                else {
                                                    if (hasRolesData) {
                                                        // Linear scan that stops at the first roles entry
                                                        // for this player. A role string that is not an
                                                        // exact ClanRole name leaves the member's role at
                                                        // its default.
                                                        for (int k = 0; k < roles.Count; k++) {
                                                            var roleInfo = roles[k];
                                                            if (roleInfo != null) {
                                                                // find this member from roles and copy that info
                                                                var roleMemberID = roleInfo.GetString("playerID");
                                                                var roleString = roleInfo.GetString("role");
                                                                if (roleMemberID == member.id) {
                                                                    if (Enum.IsDefined(typeof(ClanRole), roleString)) {
                                                                        ClanRole role = (ClanRole)Enum.Parse(typeof(ClanRole), roleString);
                                                                        // Should only be one clan master
                                                                        if (role == ClanRole.ClanMaster) {
                                                                            // A roles entry that names a non-owner as ClanMaster
                                                                            // is turned into None, so only the owner carries
                                                                            // that role.
                                                                            role = ClanRole.None;
                                                                        }
                                                                        member.role = role;
                                                                    }
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                clan.members.Add(member);
                                            }
                                        }
                                    }
                                    // No member info, but put empty members in the list so the number of filled slots is known
                                    else {
                                        // With no member list, memberCount blank ClanMember
                                        // entries are added. For example, memberCount 7 gives
                                        // seven blanks, so members.Count still reports the number
                                        // of filled slots.
                                        for (int j = 0; j < memberCount; j++) {
                                            clan.members.Add(new ClanMember());
                                        }
                                    }

                                    returnedClans.Add(clan);
                                }
                            }
                        }
                    }
                }
            }
            else {
                // An INVALID error on "team" calls back with an empty list and false, then
                // returns. Any other error falls through to the final callback, which also reports
                // false with an empty list.
                if (response.Errors.ContainsKey("team") && response.Errors.GetString("team") == "INVALID") {
                    if (callback != null) {
                        callback(returnedClans, false);
                    }
                    return;
                }
            }

            if (callback != null) {
                callback(returnedClans, !response.HasErrors);
            }
        });
    }

    /// <summary>
    /// Requests one page of the clan ranking leaderboard and sends the player's teamId as script
    /// data. The callback gets the clans that can be shown, the player's clan rank (-1 when it
    /// stays unknown), and success.
    /// </summary>
    public void GetClanLeaderboard(string teamId, int pageSize, Action<List<Clan>, int, bool> callback) {
        var request = new LeaderboardDataRequest_CLAN_RANKING();
        request.SetEntryCount(pageSize);
        GSRequestData scriptData = new GSRequestData();
        scriptData.Add("teamId", teamId);
        request.SetScriptData(scriptData);

        request.Send(response => {
            var clans = new List<Clan>();
            int playerTeamRanking = -1;
            bool success;
            bool didIncludePlayerClan = false;

            success = !response.HasErrors;
            if (success) {
                // Per-clan power, banner and member count come from extraData keyed by clan id.
                // The leaderboard rows only supply id, name, rank and the LAST- prefixed fame and
                // xp values.
                var scriptData2 = response.ScriptData.GetGSData("extraData");
                var dataList = response.BaseData.GetGSDataList("data");
                var listCount = dataList.Count;
                for (int i = 0; i < listCount; i++) {
                    var data = dataList[i];
                    var clanId = data.GetString("teamId");
                    var clanName = data.GetString("teamName");
                    var rank = data.GetInt("rank") ?? 0;
                    var fame = data.GetInt("LAST-totalFame") ?? 0;
                    var xp = data.GetInt("LAST-xp") ?? 0;
                    // data we need from scriptData2
                    int currentPower = 0;
                    string banner = string.Empty;
                    int memberCount = 1;
                    bool shouldShowClan = false;

                    if (scriptData2 != null) {
                        // Don't show clans with no members
                        var clanData = scriptData2.GetGSData(clanId);

                        // A row is shown only when its extraData entry has all three keys and
                        // memberCount is above 0. Rows failing this are skipped but still count
                        // toward the player's rank check below.
                        if (clanData != null && clanData.ContainsKey("totalPower") && clanData.ContainsKey("banner") && clanData.ContainsKey("memberCount")) {
                            currentPower = clanData.GetInt("totalPower") ?? 0;
                            banner = clanData.GetString("banner");
                            memberCount = clanData.GetInt("memberCount") ?? 0;

                            if (memberCount > 0) {
                                shouldShowClan = true;
                            }
                        }
                    }

                    // The player's rank is taken from the row even if that row is hidden. This
                    // also sets didIncludePlayerClan, so a hidden player clan is not appended
                    // later.
                    if (clanId == teamId) {
                        playerTeamRanking = rank;
                        didIncludePlayerClan = true;
                    }

                    if (shouldShowClan) {
                        var clan = new Clan(clanId, clanName, null, null, banner, null, null, 0, true, fame, currentPower, rank, 0, ClanWarState.None, xp, 0, 0, 0, 0, 0, 0, 0);
                        // Blank members are added so that members.Count equals memberCount, for
                        // example 12 blanks for a memberCount of 12.
                        for (int j = 0; j < memberCount; j++) {
                            clan.members.Add(new ClanMember());
                        }
                        clans.Add(clan);
                    }

                }

                // If the player's clan was not among the rows, its rank comes from the script
                // value "playerTeamRanking". Clan.Current is appended after the ranked clans, so
                // that last entry is not in rank order.
                if (!didIncludePlayerClan && scriptData2 != null) {
                    playerTeamRanking = (int)scriptData2.GetInt("playerTeamRanking");
                    // Just add the player's clan while missing from the leaderboard
                    if (Clan.Current != null) {
                        clans.Add(Clan.Current);
                    }
                }
            }

            if (callback != null) {
                callback(clans, playerTeamRanking, success);
            }
        });
    }

    #endregion
    #region Clan Chat
    /// <summary>
    /// Posts a message to the clan team chat. The callback receives only whether the request
    /// succeeded.
    /// </summary>
    public void SendClanChat(string teamId, string message, Action<bool> callback) {
        var request = new SendTeamChatMessageRequest();
        request.SetTeamId(teamId);
        request.SetTeamType("CLAN");
        request.SetMessage(message);
        request.Send(response => {
            if (callback != null) {
                callback(!response.HasErrors);
            }
        });
    }

    /// <summary>
    /// Deletes a chat message through the CLAN_CHAT_DELETE_MESSAGE event rather than a built-in
    /// team request. Other clients learn of the deletion through ChatDeletedListener.
    /// </summary>
    public void DeleteClanChat(string teamId, string messageId, Action<bool> callback) {
        var request = new LogEventRequest_CLAN_CHAT_DELETE_MESSAGE();
        request.Set_teamId(teamId);
        request.Set_messageId(messageId);
        request.Send(response => {
            if (callback != null) {
                callback(!response.HasErrors);
            }
        });
    }

    /// <summary>
    /// Fetches up to pageSize recent clan chat messages and returns them in reverse of the server's
    /// order. For example, a server list [A, B, C] becomes [C, B, A]. On error, the list is empty
    /// and the flag is false.
    /// </summary>
    public void GetClanChat(string teamId, int pageSize, Action<List<ClanMessage>, bool> callback) {
        var request = new ListTeamChatRequest();
        request.SetTeamId(teamId);
        request.SetTeamType("CLAN");
        request.SetEntryCount(pageSize);
        request.Send((response) => {
            var chatMessages = new List<ClanMessage>();
            if (!response.HasErrors) {
                var chatRecentMessages = response.BaseData.GetGSDataList("messages");

                if (chatRecentMessages != null) {
                    int messageCount = chatRecentMessages.Count;
                    if (messageCount > 0) {
                        // Reverse the order
                        for (int i = messageCount - 1; i >= 0; i--) {
                            var message = chatRecentMessages[i];

                            var sender = message.GetString("who");
                            var messageText = message.GetString("message");
                            var senderID = message.GetString("fromId");
                            var messageID = message.GetString("id");

                            // unix timestamp
                            long when = (long)message.GetLong("when");
                            // UTC
                            DateTime sentOnDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                            // "when" is milliseconds since the Unix epoch and is added to a UTC
                            // epoch value. For example, 90000 gives the epoch plus 90 seconds.
                            sentOnDate = sentOnDate.AddMilliseconds(when);

                            // This uses the five-argument ClanMessage constructor with the date.
                            // Live messages from TeamChatListener use the four-argument form
                            // without one.
                            chatMessages.Add(new ClanMessage(sender, messageText, senderID, messageID, sentOnDate));
                        }
                    }
                }
            }

            if (callback != null) {
                callback(chatMessages, !response.HasErrors);
            }
        });
    }

    /// <summary>
    /// Pushed team chat messages are passed to clanChatCallback only when the team type is "CLAN".
    /// Messages for every other team type are ignored.
    /// </summary>
    public void TeamChatListener(TeamChatMessage gsMessage) {
        string teamType = gsMessage.TeamType;
        switch (teamType) {
            case "CLAN":
                if (clanChatCallback != null) {
                    clanChatCallback(new ClanMessage(gsMessage.Who, gsMessage.Message, gsMessage.FromId, gsMessage.ChatMessageId));
                }
                break;
        }
    }

    public void ChatDeletedListener(ScriptMessage_CHAT_DELETED gsMessage) {
        if (clanChatCallback != null) {
            // A deletion is sent through the same clanChatCallback as a message with null sender
            // fields. Its text is "#SYSTEM#CHAT_DELETED#" followed by the deleted message id, so
            // subscribers must check that prefix to tell deletions apart from chat.
            clanChatCallback(new ClanMessage(null, "#SYSTEM#CHAT_DELETED#" + gsMessage.Data.GetString("messageId"), null, null));
        }
    }

    public void AddClanChatCallback(Action<ClanMessage> callback) {
        // Delegate combination: adding the same handler twice makes it run twice, and removal
        // needs the same delegate instance that was added.
        clanChatCallback += callback;
    }

    public void RemoveClanChatCallback(Action<ClanMessage> callback) {
        clanChatCallback -= callback;
    }

    /// <summary>
    /// Subscribes to unseenChatCallback, using the same add and remove rules as the chat callback.
    /// </summary>
    public void AddUnseenClanChatCallback(Action callback) {
        unseenChatCallback += callback;
    }

    public void RemoveUnseenClanChatCallback(Action callback) {
        unseenChatCallback -= callback;
    }
    #endregion
    #region Join Clan
    /// <summary>
    /// Accepts a join request through a server event. An empty or null additional value is sent as
    /// the literal text "null". On failure, the callback gets false and the errors' raw JSON as the
    /// error string. On success, it gets an empty string.
    /// </summary>
    public void JoinRequestAccepted(string teamId, string targetPlayerId, string messageId, string additional, Action<bool, string> callback) {
        var request = new LogEventRequest_JOIN_REQUEST_ACCEPTED();
        request.Set_teamId(teamId);
        request.Set_targetPlayerId(targetPlayerId);
        request.Set_messageId(messageId);
        if (string.IsNullOrEmpty(additional)) {
            additional = "null";
        }
        request.Set_additional(additional);
        request.Send(response => {
            string error = string.Empty;

            if (response.HasErrors) {
                error = response.Errors.JSON;
            }

            if (callback != null) {
                callback(!response.HasErrors, error);
            }
        });
    }

    public void JoinRequestRejected(string teamId, string targetPlayerId, string messageId, string additional, Action<bool> callback) {
        var request = new LogEventRequest_JOIN_REQUEST_REJECTED();
        request.Set_teamId(teamId);
        request.Set_targetPlayerId(targetPlayerId);
        request.Set_messageId(messageId);
        if (string.IsNullOrEmpty(additional)) {
            additional = "null";
        }
        request.Set_additional(additional);
        request.Send(response => {
            if (callback != null) {
                callback(!response.HasErrors);
            }
        });
    }
    #endregion
    #region Orbs
    /// <summary>
    /// An empty custom message is sent as the text "null". The cooldown is passed through in
    /// minutes as given.
    /// </summary>
    public void RequestOrbs(string teamId, string customMessage, int totalRequested, int cooldownMins, Action<bool, string> callback) {
        if (string.IsNullOrEmpty(customMessage)) {
            customMessage = "null";
        }

        var request = new LogEventRequest_REQUEST_ORBS();
        request.Set_teamId(teamId);
        request.Set_customMessage(customMessage);
        request.Set_totalRequested(totalRequested);
        request.Set_cooldown(cooldownMins);
        request.Send(response => {
            string error = string.Empty;

            if (response.HasErrors) {
                // The error string passed back is only the REQUEST_PENDING entry of the errors.
                // Other kinds of failure still report false through the first argument.
                error = response.Errors.GetString("REQUEST_PENDING");
            }

            if (callback != null) {
                callback(!response.HasErrors, error);
            }
        });
    }

    /// <summary>
    /// Asks the server how many orbs have been donated for the target player and returns the
    /// "orbsDonated" script value. The count is 0 on error or when no script data comes back.
    /// </summary>
    public void GetMyOrbDonations(string teamId, string targetPlayerId, Action<int, bool> callback) {
        var request = new LogEventRequest_GET_MY_ORB_DONATIONS();
        request.Set_teamId(teamId);
        request.Set_targetPlayerId(targetPlayerId);
        request.Send(response => {
            int totalDonated = 0;

            if (!response.HasErrors) {
                var scriptData = response.ScriptData;
                if (scriptData != null) {

                    totalDonated = (int)scriptData.GetInt("orbsDonated");
                }
            }

            if (callback != null) {
                callback(totalDonated, !response.HasErrors);
            }
        });
    }

    public void DonateOrbs(string teamId, string targetPlayerId, string messageId, OrbManager.OrbColor orbColor, int orbsDonated, Action<int, bool> callback) {
        var request = new LogEventRequest_DONATE_ORBS();
        request.Set_teamId(teamId);
        request.Set_targetPlayerId(targetPlayerId);
        request.Set_messageId(messageId);
        // The colour is sent as the enum member's name. RecievedOrbsListener parses that name back
        // after upper-casing it.
        request.Set_orbColor(orbColor.ToString());
        request.Set_orbsDonated(orbsDonated);
        request.Send(response => {
            int totalDonated = 0;

            if (!response.HasErrors) {
                var scriptData = response.ScriptData;
                if (scriptData != null) {

                    // The callback gets the server's "orbsDonated" value from the response, not
                    // the orbsDonated argument that was sent.
                    totalDonated = (int)scriptData.GetInt("orbsDonated");
                }
            }

            if (callback != null) {
                callback(totalDonated, !response.HasErrors);
            }
        });
    }

    public void DeleteOrbRequest(string teamId, string messageId, Action<bool> callback) {
        // The request is sent only in a debug build or with the developer menu enabled. Otherwise
        // nothing is sent and the callback is never called.
        if (Debug.isDebugBuild || DeveloperMenu.DeveloperMenuEnabled) {
            var request = new LogEventRequest_DELETE_ORB_REQUEST();
            request.Set_teamId(teamId);
            request.Set_messageId(messageId);
            request.Send(response => {
                if (callback != null) {
                    callback(!response.HasErrors);
                }
            });
        }
    }

    public void RecievedOrbsListener(ScriptMessage_ORBS_DONATED gsMessage) {
        OrbManager.OrbColor recievedOrbColor = OrbManager.OrbColor.PINK;
        // The colour text is upper-cased before matching enum names, so "pink" and "PINK" both
        // match a PINK member.
        string recievedColorString = gsMessage.Data.GetString("orbColor").ToUpper();
        int amount = (int)gsMessage.Data.GetInt("orbsDonated");
        // A missing timestamp becomes 0.
        long timestamp = gsMessage.Data.GetLong("timestamp") ?? 0;

        // If the colour does not match any OrbColor name, no donation is built and subscribers are
        // not told. The PINK starting value is used only inside this branch, where it is
        // overwritten.
        if (Enum.IsDefined(typeof(OrbManager.OrbColor), recievedColorString)) {
            recievedOrbColor = (OrbManager.OrbColor)Enum.Parse(typeof(OrbManager.OrbColor), recievedColorString);
            OrbDonation orbDonation = new OrbDonation();
            orbDonation.amount = amount;
            orbDonation.orbColor = recievedOrbColor;
            orbDonation.timestamp = timestamp;

            if (recievedOrbsCallback != null) {
                recievedOrbsCallback(orbDonation);
            }
        }
    }

    public void AddRecievedOrbsCallback(Action<OrbDonation> callback) {
        recievedOrbsCallback += callback;
    }

    public void RemoveRecievedOrbsCallback(Action<OrbDonation> callback) {
        recievedOrbsCallback -= callback;
    }

    /// <summary>
    /// Sends the CLAN_CHAT_UPDATE_LAST_SEEN event with no fields and reports only success.
    /// </summary>
    public void UpdateChatLastSeenDate(Action<bool> callback) {
        var request = new LogEventRequest_CLAN_CHAT_UPDATE_LAST_SEEN();
        request.Send(response => {
            if (callback != null) {
                callback(!response.HasErrors);
            }
        });
    }
    #endregion
    #region ClanWars

    /// <summary>
    /// Asks the server to find one war opponent within maxPowerDelta, sending matchmakingPower 0.
    /// The callback gets three flags: matched, success, and whether the error was ALREADY_IN_A_WAR.
    /// </summary>
    public void ClanWarsFindAMatch(string teamId, int maxPowerDelta, Action<bool, bool, bool> callback) {
        var request = new LogEventRequest_CLAN_WARS_FIND_A_MATCH();
        request.Set_matchmakingPower(0);
        request.Set_maxPowerDelta(maxPowerDelta);
        request.Set_numberToFind(1);
        request.Set_teamId(teamId);
        request.Send(response => {
            bool wasMatched = false;

            if (!response.HasErrors) {
                var scriptData = response.ScriptData;
                // A match counts only when the script data's "Result" equals "WAR". A successful
                // response with any other result reports success without a match.
                if (scriptData != null && scriptData.ContainsKey("Result") && scriptData.GetString("Result") == "WAR") {
                    wasMatched = true;
                }
            }
            else {
                if (response.Errors.ContainsKey("MIN_CLAN_SIZE")) {
                    // Minimum-size and cooldown errors are shown to the player here, before the
                    // callback runs. Other errors are left to the caller.
                    ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("ERROR_WAR_MIN_CLAN_SIZE"), true);
                }
                else if (response.Errors.ContainsKey("WAR_COOLDOWN")) {
                    long durationMS = response.Errors.GetLong("WAR_COOLDOWN") ?? 0;

                    // make sure this isn't too big or too small
                    if (durationMS < 0) {
                        durationMS = 0;
                    }

                    if (durationMS > int.MaxValue - 1) {
                        durationMS = int.MaxValue - 1;
                    }

                    var timeSpan = MSToTimeSpan((int)durationMS);
                    // Minutes are rounded up and hours to the nearest whole number. For a TimeSpan
                    // of 59.5 minutes, minutes become 60, so the hours message is chosen with
                    // RoundToInt(0.99) = 1. For 20.2 minutes, the minutes message shows 21.
                    var hoursRemaining = Mathf.RoundToInt((float)timeSpan.TotalHours);
                    var minsReaming = Mathf.CeilToInt((float)timeSpan.TotalMinutes); // round up to make sure he goes through the cooldown

                    string message = minsReaming < 60 ?
                        RebornLocalization.Get("ERROR_WAR_COOLDOWN_MINS", minsReaming.ToString())
                        :
                        RebornLocalization.Get("ERROR_WAR_COOLDOWN", hoursRemaining.ToString());

                    ErrorMessageManager.Instance.ShowError(message, true);
                }
            }
            if (callback != null) {
                // The third flag is true only for a failed response whose error JSON contains
                // "ALREADY_IN_A_WAR".
                bool didError = response.HasErrors && response.Errors.JSON.Contains("ALREADY_IN_A_WAR");
                callback(wasMatched, !response.HasErrors, didError);
            }
        });
    }

    /// <summary>
    /// Pairs the two teams directly through a server event, sending tier -1. The callback reports
    /// only success.
    /// </summary>
    public void ClanWarsMatchmakeById(string teamId, string targetTeamId, Action<bool> callback) {
        var request = new LogEventRequest_CLAN_WARS_MATCHMAKE_BY_IDS();
        request.Set_teamId1(teamId);
        request.Set_teamId2(targetTeamId);
        request.Set_tier(-1);
        request.Send(response => {
            if (callback != null) {
                callback(!response.HasErrors);
            }
        });
    }

    /// <summary>
    /// Cancels this team's pending matchmaking through a server event and reports only success.
    /// </summary>
    public void ClanWarsCancelMatchmaking(string teamId, Action<bool> callback) {
        var request = new LogEventRequest_CLAN_WARS_CANCEL_MATCHMAKING();
        request.Set_teamId(teamId);
        request.Send(response => {
            if (callback != null) {
                callback(!response.HasErrors);
            }
        });
    }

    #endregion
}
