using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

/// <summary>
/// The game's entry point to the online service. Wraps the GameSparksManager on the same object
/// and adds the session state: online switch, login type, internet checks, maintenance mode and
/// the save-conflict windows.
/// </summary>
public class FENLAREXOnlineManager : MonoBehaviour
{
    #region Constants
    /// <summary>
    /// Snapshots asked for at once by the recovery tool.
    /// </summary>
    private const int RECOVERY_ENTRY_COUNT = 50;
    #endregion

    #region Static
    public static FENLAREXOnlineManager Instance;

    /// <summary>
    /// True while a support user plays as (or edits) another player.
    /// </summary>
    public static bool PerformingMaintenance;
    /// <summary>
    /// Lets a maintenance session put the maintained player in maintenance mode on the server.
    /// </summary>
    public static bool MaintenanceWriteEnabled = true;

    public static Action OnInternetConnectionFound;
    public static Action OnInternetConnectionLost;
    #endregion

    public SaveGameConflictWindow conflictWindow;
    public SaveGameSocialConflictWindow socialConflictWindow;
    public InternetConnectionChecker internetConnectionChecker;

    private GameSparksManager gameSparksManager;

    public bool Initialized { get; private set; }
    public LoginTypeEnum LoginType { get; private set; }
    /// <summary>
    /// Name (upper case) or id of the player kept in maintenance.
    /// </summary>
    public string UserMaintenanceID { get; set; }
    /// <summary>
    /// Last time the maintained player was seen, read before the session starts.
    /// </summary>
    public DateTime LastSeenMaintenance { get; set; }

    public bool OnlineActivated
    {
        get { return this.gameSparksManager.onlineActivated; }
        set { this.gameSparksManager.onlineActivated = value; }
    }

    public bool InternetAvailable
    {
        get { return this.internetConnectionChecker.InternetAvailable; }
    }

