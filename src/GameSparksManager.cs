/*
 * Wraps the GameSparks client and the Facebook SDK for account, push, leaderboard, shield,
 * matchmaking and match-result calls. Awake builds canned error replies, and Init wires the
 * GameSparks availability and authentication events plus the script-message listeners. Most
 * request methods are gated on onlineActivated and GS.Available. When the gate fails they hand the
 * caller a canned error reply at once instead of sending anything. Otherwise they send a
 * GameSparks request and pass its reply to the caller's callback, which may be null. OnDisable and
 * OnDestroy undo what Init registered.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Facebook.Unity;


public partial class GameSparksManager : MonoBehaviour
{
    #region Constants
    /// <summary>
    /// Milliseconds in one day: 24 × 60 × 60 × 1000 = 86,400,000.
    /// </summary>
    public const double MS_PER_DAY = 8.64E+7;
    /// <summary>
    /// A cooldown length in days, not milliseconds.
    /// </summary>
    public const float JOIN_REQUEST_COOLDOWN_DAYS = 1;
    #endregion

    /// <summary>
    /// Checked together with GS.Available before most requests. Setting it false makes gated
    /// methods return canned errors without contacting the server.
    /// </summary>
    public bool onlineActivated = true;

    private Action<ClanMessage> clanChatCallback;
    private Action unseenChatCallback;
    private Action<OrbDonation> recievedOrbsCallback;
    private Action<OnlineMessage> onlineMessageCallback;
    private Action<int, int, float, float> arenaStateChangeCallback;
    private Action clanWarConfigChangeCallback;
    private Action<ClanWarDetails.WarOrder> clanWarOrderCallback;

    /// <summary>
    /// These events are static, so subscribers on any object share them, and OnDestroy clears every
    /// subscriber at once.
    /// </summary>
    public static event LoggedOut OnLoggedOut;
    public static event Authenticated OnAuthenticated;

    public static event AvailableHandler OnAvailable;

    /// <summary>
    /// Built from empty data in Awake, so it carries no "error" object.
    /// </summary>
    public static LogEventResponse logEventOkResponse = null;

    /// <summary>
    /// Each canned reply is built in Awake and handed to callbacks when a request cannot be sent,
    /// so callers handle offline the same way as a failed server reply.
    /// </summary>
    public ServerTimedAuthenticationResponse authenticateErrorResponse = null;
    public RegistrationResponse registrationErrorResponse = null;
    public GameSparks.Api.Messages.UploadCompleteMessage uploadCompleteErrorMessage = null;
    public GetUploadedResponse getUploadErrorResponse = null;
    public LogEventResponse logEventErrorResponse = null;
    public GetPropertyResponse getPropertyErrorResponse = null;

    public GameSparksUnity gameSparksUnity;
    public PushRegistrationResponse pushRegistrationErrorResponse = null;
    public DismissMessageResponse dismissMessageErrorResponse = null;


    /// <summary>
    /// Builds one payload shaped {"error": {"message": ...}} and wraps each canned failure reply
    /// around it. The replies are therefore ready before Init, and before any request method can
    /// run.
    /// </summary>
    public void Awake()
    {
        // The nested GSData is needed because response types read their errors from the "error"
        // key of the base data.
        Dictionary<string, object> errorDetail = new Dictionary<string, object>();
        errorDetail.Add("message", "Online is not activated or GS is not available");
        GSData errorData = new GSData(errorDetail);
        Dictionary<string, object> errorDictionary = new Dictionary<string, object>();
        errorDictionary.Add("error", errorData);
        GSData errorResponseGSData = new GSData(errorDictionary);

        registrationErrorResponse = new RegistrationResponse(errorResponseGSData);
        uploadCompleteErrorMessage = new GameSparks.Api.Messages.UploadCompleteMessage(errorResponseGSData);
        getUploadErrorResponse = new GetUploadedResponse(errorResponseGSData);
        logEventErrorResponse = new LogEventResponse(errorResponseGSData);
        getPropertyErrorResponse = new GetPropertyResponse(errorResponseGSData);
        logEventOkResponse = new LogEventResponse(new GSData());
        pushRegistrationErrorResponse = new PushRegistrationResponse(errorResponseGSData);
        authenticateErrorResponse = new ServerTimedAuthenticationResponse(errorResponseGSData);
        dismissMessageErrorResponse = new DismissMessageResponse(errorResponseGSData);
    }

    /// <summary>
    /// Init must find a GameSparksUnity in the scene. Without one it returns early, leaving the GS
    /// events and message listeners unregistered, while the gated methods still work through their
    /// offline branches.
    /// </summary>
    public void Init()
    {
        gameSparksUnity = FindObjectOfType<GameSparksUnity>();
        if (gameSparksUnity != null)
        {
            gameSparksUnity.Init();
        }
        else
        {
            return;
        }
        // These subscriptions use += with no prior removal, so calling Init twice without
        // OnDisable in between forwards each GS event twice.
        GS.GameSparksAuthenticated += OnGameSparksAuthenticated;
        GS.GameSparksAvailable += OnGameSparksAvailable;

        Dictionary<string, object> errorDetail = new Dictionary<string, object>();
        errorDetail.Add("message", "Online is not activated or GS is not available");
        GSData errorData = new GSData(errorDetail);
        Dictionary<string, object> errorDictionary = new Dictionary<string, object>();
        errorDictionary.Add("error", errorData);
        GSData errorResponseGSData = new GSData(errorDictionary);


        // Rebuilt with the same payload as in Awake, replacing the Awake instance.
        authenticateErrorResponse = new ServerTimedAuthenticationResponse(errorResponseGSData);

        // Plain assignment replaces whatever handler the listener held before, so repeated Init
        // calls do not stack these handlers.
        GameSparks.Api.Messages.TeamChatMessage.Listener = TeamChatListener;
        GameSparks.Api.Messages.ScriptMessage_CHAT_DELETED.Listener = ChatDeletedListener;
        GameSparks.Api.Messages.ScriptMessage_ORBS_DONATED.Listener = RecievedOrbsListener;
        // Banned, push, non-push and match-finished messages all go to the same handler. The ban
        // listener also carries GameFSM's ban window handler, so it is added, not assigned.
        GameSparks.Api.Messages.ScriptMessage_BANNED_MESSAGE.Listener -= RecievedOnlineMessage;
        // Removing first keeps a second Init call from adding RecievedOnlineMessage twice, while
        // other handlers on this listener are kept.
        GameSparks.Api.Messages.ScriptMessage_BANNED_MESSAGE.Listener += RecievedOnlineMessage;
        GameSparks.Api.Messages.ScriptMessage_ONLINE_MESSAGE_PUSH.Listener = RecievedOnlineMessage;
        GameSparks.Api.Messages.ScriptMessage_ONLINE_MESSAGE_NO_PUSH.Listener = RecievedOnlineMessage;

        GameSparks.Api.Messages.ScriptMessage_MATCH_FINISHED.Listener = RecievedOnlineMessage;

        GameSparks.Api.Messages.ScriptMessage_CLAN_WAR_EVENT.Listener = RecievedClanWarEvent;
    }

    /// <summary>
    /// Only the two GS event subscriptions are undone here; the message listeners stay in place
    /// until OnDestroy.
    /// </summary>
    private void OnDisable()
    {
        GS.GameSparksAuthenticated -= OnGameSparksAuthenticated;
        GS.GameSparksAvailable -= OnGameSparksAvailable;
    }

    /// <summary>
    /// Clearing the static events drops subscribers that live on other objects too. The -= calls
    /// detach this instance's handlers from the SDK's static listeners.
    /// </summary>
    private void OnDestroy()
    {
        OnAuthenticated = null;
        OnAvailable = null;
        OnLoggedOut = null;

        GameSparks.Api.Messages.TeamChatMessage.Listener -= TeamChatListener;
        GameSparks.Api.Messages.ScriptMessage_CHAT_DELETED.Listener -= ChatDeletedListener;
        GameSparks.Api.Messages.ScriptMessage_ORBS_DONATED.Listener -= RecievedOrbsListener;
        GameSparks.Api.Messages.ScriptMessage_BANNED_MESSAGE.Listener -= RecievedOnlineMessage;
        GameSparks.Api.Messages.ScriptMessage_ONLINE_MESSAGE_PUSH.Listener -= RecievedOnlineMessage;
        GameSparks.Api.Messages.ScriptMessage_ONLINE_MESSAGE_NO_PUSH.Listener -= RecievedOnlineMessage;
        GameSparks.Api.Messages.ScriptMessage_MATCH_FINISHED.Listener -= RecievedOnlineMessage;
        GameSparks.Api.Messages.ScriptMessage_CLAN_WAR_EVENT.Listener -= RecievedClanWarEvent;
    }


    /// <summary>
    /// Reports the SDK's live state, ignoring onlineActivated.
    /// </summary>
    public bool IsAvailable
    {
        get { return GS.Available; }
    }

    public bool IsLogged
    {
        get { return GS.Authenticated; }
    }


    /// <summary>
    /// When offline, the callback runs synchronously with registrationErrorResponse. When online,
    /// it runs later with the server reply, whether or not that reply has errors.
    /// </summary>
    public void Register(string uniqueUserId, string displayName, string password, GSRequestData gsData, Action<RegistrationResponse> _OnRegistrationResponse)
    {
        if (onlineActivated && GS.Available)
        {
            new RegistrationRequest().SetUserName(uniqueUserId)
                .SetDisplayName(displayName)
                .SetPassword(password)
                .SetScriptData(gsData)
                .Send((response) =>
                {

                    if (response.HasErrors)
                    {
                    }

                    if(_OnRegistrationResponse != null)
                        _OnRegistrationResponse(response);
                });
        }
        else
        {
            if (_OnRegistrationResponse != null)
                _OnRegistrationResponse(registrationErrorResponse);
        }
    }

	/// <summary>
	/// Adds device id, name and platform as script data, then delegates to the overload below. The
	/// gate is checked here and again in the overload.
	/// </summary>
	public void AuthenticateWithUsernamePassword(string username, string password, Action<ServerTimedAuthenticationResponse> _OnAuthenticationResponse)
	{
        if (onlineActivated && GS.Available)
        {
            Dictionary<string, object> scriptData = new Dictionary<string, object>();
            scriptData.Add("deviceId", GameFSM.Instance.DeviceUniqueIdentifier);
            scriptData.Add("deviceName", SystemInfo.deviceName);
            // Application.platform is a RuntimePlatform enum value stored as an object in the
            // script data.
            scriptData.Add("devicePlatform", Application.platform);

            AuthenticateWithUsernamePassword(username, password,scriptData, _OnAuthenticationResponse);
        }
        else
        {
            if (_OnAuthenticationResponse != null)
                _OnAuthenticationResponse(authenticateErrorResponse);
        }
	}

    /// <summary>
    /// Wraps the dictionary as GSRequestData for the AuthenticationRequest. The raw reply is
    /// rewrapped from its BaseData as a ServerTimedAuthenticationResponse, so callers get one
    /// response type for success and failure alike.
    /// </summary>
    protected void AuthenticateWithUsernamePassword(string username, string password, Dictionary<string,object> scriptDataDictionary, Action<ServerTimedAuthenticationResponse> _OnAuthenticationResponse)
    {
        if (onlineActivated && GS.Available)
        {
            GSData scriptData = new GSData(scriptDataDictionary);
            GSRequestData gsRequestData = new GSRequestData(scriptData);

            new GameSparks.Api.Requests.AuthenticationRequest().SetUserName(username)
            .SetScriptData(gsRequestData)
            .SetPassword(password)
            .Send((_authenticationResponse) =>
            {
                if (_authenticationResponse.HasErrors && !_authenticationResponse.Errors.ContainsKey("DETAILS"))
                {
                }

                // Built from the reply's base data, so any error data is passed along inside the
                // wrapped response.
                ServerTimedAuthenticationResponse newResponse = new ServerTimedAuthenticationResponse(_authenticationResponse.BaseData);

                if (_OnAuthenticationResponse != null)
                    _OnAuthenticationResponse(newResponse);
            });
        }
        else
        {
            _OnAuthenticationResponse(authenticateErrorResponse);
        }
    }


    /// <summary>
    /// Needs both a Facebook login and a current access token. If either is missing, or the gate
    /// fails, the callback gets authenticateErrorResponse without any request.
    /// </summary>
    public void GameSparksFacebookLogin( System.Action<ServerTimedAuthenticationResponse> _OnCompleted)
    {
		bool isLoggedIn = FB.IsLoggedIn;
		bool accesTokenAvalable = false;
		accesTokenAvalable = (AccessToken.CurrentAccessToken != null);
		if (isLoggedIn && accesTokenAvalable)
        {
            if (onlineActivated && GS.Available)
            {

                Dictionary<string, object> scriptData = new Dictionary<string, object>();
                // Indexer assignment, unlike Add, would overwrite rather than throw if a key were
                // repeated; the same three device fields go out as in username login.
                scriptData["deviceId"] = GameFSM.Instance.DeviceUniqueIdentifier;
                scriptData["deviceName"] = SystemInfo.deviceName;
                scriptData["devicePlatform"] = Application.platform;
                                

                string token = null;
				token = AccessToken.CurrentAccessToken.TokenString;

                GSRequestData fbScriptData = new GSRequestData(scriptData);

                // SetSwitchIfPossible(true) lets the SDK switch to a player already linked to this
                // Facebook account. SetDoNotLinkToCurrentPlayer(false) permits linking it to the
                // current player.
                new GameSparks.Api.Requests.FacebookConnectRequest().SetSwitchIfPossible(true)
                .SetScriptData(fbScriptData)
                .SetDoNotLinkToCurrentPlayer(false)
                .SetAccessToken(token)
                .Send((_authenticationResponse) =>
                {
                    // Rewrapped the same way as username authentication, so both login paths
                    // return ServerTimedAuthenticationResponse.
                    ServerTimedAuthenticationResponse newResponse = new ServerTimedAuthenticationResponse(_authenticationResponse.BaseData);

                    if (_authenticationResponse.HasErrors)
                    {
                    }
                    if (_OnCompleted != null)
                        _OnCompleted(newResponse);

                });//End Request

            }
            else
            {
                if (_OnCompleted != null)
                    _OnCompleted(authenticateErrorResponse);
            }
        }
        else
        {
            if (!isLoggedIn)
            {

            }
            if (!accesTokenAvalable)
            {

            }
            if (_OnCompleted != null)
                _OnCompleted(authenticateErrorResponse);
        }

    }

    /// <summary>
    /// Not gated on onlineActivated or GS.Available; the disconnect request for system id "FB" is
    /// always sent and its reply always forwarded.
    /// </summary>
    public void GameSparksFacebookDisconnect(Action<SocialDisconnectResponse> _OnCompleted)
	{
        new SocialDisconnectRequest().SetSystemId("FB").Send((_socialDisconnectResponse) => {
            if (_socialDisconnectResponse.HasErrors)
            {
            }
            if (_OnCompleted!= null)
            {
                _OnCompleted(_socialDisconnectResponse);
            }
        });
	}

    /// <summary>
    /// Clears the GameSparksUnity alreadtInitialized flag before disconnecting the SDK.
    /// </summary>
    public void Disconnect()
    {
        if (gameSparksUnity != null)
            gameSparksUnity.alreadtInitialized = false;
		GS.Disconnect ();
	}

	/// <summary>
	/// GS.Reset clears the SDK session rather than only closing the connection.
	/// </summary>
	public void Logout()
	{
        GS.Reset();
    }

    /// <summary>
    /// A null token is treated like being offline: the callback gets pushRegistrationErrorResponse
    /// and no request is sent.
    /// </summary>
    public void InitializePushNotifications(string token, System.Action<PushRegistrationResponse> _onComplete)
    {
        if (onlineActivated && GS.Available && token != null)
        {
            new PushRegistrationRequest().SetPushId(token)
            .Send((_response) =>
            {
                if (_response.HasErrors)
                {
                }
                if (_onComplete != null)
                    _onComplete(_response);
            });
        }
        else
        {
            if (token == null) 
            { }
            if (_onComplete != null)
                _onComplete(pushRegistrationErrorResponse);
        }
    }

    /// <summary>
    /// Init hooks this to GS.GameSparksAuthenticated; it relays the player id string to the static
    /// OnAuthenticated event, doing nothing when no one subscribed.
    /// </summary>
    public void OnGameSparksAuthenticated(string _response)
    {
        if (OnAuthenticated != null)
        {
            OnAuthenticated(_response);
        }
    }

    /// <summary>
    /// Relays GS availability changes to the static OnAvailable event.
    /// </summary>
    public void OnGameSparksAvailable(bool _isAvailable)
    {
        if (OnAvailable != null)
        {
            OnAvailable(_isAvailable);
        }
    }

    /// <summary>
    /// Sends a raw GSRequest rather than a typed one, so the event key, chosen at run time, goes in
    /// as a plain field. The callback receives a bool instead of the reply.
    /// </summary>
    public void UpdateLeaderboardScore(int _score1, int _score2, string _requestKey, Action<bool> _OnCompleted)
    {
        if (onlineActivated && GS.Available)
        {
            Dictionary<string, object> eventData = new Dictionary<string, object>();
            // The key is mapped through GetQuarantineKeyIfRequired before it is put in the
            // request.
            _requestKey = GetQuarantineKeyIfRequired(_requestKey);
            // The "@class" field names the request type for the server, which lets a hand-built
            // dictionary act as a LogEventRequest.
            eventData.Add("@class", ".LogEventRequest");
            eventData.Add("eventKey", _requestKey);
            eventData.Add("SCORE1", _score1);
            eventData.Add("SCORE2", _score2);
            GSRequest request = new GSRequest(eventData);
            request.SetCallback((response) =>
            {
                // Success is judged only by the absence of an "error" object in the raw response,
                // so the callback gets true exactly when none is present.
                GSData responseGsData = ((GSData)response).GetGSData("error");
                if (responseGsData != null)
                {
                    //There were errors in the request
                }
                if (_OnCompleted != null)
                    _OnCompleted(responseGsData == null);
            });
            GS.Send(request);
        }
        else
        {
            // Offline yields false, the same value a failed server reply produces.
            if (_OnCompleted != null)
                _OnCompleted(false);
        }
    }

    /// <summary>
    /// Same as UpdateLeaderboardScore plus a COUNTRY field. Here the key mapping runs before the
    /// gate, so it happens even when nothing is sent.
    /// </summary>
    public void UpdateLeaderboardLocalScore(int _score1, int _score2, string _country, string _requestKey, Action<bool> _OnCompleted)
    {
        _requestKey = GetQuarantineKeyIfRequired(_requestKey);
        if (onlineActivated && GS.Available)
        {
            Dictionary<string, object> eventData = new Dictionary<string, object>();
            eventData.Add("@class", ".LogEventRequest");
            eventData.Add("eventKey", _requestKey);
            eventData.Add("SCORE1", _score1);
            eventData.Add("SCORE2", _score2);
            eventData.Add("COUNTRY", _country);
            GSRequest request = new GSRequest(eventData);
            request.SetCallback((response) =>
            {
                GSData responseGsData = ((GSData)response).GetGSData("error");
                if (responseGsData != null)
                {
                    //There were errors in the request
                }
                if (_OnCompleted != null)
                    _OnCompleted(responseGsData == null);
            });
            GS.Send(request);
        }
        else
        {
            if (_OnCompleted != null)
                _OnCompleted(false);
        }
    }

    /// <summary>
    /// The leaderboard id is mapped through GetQuarantineKeyIfRequired before the gate, then sent
    /// with the target player id. The caller gets the raw reply, or logEventErrorResponse when
    /// offline.
    /// </summary>
    public void DeleteEntryFromLeaderboard(string _targetPlayerId, string _leaderboardId, Action<LogEventResponse> _onCompleted)
    {
        _leaderboardId = GetQuarantineKeyIfRequired(_leaderboardId);
        if (onlineActivated && GS.Available)
        {
            new LogEventRequest_DELETE_LEADERBOARD_ENTRY().Set_targetPlayerId(_targetPlayerId)
                .Set_leaderboardId(_leaderboardId)
                .Send((_response) =>
                {
                    if (_response.HasErrors)
                    {
                    }
                    if (_onCompleted != null)
                        _onCompleted(_response);
                });
        }
        else
        {
            if (_onCompleted != null)
                _onCompleted(logEventErrorResponse);
        }
    }
    /// <summary>
    /// The callback gets null on three paths: offline, a server error, or GetPlayers returning
    /// null. Callers must treat null as "no result" rather than as an empty list.
    /// </summary>
    public void MatchmakingRetrievePlayerByDifficulty(string _eventId, int _matchmakingValue, int _playerFame, int _numResults, bool filterOnlinePlayers, bool _useShield, Action<List<LeaderboardPlayerInfo>> _onFinished)
    {
        // The mapped id is used both for the request and for GetPlayers, so both see the same
        // leaderboard code.
        _eventId = GetQuarantineKeyIfRequired(_eventId);
        if (onlineActivated && GS.Available)
        {
            // The request takes the shield flag as a number: true is sent as 1, false as 0.
            long _shieldValue = _useShield ? 1 : 0;
            new LogEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST().Set_lbShortCode(_eventId).Set_numResults(_numResults)
            .Set_matchmakingPower(_matchmakingValue)
            .Set_playerFame(_playerFame)
            .Set_useShield(_shieldValue)
            .Send((_response) =>
            {
                List<LeaderboardPlayerInfo> _leaderboardPlayerInfoList = null;
                if (_response.HasErrors)
                {
                }
                else
                {
                    _leaderboardPlayerInfoList = LeaderboardPlayerInfo.GetPlayers(_eventId, _response);
                    if (filterOnlinePlayers && _leaderboardPlayerInfoList != null)
                    {
                        // When filterOnlinePlayers is set, players flagged online are dropped. For
                        // example, 5 results with 2 online leave 3 entries.
                        _leaderboardPlayerInfoList.RemoveAll((x)=> x.isOnline == true);
                    }
                }
                if (_onFinished != null)
                    _onFinished(_leaderboardPlayerInfoList);
            });
        }
        else
        {
            if(_onFinished != null)
                _onFinished(null);
        }
    }

    /// <summary>
    /// Sends the defender id in an ADD_BRIEF_SHIELD event and forwards the raw reply, or
    /// logEventErrorResponse when offline.
    /// </summary>
    public void AddBriefShield(string _defenderId, Action<LogEventResponse> _onComplete)
    {
        if (onlineActivated && GS.Available)
        {
            new LogEventRequest_ADD_BRIEF_SHIELD()
            .Set_defenderId(_defenderId)
            .Send((_response) =>
            {
                if (_response.HasErrors)
                {
                }
                if (_onComplete != null)
                    _onComplete(_response);
            });
        }
        else
        {
            if (_onComplete != null)
                _onComplete(logEventErrorResponse);
        }
    }

    /// <summary>
    /// Hours are sent as the float's ToString text rather than as a number. For example, 2.5f is
    /// sent as the text form of 2.5.
    /// </summary>
    public void SubtractShield(string _targetPlayerId, float _hours, Action<LogEventResponse> _onComplete)
    {

        if (onlineActivated && GS.Available)
        {
            new LogEventRequest_SUBTRACT_SHIELD()
            .Set_hours(_hours.ToString())
            .Set_targetPlayerId(_targetPlayerId)
            .Send((_response) =>
            {
                if (_response.HasErrors)
                {
                }
                if (_onComplete != null)
                    _onComplete(_response);
            });
        }
        else
        {
            if (_onComplete != null)
                _onComplete(logEventErrorResponse);
        }
    }

    /// <summary>
    /// Reads the shield multiplier from the snapshot's base match. It stays 1 unless LoadBaseMatch
    /// yields a MultiplayerEvent, and it is then passed to SaveMatchResult.
    /// </summary>
    public void UploadMatchResult(string _ongoingMatchId, MatchResultSummary _summary, MatchResult matchResult, Action<LogEventResponse> _onCompleted)
    {
        if (onlineActivated && GS.Available)
        {

            float _shieldMultiplier = 1;
            // matchResult and its matchSnapshot are dereferenced here, so both must be non-null
            // once the gate passes.
            MultiplayerEvent multiEvent = matchResult.matchSnapshot.LoadBaseMatch<MultiplayerEvent>();
            if (multiEvent != null)
            {
                _shieldMultiplier = multiEvent.shieldMultiplier;
            }
            SaveMatchResult(_ongoingMatchId, _summary, _shieldMultiplier, _onCompleted);
        }
        else
        {
            if (_onCompleted != null)
                _onCompleted(logEventErrorResponse);
        }
    }

    /// <summary>
    /// Copies the summary into one SAVE_MATCH_RESULT event. It is called only from
    /// UploadMatchResult after the gate, so it does not check the gate itself.
    /// </summary>
    private void SaveMatchResult(string ongoingMatchId, MatchResultSummary summary, float shieldMultiplier, Action<LogEventResponse> callback)
    {

        LogEventRequest_SAVE_MATCH_RESULT getter = new LogEventRequest_SAVE_MATCH_RESULT();

        getter.Set_attackerId(summary.attacker.playerId);
        // Most numeric fields go out as ToString text, while player power, combat power mean,
        // revenge flag, ids and versions are passed as they stand.
        getter.Set_attackerCityLevel(summary.attacker.cityLevel.ToString());
        getter.Set_attackerFame(summary.attacker.fame.ToString());
        getter.Set_attackerMetalevel(summary.attacker.metalevel.ToString());
        getter.Set_attackerName(summary.attacker.name);
        getter.Set_attackerRemainingLifePercentage(summary.attacker.remainingLifePercentage.ToString());
        getter.Set_attackerTotalPower(summary.attacker.totalPower.ToString());
        getter.Set_attackerPlayerPower(summary.attacker.playerPower);
        getter.Set_attackerCombatPowerMean(summary.attacker.combatPowerMean);

        getter.Set_defenderId(summary.defender.playerId);
        getter.Set_defenderCityLevel(summary.defender.cityLevel.ToString());
        getter.Set_defenderFame(summary.defender.fame.ToString());
        getter.Set_defenderMetalevel(summary.defender.metalevel.ToString());
        getter.Set_defenderName(summary.defender.name);
        getter.Set_defenderRemainingLifePercentage(summary.defender.remainingLifePercentage.ToString());
        getter.Set_defenderTotalPower(summary.defender.totalPower.ToString());
        getter.Set_defenderPlayerPower(summary.defender.playerPower);
        getter.Set_defenderCombatPowerMean(summary.defender.combatPowerMean);

        getter.Set_revengeTaken(summary.revengeTaken);
        // The bool is sent as 1 or 0.
        getter.Set_rewardClaimed(summary.rewardClaimed ? 1 : 0);

        getter.Set_uploadId(summary.uploadId);
        getter.Set_eventId(summary.eventId);
        getter.Set_winnerId(summary.winnerId);
        getter.Set_ongoingMatchId(ongoingMatchId);

        getter.Set_gameVersion(summary.gameVersion);
        getter.Set_compatibilityVersion(summary.compatibilityVersion);
        // The multiplier is 1 when the match was not a MultiplayerEvent.
        getter.Set_shieldTimeMultiplier(shieldMultiplier.ToString());
        getter.Set_matchSnapshotId(summary.matchSnapshotId.ToString());

        getter.Set_matchDifficulty(summary.difficulty.ToString());
        getter.Set_attackerFameDiff(summary.attackerFameDiff);

        getter.Send((response) =>
        {
            // Season data is processed only from error-free replies, and this happens before the
            // caller's callback runs. The callback fires on both success and failure.
            if (!response.HasErrors)
            {
                ProcessSeasonResponse(response);
            }
            if (callback != null)
            {
                callback(response);
            }
        });
    }

    /// <summary>
    /// Not gated on onlineActivated or GS.Available. It reuses the season processing of
    /// SaveMatchResult and reports true exactly when the reply has no errors.
    /// </summary>
    public void CheckSeasonEnd(Action<bool> callback)
    {
        LogEventRequest_CHECK_SEASON_END getter = new LogEventRequest_CHECK_SEASON_END();
        
        getter.Send((response) =>
        {
            if (!response.HasErrors)
            {
                ProcessSeasonResponse(response);
            }
            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });
    }
        
}