    /// <summary>
    /// The id the player signs in with: the platform account when signed in, else this device.
    /// </summary>
    public string UniqueIdentifier
    {
        get
        {
            if (Social.localUser.authenticated && !string.IsNullOrEmpty(Social.localUser.id))
            {
                return Social.localUser.id;
            }
            return SystemInfo.deviceUniqueIdentifier;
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

        this.gameSparksManager = this.GetComponent<GameSparksManager>();
        if (this.gameSparksManager == null)
        {
            this.gameSparksManager = this.gameObject.AddComponent<GameSparksManager>();
        }
        if (this.internetConnectionChecker == null)
        {
            this.internetConnectionChecker = this.GetComponent<InternetConnectionChecker>();
            if (this.internetConnectionChecker == null)
            {
                this.internetConnectionChecker = this.gameObject.AddComponent<InternetConnectionChecker>();
            }
        }

        InternetConnectionChecker.OnInternetConnectionFound += this.InternetConnectionFound;
        InternetConnectionChecker.OnInternetConnectionLost += this.InternetConnectionLost;
    }

    private void OnDestroy()
    {
        if (Instance != this)
        {
            return;
        }
        InternetConnectionChecker.OnInternetConnectionFound -= this.InternetConnectionFound;
        InternetConnectionChecker.OnInternetConnectionLost -= this.InternetConnectionLost;
        Instance = null;
    }

    private void InternetConnectionFound()
    {
        if (OnInternetConnectionFound != null)
        {
            OnInternetConnectionFound();
        }
    }

    private void InternetConnectionLost()
    {
        if (OnInternetConnectionLost != null)
        {
            OnInternetConnectionLost();
        }
    }
    #endregion

    #region Session
    /// <summary>
    /// Starts the service; the callback tells whether the service platform could be started.
    /// Availability comes later (IsAvailable).
    /// </summary>
    public void Init(Action<bool> _onFinished)
    {
        this.gameSparksManager.Init();
        this.Initialized = this.gameSparksManager.gameSparksUnity != null;
        if (_onFinished != null)
        {
            _onFinished(this.Initialized);
        }
    }

    public bool IsAvailable()
    {
        return this.OnlineActivated && this.Initialized && this.gameSparksManager.IsAvailable;
    }

    /// <summary>
    /// Online, available and signed in.
    /// </summary>
    public bool IsReady()
    {
        return this.IsAvailable() && this.gameSparksManager.IsLogged;
    }

    public bool IsUserLoggedIn()
    {
        return this.IsReady();
    }

    /// <summary>
    /// War settings of the clan war loaded by the ClanWarsManager, or null.
    /// </summary>
    public ClanWarDetails.ExtraData GetCurrentClanWarDetails()
    {
        if (ClanWarsManager.Instance == null || ClanWarsManager.Instance.Details == null)
        {
            return null;
        }
        return ClanWarsManager.Instance.Details.extraData;
    }

    public void Disconnect()
    {
        this.gameSparksManager.Disconnect();
        this.Initialized = false;
        this.LoginType = LoginTypeEnum.None;
    }
    #endregion

    #region Authentication
    /// <summary>
    /// Signs in with this device's identifier (or the given one), registering the account on the
    /// first sign-in. The callback gets: success, user switched (another account than the saved
    /// one), new user, user id, and whether the saved game has to be checked against the server.
    /// </summary>
    public void AuthenticateWithDevice(Action<bool, bool, bool, string, bool> _onFinished, string _identifier = null)
    {
        string identifier = string.IsNullOrEmpty(_identifier) ? this.UniqueIdentifier : _identifier;
        string password = identifier + GameFSM.Instance.gamePWD;

        this.gameSparksManager.AuthenticateWithUsernamePassword(identifier, password, (ServerTimedAuthenticationResponse _response) =>
        {
            if (!_response.HasErrors)
            {
                this.OnAuthenticated(_response, LoginTypeEnum.Device, false, _onFinished);
                return;
            }

            // An unknown user is registered with the same credentials and signed in again.
            if (_response.Errors != null && _response.Errors.GetString("DETAILS") == "UNRECOGNISED")
            {
                this.gameSparksManager.Register(identifier, SystemInfo.deviceName, password, new GSRequestData(), (RegistrationResponse _registration) =>
                {
                    if (_registration.HasErrors)
                    {
                        this.OnAuthenticationFailed(_onFinished);
                        return;
                    }
                    this.gameSparksManager.AuthenticateWithUsernamePassword(identifier, password, (ServerTimedAuthenticationResponse _secondResponse) =>
                    {
                        if (_secondResponse.HasErrors)
                        {
                            this.OnAuthenticationFailed(_onFinished);
                        }
                        else
                        {
                            this.OnAuthenticated(_secondResponse, LoginTypeEnum.Device, true, _onFinished);
                        }
                    });
                });
                return;
            }

            this.OnAuthenticationFailed(_onFinished);
        });
    }

    /// <summary>
    /// Signs in with the Facebook session; same callback as AuthenticateWithDevice.
    /// </summary>
    public void AuthenticateWithFacebook(Action<bool, bool, bool, string, bool> _onFinished)
    {
        this.gameSparksManager.GameSparksFacebookLogin((ServerTimedAuthenticationResponse _response) =>
        {
            if (_response.HasErrors)
            {
                this.OnAuthenticationFailed(_onFinished);
            }
            else
            {
                bool newPlayer = _response.BaseData != null && (_response.BaseData.GetBoolean("newPlayer") ?? false);
                this.OnAuthenticated(_response, LoginTypeEnum.Facebook, newPlayer, _onFinished);
            }
        });
    }

    public void AuthenticateAsAdmin(string _user, string _password, Action<ServerTimedAuthenticationResponse> _onFinished)
    {
        this.gameSparksManager.AuthenticateAsAdmin(_user, _password, (ServerTimedAuthenticationResponse _response) =>
        {
            if (!_response.HasErrors)
            {
                this.LoginType = LoginTypeEnum.UserPass;
                this.SetServerTime(_response);
            }
            if (_onFinished != null)
            {
                _onFinished(_response);
            }
        });
    }

    private void OnAuthenticated(ServerTimedAuthenticationResponse _response, LoginTypeEnum _loginType, bool _newUser, Action<bool, bool, bool, string, bool> _onFinished)
    {
        this.LoginType = _loginType;
        this.SetServerTime(_response);

        string userId = _response.UserId;
        string savedUserId = GameFSM.userSaveGame != null ? GameFSM.userSaveGame.GetUserInfo().GetUserId(false) : null;
        bool userSwitched = !string.IsNullOrEmpty(savedUserId) && savedUserId != userId;
        bool forceDataCheck = _response.ScriptData != null && (_response.ScriptData.GetBoolean("forceDataCheck") ?? false);

        if (_onFinished != null)
        {
            _onFinished(true, userSwitched, _newUser, userId, forceDataCheck);
        }
    }

    private void OnAuthenticationFailed(Action<bool, bool, bool, string, bool> _onFinished)
    {
        if (_onFinished != null)
        {
            _onFinished(false, false, false, null, false);
        }
    }

    /// <summary>
    /// The sign-in answer carries the server clock ("serverTime", ms since the Unix epoch), which
    /// TimeManager starts from.
    /// </summary>
    private void SetServerTime(ServerTimedAuthenticationResponse _response)
    {
        long? serverTime = _response.ScriptData != null ? _response.ScriptData.GetLong("serverTime") : null;
        if (serverTime.HasValue && GameFSM.liveData != null)
        {
            GameFSM.liveData.authenticateUTC = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(serverTime.Value);
            GameFSM.liveData.serverTimeSet = true;
        }
    }

    /// <summary>
    /// Compares this device with the one that last saved the player's info (its device name,
    /// which the identifier is built from). The callback gets: the account is used on several
    /// devices, the device changed since the last save, success.
    /// </summary>
    public void RegisterUserDevice(string _deviceIdentifier, Action<bool, bool, bool> _onFinished)
    {
        if (!this.IsReady())
        {
            if (_onFinished != null)
            {
                _onFinished(false, false, false);
            }
            return;
        }

        this.gameSparksManager.DownloadUserInfo((UserInfo _onlineUserInfo, bool _success) =>
        {
            string onlineDevice = _onlineUserInfo != null ? _onlineUserInfo.GetDeviceName() : null;
            bool hasDeviceChanged = !string.IsNullOrEmpty(onlineDevice) && !_deviceIdentifier.Contains(onlineDevice);
            if (_onFinished != null)
            {
                // A player without saved info yet (new account) registers fine on this device.
                _onFinished(hasDeviceChanged, hasDeviceChanged, true);
            }
        }, null);
    }

    public void InitializePushNotifications(string _token, Action<PushRegistrationResponse> _onComplete)
    {
        this.gameSparksManager.InitializePushNotifications(_token, _onComplete);
    }
    #endregion

    #region Save games and files
    public void DownloadUserInfo(Action<UserInfo, bool> _onFinished, string _playerId = null)
    {
        this.gameSparksManager.DownloadUserInfo(_onFinished, _playerId);
    }

    public void DownloadSaveGameByUploadId(string _uploadId, Action<GetUploadedResponse, byte[]> _onFinished)
    {
        this.gameSparksManager.DownloadFileRequest(_uploadId, _onFinished);
    }

    /// <summary>
    /// Downloads an uploaded file and reads it as T; a file that cannot be read reports the
    /// download error response and a null object.
    /// </summary>
    public void DownloadFile<T>(string _uploadId, Action<GetUploadedResponse, T> _onFinished, ConversionMode _conversionMode) where T : class
    {
        this.gameSparksManager.DownloadFileRequest(_uploadId, (GetUploadedResponse _response, byte[] _bytes) =>
        {
            T result = null;
            GetUploadedResponse response = _response;
            if (!_response.HasErrors)
            {
                bool success = false;
                if (_bytes != null)
                {
                    result = FENLAREXSerializator<T>.TryToDeserialize(_bytes, out success, _conversionMode);
                }
                if (!success || result == null)
                {
                    result = null;
                    response = this.gameSparksManager.getUploadErrorResponse;
                }
            }
            if (_onFinished != null)
            {
                _onFinished(response, result);
            }
        });
    }

    public void DeleteFile(string _uploadId)
    {
        this.gameSparksManager.DeleteFile(_uploadId, null);
    }

    /// <summary>
    /// Reads the maintained player's game data and info (admin session only).
    /// </summary>
    public void AdminGetGameData(string _playerId, Action<GameData, UserInfo, bool> _onFinished)
    {
        if (!this.IsReady())
        {
            _onFinished(null, null, false);
            return;
        }

        new LogEventRequest_ADMIN_GET_GAME_DATA().Set_playerID(_playerId).Send((LogEventResponse _response) =>
        {
            if (_response.HasErrors)
            {
                _onFinished(null, null, false);
                return;
            }
            this.gameSparksManager.DownloadUserInfo((UserInfo _userInfo, bool _success) =>
            {
                if (!_success || string.IsNullOrEmpty(_userInfo.gameDataUploadId))
                {
                    _onFinished(null, null, false);
                    return;
                }
                SaveGameManager.Instance.DownloadByUploadId<GameData>(_userInfo.gameDataUploadId, (GameData _gameData, bool _dataSuccess) =>
                {
                    _onFinished(_gameData, _userInfo, _dataSuccess);
                });
            }, _playerId);
        });
    }

    public void OpenCloudDataCheckWindow(UserInfo _onlineUserInfo, Action<bool> _onFinished)
    {
        this.conflictWindow.Open(_onFinished, _onlineUserInfo);
    }

    public void OpenSocialDataCheckWindow(UserInfo _onlineUserInfo, Action<bool> _onFinished)
    {
        this.socialConflictWindow.Open(_onFinished, _onlineUserInfo);
    }
    #endregion

    #region Server data
    public void GetServerTime(Action<DateTime?> _onFinished)
    {
        this.gameSparksManager.GetServerTime(_onFinished);
    }

    public void GetProperties<T>(string _propertyShortCode, Action<T, GetPropertyResponse> _onFinished) where T : new()
    {
        this.gameSparksManager.GetProperties<T>(_propertyShortCode, _onFinished);
    }

    public void GetCollection<T>(string _collectionName, Action<LogEventResponse, T[]> _onFinished) where T : CollectionEntry, new()
    {
        this.gameSparksManager.GetCollection<T>(_collectionName, _onFinished);
    }

    public void GetCollectionEntry<T>(string _collectionName, string _entryId, Action<LogEventResponse, T> _onFinished) where T : CollectionEntry, new()
    {
        this.gameSparksManager.GetCollectionEntry<T>(_collectionName, _entryId, _onFinished);
    }

    public void GetMyCollectionEntry(string _collectionName, Action<Dictionary<string, object>, bool> _onFinished)
    {
        this.gameSparksManager.GetMyCollectionEntry(_collectionName, _onFinished);
    }

    public void GetActiveSinglePlayerAndSeasonEvents<T>(string _collectionName, string[] _completedEventsIds, Action<LogEventResponse, T[]> _onFinished) where T : CollectionEntry, new()
    {
        this.gameSparksManager.GetActiveSinglePlayerAndSeasonEvents<T>(_collectionName, _completedEventsIds, _onFinished);
    }

    public void GetActiveEventOffer(OnlineOfferDefinition.TierCategory _tier, Action<LogEventResponse, OnlineOfferDefinition> _onFinished)
    {
        this.gameSparksManager.GetActiveEventOffer(_tier, _onFinished);
    }

    public void GetForceUpdate(Action<UpdateInfo, LogEventResponse> _onFinished)
    {
        this.gameSparksManager.GetForceUpdate(_onFinished);
    }

    public void GetMaintenanceMode(string _playerId, Action<bool, LogEventResponse> _onFinished)
    {
        this.gameSparksManager.GetMaintenanceMode(_playerId, _onFinished);
    }

    public void SetMaintenanceMode(bool _maintenanceMode, bool _resetForceUpdate, string _playerId, Action<LogEventResponse> _onFinished)
    {
        this.gameSparksManager.SetMaintenanceMode(_maintenanceMode, _resetForceUpdate, _playerId, _onFinished);
    }

    /// <summary>
    /// Ban state of a player; a null id asks for the signed-in player.
    /// </summary>
    public void GetUserBanInfo(string _playerId, Action<BanInfo> _onFinished)
    {
        this.gameSparksManager.GetUserBan(_playerId, _onFinished);
    }

    public BanInfo ParseBanInfo(GSData _data)
    {
        return this.gameSparksManager.ParseBanInfo(_data);
    }

    public void GetLastSeen(string _playerId, Action<DateTime, LogEventResponse> _onFinished)
    {
        this.gameSparksManager.GetLastSeen(_playerId, _onFinished);
    }

    public void RetrievePlayerUserName(string _playerId, Action<string, LogEventResponse> _onFinished)
    {
        this.gameSparksManager.RetrievePlayerUserName(_playerId, _onFinished);
    }

    public void DebugSetFameAndPower(int _fame, int _playerPower, Action<bool> _onFinished)
    {
        this.gameSparksManager.DebugSetFameAndPower(_fame, _playerPower, _onFinished);
    }
    #endregion

    #region Messages
    public void SendOnlineMessage(OnlineMessage _message, Action<LogEventResponse> _onFinished)
    {
        this.gameSparksManager.SendOnlineMessage(_message, _onFinished);
    }

    /// <summary>
    /// The player's stored messages of type T (OnlineMessage, OrbDonation or admin changes).
    /// </summary>
    public void GetMessages<T>(Action<List<T>, bool> _onFinished) where T : class
    {
        this.gameSparksManager.GetMessages<T>(_onFinished);
    }

    public void AddOnlineMessageCallback(Action<OnlineMessage> _callback)
    {
        this.gameSparksManager.AddOnlineMessageCallback(_callback);
    }

    public void RemoveOnlineMessageCallback(Action<OnlineMessage> _callback)
    {
        this.gameSparksManager.RemoveOnlineMessageCallback(_callback);
    }

    public void AddRecievedOrbsCallback(Action<OrbDonation> _callback)
    {
        this.gameSparksManager.AddRecievedOrbsCallback(_callback);
    }

    /// <summary>
    /// Marks a stored message as seen and consumed.
    /// </summary>
    public void ConsumeMessage(string _messageId, Action<bool> _onFinished)
    {
        this.gameSparksManager.SetImportantMessageState(_messageId, 1, 1, 0, 0, null, _onFinished);
    }

    /// <summary>
    /// Marks as seen and consumed the message of the given kind sent at the given time (messages
    /// that arrived live carry no id).
    /// </summary>
    public void ConsumeMessage(long _timestamp, string _messageType, Action<bool> _onFinished)
    {
        this.gameSparksManager.SetImportantMessageState(null, 1, 1, 0, _timestamp, _messageType, _onFinished);
    }

    public void GetRecoveryData(string _playerId, Action<List<OnlineMessageRecoveryData>, bool> _onFinished)
    {
        this.gameSparksManager.GetRecoveryData(_playerId, RECOVERY_ENTRY_COUNT, 0, _onFinished);
    }

    public void SendRecoverySnapshot(string _playerId, string _base64, int _level, int _fame, int _prestige, int _power, int _progress, int _cityLevel, long _timestamp, Action<bool> _onFinished)
    {
        this.gameSparksManager.SendRecoverySnapshot(_playerId, _base64, _level, _fame, _prestige, _power, _progress, _cityLevel, _timestamp, _onFinished);
    }
    #endregion

    #region Multiplayer
    public void MatchmakingRetrievePlayerByDifficulty(string _eventId, int _matchmakingValue, int _playerFame, int _numResults, bool _filterOnlinePlayers, bool _useShield, Action<List<LeaderboardPlayerInfo>> _onFinished)
    {
        this.gameSparksManager.MatchmakingRetrievePlayerByDifficulty(_eventId, _matchmakingValue, _playerFame, _numResults, _filterOnlinePlayers, _useShield, _onFinished);
    }

    /// <summary>
    /// Posts the player's two scores of the event to its matchmaking leaderboard.
    /// </summary>
    public void UpdateLeaderboardScore(MultiplayerEvent _multiplayerEvent, MultiplayerEvent.LeaderboardUptdateTrigger _trigger)
    {
        string leaderboard = _multiplayerEvent.matchmakingLeaderboard.leaderboardName;
        int score1 = _multiplayerEvent.GetScore1(leaderboard);
        int score2 = _multiplayerEvent.GetScore2(leaderboard);
        this.gameSparksManager.UpdateLeaderboardScore(score1, score2, leaderboard, null);
    }

    public void AddBriefShield(string _defenderId, Action<LogEventResponse> _onFinished)
    {
        this.gameSparksManager.AddBriefShield(_defenderId, _onFinished);
    }

    /// <summary>
    /// A null target and negative hours ask the server to check the player's own shield.
    /// </summary>
    public void SubtractShield(string _targetPlayerId, float _hours, Action<LogEventResponse> _onFinished)
    {
        this.gameSparksManager.SubtractShield(_targetPlayerId, _hours, _onFinished);
    }
    #endregion

    #region Clans
    /// <summary>
    /// The player's clan; the last clan event seen lets the server answer that Clan.Current is
    /// still up to date.
    /// </summary>
    public void GetMyClan(Action<Clan, bool> _onFinished)
    {
        long lastEventSeen = Clan.Current != null ? Clan.Current.lastEvent : 0;
        this.gameSparksManager.GetMyClan(lastEventSeen, _onFinished);
    }

    public void JoinClan(string _teamId, Action<bool, string> _onFinished)
    {
        this.gameSparksManager.JoinClan(_teamId, _onFinished);
    }

    public void LeaveClan(string _teamId, Action<bool> _onFinished)
    {
        this.gameSparksManager.LeaveClan(_teamId, _onFinished);
    }

    public void ClanWarsGetDetails(string _teamId, long _lastEventSeen, Action<ClanWarDetails, bool, bool> _onFinished)
    {
        this.gameSparksManager.ClanWarsGetDetails(_teamId, _lastEventSeen, _onFinished);
    }

    public void ClanWarsFindEnemyPlayers(string _teamId, int _playerPower, int _maxPowerDelta, Action<List<ClanWarDetails.WarPlayer>, bool> _onFinished)
    {
        this.gameSparksManager.ClanWarsFindEnemyPlayers(_teamId, _playerPower, _maxPowerDelta, _onFinished);
    }

    /// <summary>
    /// Posts an arena attack without rewards; the callback gets the arena score, the next attack
    /// time, whether the points were clamped, and success.
    /// </summary>
    public void ClanWarsPostAttackResult(string _teamId, int _points, int _arenaIndex, Action<int, DateTime, bool, bool> _onFinished)
    {
        this.gameSparksManager.SendArenaAttackResult(_teamId, _points, _arenaIndex, 0, 0, 0, _onFinished);
    }
    #endregion
}
