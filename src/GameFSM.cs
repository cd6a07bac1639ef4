using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using GooglePlayGames;
using DG.Tweening;
using Facebook.Unity;
using UnityEngine.UI;
using UnityEngine.Networking;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using GameSparks.Core;
using ZipUtils;
using Reborn.TaskManaging;
#if UNITY_ANDROID
using UniAndroidPermissionPlugin;
#endif


public class GameFSM : MonoBehaviour
{
    public  static readonly int INITIAL_ARMORY_CAPACITY = 5;
    public  static readonly int INITIAL_CONSUMABLES_CAPACITY = 5;
    private static readonly int MAX_LOAD_RETRIES = 3;
    private static readonly int MAX_INITIALIZATION_STEPS = 5;
    private static readonly string SPLASH_TRANSITION = "SplashToGameTransition";
    private static readonly string CLOUDS_TRANSITION = "CloudsTransition";
    private static readonly string MULTIPLAYER_TRANSITION = "OnlineCombatTransition";
    private static readonly ulong MIN_DISK_SPACE = 75 * 1000000;
    private static GameFSM instance;
    public static GameFSM Instance
    {
        get { return GameFSM.instance; }
        set { GameFSM.instance = value; }
    }
    public string gameVersion;
    public string gamePWD;
    public static string adminId = null;
    public static bool initFailed = false;
    public static bool initSuccess = false;
    public static string initFailedMessage = string.Empty;
    private static bool requireSaveAfterInit = false;
    public static LiveData liveData = new LiveData();
    public static bool useScrambledData = true;
    public static UserLocalData userSaveGame;
    public static GameData gameData;
    public int compatibilityVersion;
    public int clanWarsCompatVersion = 8;
    public int hardCoinRewardWhenChangeDefenseTeam = 5;
    [Header("SKIP SECTION")]
    public bool skipSaveGameSynchronize;
    public bool isSpectator;
    public string spectatorBanner;
    public static TutorialHelper tutorialHelper;
    public static DialogManager dialogManager;
    public PrefabForInstantiate prefabs;
    public UploadIntervals uploadIntervals;
    public float downloadInterval;
    public bool enableTutorial = true;
    public bool enableSaveGame = true;
    public ConversionMode writeMode = ConversionMode.CompressedAndEncrypted;
    public List<string> scenesToInitializeOnline = new List<string>();
    public List<string> scenesToInitializeOnlineAsMaintenance = new List<string>();
    public List<string> scenesToAvoidAutomaticInitialization = new List<string>();
    public bool logLootTablesResults;
    public bool enableDebugPanel;
    public bool enableFacebookLogin;
    public bool requireOnlineFirstExecution;
    public AndroidAskForPermissionsState androidAskForPermissionsState;
    public LocalInitState localInitState;
    public OnlineInitState onlineInitState;
    public OnlineInitForMaintenanceState onlineInitForMaintenanceState;
    public CheckCanPlayState checkCanPlayState;
    public DownloadContentState downloadContentState;
    public GraphicsConfigurationState graphicsConfigurationState;
    public FinalInitCallBeforePlayingState finalInitGameState;
    public GameGoToBackgroundState goToBackgroundState;
    public DeveloperSceneState developerSceneState;
    public LoadingState loadingState;
    public CityState cityState;
    public CombatState combatState;
    public MapState mapState;
    public ClanWarsState clanWarsState;
    public RestartState restartState;
    public MultiplayerCombatHandshakeState multiplayerCombatHandshakeState;
    protected UnityEngine.Coroutine loadAllCoroutine;
    protected UnityEngine.Coroutine loadUserInfoCoroutine;
    private Tutorial currentStateTutorial;
    private SaveGameManager saveGameManager;
    private GameFsmInitBoostrap currentInitBoostrapState;
    private FSM.FSMState lastEnteredState;
    private int initializationStep;
    private DateTime? dateTimeToSkipInitialization;
    private bool isMultideviceMode;
    private bool hasDeviceChanged;
    private int initCount;
    private bool skipInitializationAfterBackground;
    private string m_deviceIdentifier;
    public bool EnableSaveGame
    {
        get { return this.enableSaveGame; }
        set
        {
            this.enableSaveGame = value;
            if (this.enableSaveGame)
            {
                this.saveGameManager.Activate();
            }
            else
            {
                this.saveGameManager.Deactivate();
            }
        }
    }
    public FSM fsm { get; private set; }
    public bool InitBoostrapRunning { get; private set; }
    public bool FirstExecution { get; set; }
    public bool JustOpened { get; private set; }
    public HelpShiftManager HelpShiftProperty { get; private set; }
    public bool IsExitting { get; private set; }
    public bool IsInitializationDone { get; private set; }

    public string DeviceUniqueIdentifier
    {
        get { return SystemInfo.deviceUniqueIdentifier; }
    }
    public string DeviceIdentifier
    {
        get
        {
            if (string.IsNullOrEmpty(m_deviceIdentifier))
            {
                m_deviceIdentifier = string.Format("{0}_{1}_{2}_{3}", Application.platform,
                                                                      SystemInfo.deviceName,
                                                                      SystemInfo.deviceModel,
                                                                      SystemInfo.graphicsDeviceName);
            }
            return m_deviceIdentifier;
        }
    }
    public GameVars GameVars { get; private set; }

    public bool MultiDeviceMode 
    {
        get { return this.isMultideviceMode; }
        set
        {
            this.isMultideviceMode = value;
            this.saveGameManager.RefreshSaveThreshold();
        }
    }

    public bool HasDeviceChanged
    {
        get { return this.hasDeviceChanged; }
        set { this.hasDeviceChanged = value; }
    }

    public int InitCount
    {
        get { return this.initCount; }
        set { this.initCount = value; }
    }

    private static bool RequireSaveAfterInit
    {
        get { return GameFSM.requireSaveAfterInit; }
        set { GameFSM.requireSaveAfterInit = value; }
    }

    public static OnlineTaskManagerData TaskSaveGame
    {
        get { return GameFSM.gameData.taskSaveGame; }
        set { GameFSM.gameData.taskSaveGame = value; }
    }

    public static event OnInitializeHandler SceneInitialized;
    public static event Action SceneExit;
    public static event Action<float> OnInitializationProgressChange;
    public static event Action OnOnlineInitialized;
    public static event Action OnLoginStarts;
    private void Awake()
    {
        if (GameFSM.instance != null)
        {
            GameObject.Destroy(this.gameObject);
            return;
        }

        GameFSM.instance = this;

        Application.targetFrameRate = 60;
        if (!Debug.isDebugBuild)
        {
            Application.targetFrameRate = 60;
            this.enableSaveGame = true;
            this.enableTutorial = true;
            this.enableDebugPanel = false;
            this.writeMode = ConversionMode.CompressedAndEncrypted;
        }
        if (DeveloperMenu.DeveloperMenuEnabled)
        {
            this.enableSaveGame = DeveloperMenu.SaveGameEnabled;
            this.enableTutorial = DeveloperMenu.TutorialEnabled;
            this.enableDebugPanel = true;
        }
        this.saveGameManager = this.GetComponent<SaveGameManager>();
        this.saveGameManager.Initialize(writeMode);
        if (this.enableSaveGame)
        {
            this.saveGameManager.Activate();
        }
        else
        {
            this.saveGameManager.Deactivate();
        }
        this.fsm = FSM.CreateFSM(this);
        this.fsm.AddFSMState(
            this.androidAskForPermissionsState,
            this.localInitState,
            this.onlineInitState,
            this.onlineInitForMaintenanceState,
            this.checkCanPlayState,
            this.downloadContentState,
            this.graphicsConfigurationState,
            this.finalInitGameState,
            this.goToBackgroundState,
            this.developerSceneState,
            this.multiplayerCombatHandshakeState,
            this.cityState,
            this.mapState,
            this.clanWarsState,
            this.loadingState,
            this.combatState,
            this.restartState
        );
        DontDestroyOnLoad(this.gameObject);
        tutorialHelper = new TutorialHelper();
        dialogManager = new DialogManager();
        this.prefabs.InstantiatePrefabs(this);
        this.HelpShiftProperty = GetComponent<HelpShiftManager>();
        this.GameVars = new GameVars();

        if (!scenesToAvoidAutomaticInitialization.Contains(SceneManager.GetActiveScene().name))
        {
            this.CompleteInitBoostrap();
        }
    }

    private void OnEnable()
    {
        ScriptMessage_BANNED_MESSAGE.Listener += this.PlayerBannedMessageListener;
        InternetConnectionChecker.OnInternetConnectionFound += InternetConnectionChecker_OnInternetConnectionFound;
    }

    private void OnDisable()
    {
        ScriptMessage_BANNED_MESSAGE.Listener -= this.PlayerBannedMessageListener;
        InternetConnectionChecker.OnInternetConnectionFound -= InternetConnectionChecker_OnInternetConnectionFound;
    }

    private void OnDestroy()
    {
    }

    private void OnApplicationPause(bool _pauseStatus)
    {
        if (_pauseStatus)
        {
            if (this.InitBoostrapRunning)
            {
                CommonInitializationState commonInitState = this.fsm.GetCurrentState() as CommonInitializationState;
                if (commonInitState != null)
                {
                    commonInitState.Interrupt();
                }
                this.InitBoostrapRunning = false;
            }
            fsm.ChangeState(this.goToBackgroundState);
        }
        else if (this.lastEnteredState == this.loadingState)
        {
            if (this.loadingState.nextState != this.multiplayerCombatHandshakeState)
            {
                this.fsm.ChangeState(this.loadingState, new Hashtable() { { GameFSM.LoadingState.GO_TO_INITIALIZATION_PARAMETER, true } });
            }
            else
            {
                this.multiplayerCombatHandshakeState.Interrupt();
                SceneLoader.ForceCanLoad();
                this.GoToCityScene();
            }
        }
        else if (this.lastEnteredState == this.multiplayerCombatHandshakeState)
        {
            this.multiplayerCombatHandshakeState.Interrupt();
            SceneLoader.ForceCanLoad();
            this.GoToCityScene();
        }
        else
        {
            this.PartialInitBoostrap("Return from background");
        }
        EventTracker.Instance.BackgroundEvent(_pauseStatus);
    }

    public void LoadAll(ConversionMode _mode, bool _ignoreAlreadyLoadedFiles)
    {
        GameFSM.gameData = LocalSaveGame<GameData>.Load(typeof(GameData).ToString(), _mode, _ignoreAlreadyLoadedFiles);
        GameFSM.userSaveGame = LocalSaveGame<UserLocalData>.Load(typeof(UserLocalData).ToString(), _mode, _ignoreAlreadyLoadedFiles);

        if (GameFSM.userSaveGame != null && GameFSM.userSaveGame.user != null)
        {
            GameFSM.userSaveGame.user.OnLoad();
        }
    }

    public void CompleteInitBoostrap()
    {
        if (this.InitBoostrapRunning)
        {
            return;
        }

        this.saveGameManager.ToggleSaving(false);

        this.currentInitBoostrapState = GameFsmInitBoostrap.None;
        this.IncreaseInitializationStep(true);
        this.ContinueInitBoostrap(fsm.GetCurrentState());
    }


    public void PartialInitBoostrap(string _reason)
    {
        if (this.InitBoostrapRunning)
        {
            return;
        }
        if (scenesToAvoidAutomaticInitialization.Contains(SceneManager.GetActiveScene().name))
        {
            return;
        }

        this.saveGameManager.ToggleSaving(false);

        bool skip = this.skipInitializationAfterBackground ||
                    FENLAREXOnlineManager.PerformingMaintenance;

        if (!skip && this.dateTimeToSkipInitialization.HasValue)
        {
            DateTime dateTimeNow = TimeManager.Instance.GetUTCNow();
            skip = (this.dateTimeToSkipInitialization.Value - dateTimeNow).TotalSeconds > 0;
            this.dateTimeToSkipInitialization = null;
        }
        if (skip)
        {
            this.currentInitBoostrapState = GameFsmInitBoostrap.Finished;
        }
        else
        {
            if (!this.androidAskForPermissionsState.AskForPermissionsIsDone)
            {                                
                currentInitBoostrapState = GameFsmInitBoostrap.None;
            }
            else if (!this.graphicsConfigurationState.GraphicConfigurationDone)
            {                
                currentInitBoostrapState = GameFsmInitBoostrap.LocalInit;
            }
            else
            {                
                currentInitBoostrapState = GameFsmInitBoostrap.ConfigureGameGraphics;
            }        
        }

        this.IncreaseInitializationStep(true);
        this.ContinueInitBoostrap(fsm.GetCurrentState());
    }

    private void ContinueInitBoostrap(FSM.FSMState _currentState, bool _userIsAllowedToPlay = true, bool _saveGameOverriden = false)
    {
        this.InitBoostrapRunning = true;
        this.IsInitializationDone = false;

        if (_saveGameOverriden)
        {
            this.RestartGame();
            return;
        }

        if (this.currentInitBoostrapState == GameFsmInitBoostrap.None)
        {
            this.JustOpened = true;
        }

        if (_userIsAllowedToPlay)
        {
            if (this.currentInitBoostrapState != GameFsmInitBoostrap.Finished)
            {
                ++this.currentInitBoostrapState;
            }
        }
        else
        {
            if (userSaveGame.updateInfo.playForbidden || userSaveGame.banInfo != null)
            {
                SaveGameManager.Instance.ForceLocalSave();
            }
            return;
        }

        switch (this.currentInitBoostrapState)
        {
            case GameFsmInitBoostrap.AndroidRequestPermission:
                this.fsm.ChangeState(this.androidAskForPermissionsState);
                break;
            case GameFsmInitBoostrap.LocalInit:
                this.fsm.ChangeState(this.localInitState);
                break;
            case GameFsmInitBoostrap.ConfigureGameGraphics:
                this.fsm.ChangeState(this.graphicsConfigurationState);
                break;
            case GameFsmInitBoostrap.OnlineInit:
                this.fsm.ChangeState(this.onlineInitState);
                break;
            case GameFsmInitBoostrap.CheckCanPlay:
                if (!FENLAREXOnlineManager.PerformingMaintenance)
                {
                    GameFSM.gameData.UpdateGameVersion();
                    GameFSM.userSaveGame.GetUserInfo().UpdateGameVersion();
                }
                this.fsm.ChangeState(this.checkCanPlayState);
                break;
            case GameFsmInitBoostrap.DownloadContent:
                this.fsm.ChangeState(this.downloadContentState);
                break;
            case GameFsmInitBoostrap.FinalInitCallBeforePlaying:
                this.fsm.ChangeState(this.finalInitGameState);
                break;
            case GameFsmInitBoostrap.Finished:
                Instance.InitCount++;
                if (GameFSM.OnOnlineInitialized != null)
                {
                    GameFSM.OnOnlineInitialized();
                }
                this.IsInitializationDone = true;
                if (!this.IsTutorialActive())
                {
                    this.saveGameManager.ToggleSaving(true);
                }
                this.StartCoroutine(DelayedChoosePropperGameState(() =>
                        {
                            this.InitBoostrapRunning = false;
                            this.JustOpened = false;

                            if (!FENLAREXOnlineManager.PerformingMaintenance)
                            {
                                if (RequireSaveAfterInit)
                                {
                                    SaveGameManager.Instance.SaveGameAndUpload("InitializationFinished");
                                }
                            }
                        })
                    );
                break;
        }
    }
    public void SkipInitializationWhenReturningFromBackground(float _maxSecondsInBackground)
    {
        if (!this.InitBoostrapRunning)
        {
            this.dateTimeToSkipInitialization = TimeManager.Instance.GetUTCNow().AddSeconds(_maxSecondsInBackground);
        }
    }

    public void ToggleSkipInitializationWhenReturningFromBackground(bool _toggle)
    {
        this.skipInitializationAfterBackground = _toggle;
    }

    private IEnumerator DelayedChoosePropperGameState(Action _callback)
    {
        yield return new WaitForEndOfFrame();
        this.ChoosePropperGameState(_callback);
    }

    private bool LastEnteredStateIsEqualTo(FSM.FSMState _fsmState)
    {
        return _fsmState == this.lastEnteredState;
    }

    private void ChoosePropperGameState(Action _callback)
    { 
        switch(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)
        {
            case "Splash":
                SceneLoader.ForceCanLoad();
                if (this.FirstExecution  && this.enableTutorial)
                {
                    this.GoToFirstCombat();
                }
                else
                {
                    this.StartCoroutine(this.DelayedGoToCityScene());
                }
                break;
            case "City":
                this.fsm.ChangeState(this.cityState);
                break;
            case "WorldMap":
                this.fsm.ChangeState(this.mapState);
                break;
            case "ClanWarsMap":
                this.fsm.ChangeState(this.clanWarsState);
                break;
            case "Battle_Arena_1":
            case "Battle_Arena_Frost":
            case "Battle_Arena_Coliseum":
            case "Battle_Arena_Volcano":
            case "Battle_Arena_Paramo":
            case "Battle_Arena_Desert":
            case "Battle_Arena_Jungle":
            case "Battle_Arena_Grass":
                this.fsm.ChangeState(this.combatState);
                break;
            case "DeveloperScene":
                this.fsm.ChangeState(this.developerSceneState);
                break;
            default:
                if (GameFSM.SceneInitialized != null)
                {
                    GameFSM.SceneInitialized(GameFSM.userSaveGame.user);
                }
                break;
        }
        if (_callback != null)
        {
            _callback();
        }
    }

    public void DoMaintenance(string _userId = null)
    {
        this.fsm.ChangeState(this.onlineInitForMaintenanceState, new Hashtable { { OnlineInitForMaintenanceState.USER_ID_KEY, _userId } });
    }

    public bool IsVersionGreater(string _version1, string _version2)
    {
        return this.GetComponent<DoNewVersionOperations>().IsVersionGreater(_version1, _version2);
    }

    public void IncreaseInitializationStep(bool _reset = false)
    {
        if (_reset)
        {
            this.initializationStep = 0;
        }
        else
        {
            ++this.initializationStep;
        }

        float percentage = (float)this.initializationStep / (float)GameFSM.MAX_INITIALIZATION_STEPS;
        if (GameFSM.OnInitializationProgressChange != null)
        {
            GameFSM.OnInitializationProgressChange(percentage);
        }
    }

    public bool IsTutorialActive()
    {
        if (currentStateTutorial != null && currentStateTutorial.IsActive())
        {
            if (currentStateTutorial.IsSomeTutorialActive())
            {
                return true;
            }
            return false;
        }
        else
        {
            return false;
        }
    }

    public bool ThereIsSpaceAvailable()
    {
        ulong availableSpace = PlatformUtilsManager.GetFileSystemFreeSpace();
        bool spaceAvailable = false;
        if (availableSpace >= MIN_DISK_SPACE)
        {
            spaceAvailable = true;
        }
        else
        {
            spaceAvailable = false;
        }
        return spaceAvailable;
    }

    public void OpenBanWindow(string reasonKey, string typeKey, TimeSpan remaining)
    {
        string title = RebornLocalization.Get("BAN_TITLE");
        string message = RebornLocalization.Get("BAN_MSG");
        string body;

        if (typeKey == BanType.BAN_TYPE_UNDEFINED.ToString())
        {
            body = RebornLocalization.Get("BAN_BODY_NO_TIME");
        }
        else
        {
            body = RebornLocalization.Get(
                "BAN_BODY", 
                Math.Floor(remaining.TotalDays).ToString(), 
                Math.Floor((double)remaining.Hours).ToString(), 
                Math.Floor((double)remaining.Minutes).ToString());
        }

        this.prefabs.banWindow.Open(title, message, body);
    }

    public GameStates ActualGameState()
    {
        GameStates gameState = GameStates.None;
        if (SceneManager.GetActiveScene().name.Contains("Battle"))
        {
            gameState = GameStates.Combat;
        }
        else if (SceneManager.GetActiveScene().name.Contains("City"))
        {
            gameState = GameStates.City;
        }
        else if (SceneManager.GetActiveScene().name.Contains("WorldMap"))
        {
            gameState = GameStates.WorldMap;
        }
        else if (SceneManager.GetActiveScene().name.Contains("ClanWarsMap"))
        {
            gameState = GameStates.ClanWars;
        }
        return gameState;
    }

    public void LoginWithFacebook(Action<bool> _loginFinishedCallback)
    {
        FacebookLogin.Instance.LogIn(delegate(ILoginResult _result)
        {
            bool logged = FB.IsLoggedIn;
            if (_loginFinishedCallback != null)
            {
                _loginFinishedCallback(logged);
            }
            if (logged)
            {
                if (!Instance.InitBoostrapRunning)
                {
                    if (AccessToken.CurrentAccessToken != null)
                    {
                        EventTracker.Instance.SocialConnect(AccessToken.CurrentAccessToken.UserId);
                    }
                }
                this.PartialInitBoostrap("Logged into Facebook");
            }
        });
    }

    public void DisconnectFromFacebook(bool silent = false)
    {
        FB.LogOut();
        userSaveGame.autoLoginFacebook = false;
        if (!silent)
        {
            this.PartialInitBoostrap("Facebook LogOut");
        }
    }

    public enum SocialDataLoadResult
    {
        LoadNotSucceeded,
        SocialDataSelected,
        LocalDataSelected,
    }

    public void DoOverwrite(UserInfo _onlineUserInfo, GameData _onlineGameData, OnlineTaskManagerData _onlineTaskManagerData)
    {
        GameFSM.gameData = LocalSaveGame<GameData>.OverwriteData(_onlineGameData);
        GameFSM.userSaveGame.GetUserInfo().Initialize(_onlineUserInfo);
        if (_onlineTaskManagerData != null)
        {
            GameFSM.TaskSaveGame = _onlineTaskManagerData;
        }
        GameFSM.RequireSaveAfterInit = true;
        FENLAREXResourcesManager.Instance.OverwriteResources(GameFSM.gameData);
        OrbManager.Instance.OverwriteResources(GameFSM.gameData);
    }

    public void ShowOtherAccountData(Action<SocialDataLoadResult, UserInfo, GameData, OnlineTaskManagerData> _checkCompleted)
    {
        this.LoadUserInfoBootstrap((UserInfo onlineUserInfo, bool userInfoSuceed) =>
        {
            if (userInfoSuceed)
            {
                FENLAREXOnlineManager.Instance.OpenSocialDataCheckWindow(onlineUserInfo,
                yes =>
                   {
                       if (yes)
                       {
                           this.LoadGameDataBootstrap(onlineUserInfo.gameDataUploadId, (GameData onlineGameData, bool dataSucceed) => 
                               {
                                   if (dataSucceed)
                                   {
                                       _checkCompleted.Invoke(SocialDataLoadResult.SocialDataSelected, onlineUserInfo, onlineGameData, null);
                                   }
                                   else
                                   {
                                       _checkCompleted.Invoke(SocialDataLoadResult.LoadNotSucceeded, null, null, null);
                                   }
                               });
                       }
                       else
                       {
                           _checkCompleted.Invoke(SocialDataLoadResult.LocalDataSelected, null, null, null);
                       }
                   }
                );
            }
            else
            {
                _checkCompleted.Invoke(SocialDataLoadResult.LoadNotSucceeded, null, null, null);
            }
        }, 0);
    }

    private void OverwriteLocalWithOnlineDataCheck(Action<bool, UserInfo, GameData, OnlineTaskManagerData> _checkCompleted)
    {
        this.LoadUserInfoBootstrap((UserInfo _onlineUserInfo, bool _userInfoSucceed) =>
        {
            if (_userInfoSucceed)
            {
                DateTime userInfoWriteTimeFromServer = _onlineUserInfo.GetLastTimeWriteLocalUtc();
                DateTime localUserInfoWriteTime = GameFSM.userSaveGame.user.GetLastTimeWriteLocalUtc();
                DateTime lastUploadTime = GameFSM.userSaveGame.user.GetLastTimeWriteOnlineUtc();

                TimeSpan onDeviceDeltaTimeSpan = localUserInfoWriteTime - lastUploadTime;
                TimeSpan serverDeltaTimeSpan = userInfoWriteTimeFromServer - lastUploadTime;
                TimeSpan sameDeviceDeltaTime = userInfoWriteTimeFromServer - localUserInfoWriteTime;

                bool localUploadTimeHasToleranceTime = onDeviceDeltaTimeSpan.TotalSeconds > 3;
                bool onlineUploadTimeHasToleranceTime = serverDeltaTimeSpan.TotalSeconds > 3;
                bool sameDeviceTimeHasToleranceTime = sameDeviceDeltaTime.TotalSeconds > 3;

                if (_onlineUserInfo.forceMaintenanceUpdate || FENLAREXOnlineManager.PerformingMaintenance)
                {
                    this.LoadGameDataBootstrap(_onlineUserInfo.gameDataUploadId, (GameData _onlineGameData, bool _dataSucceed) =>
                        {
                            if (_dataSucceed)
                            {
                                _checkCompleted.Invoke(true, _onlineUserInfo, _onlineGameData, null);
                            }
                            else
                            {
                                _checkCompleted.Invoke(false, null, null, null);
                            }
                        });
                }
                else if (sameDeviceTimeHasToleranceTime || onlineUploadTimeHasToleranceTime ||
                        (localUploadTimeHasToleranceTime && onlineUploadTimeHasToleranceTime))
                {
                    if (onlineUploadTimeHasToleranceTime ||
                        (localUploadTimeHasToleranceTime && onlineUploadTimeHasToleranceTime))
                    {
                        if (lastUploadTime == DateTime.MinValue.ToUniversalTime() || 
                            //Primera vez que se ejecuta en dispositivo
                            (Instance.MultiDeviceMode && localUploadTimeHasToleranceTime && onlineUploadTimeHasToleranceTime))
                                //Usuario multidispositivo ha jugado en ambos dispositivos
                        {
                            if ((lastUploadTime == DateTime.MinValue.ToUniversalTime() && !Application.isEditor)) //No hay data de offline
                            {
                                this.LoadGameDataBootstrap(_onlineUserInfo.gameDataUploadId, (GameData _onlineGameData, bool _dataSucceed) =>
                                    {
                                        if (_dataSucceed)
                                        {
                                            _checkCompleted.Invoke(true, _onlineUserInfo, _onlineGameData, null);
                                        }
                                        else
                                        {
                                            _checkCompleted.Invoke(false, null, null, null);
                                        }
                                    });
                            }
                            else
                            {
                                this.LoadGameDataBootstrap(_onlineUserInfo.gameDataUploadId, (GameData _onlineGameData, bool _dataSucceed) =>
                                    {
                                        if (_dataSucceed)
                                        {
                                            FENLAREXOnlineManager.Instance.OpenCloudDataCheckWindow(_onlineUserInfo,
                                               yes =>
                                               {
                                                   if (yes)
                                                   {
                                                       EventTracker.Instance.SimpleEvent("Recovering game data from cloud");
                                                       _checkCompleted.Invoke(true, _onlineUserInfo, _onlineGameData, null);
                                                   }
                                                   else
                                                   {
                                                       EventTracker.Instance.SimpleEvent("Discarting game data from cloud");
                                                       _checkCompleted.Invoke(false, null, null, null);
                                                   }
                                               });
                                        }
                                        else
                                        {
                                            _checkCompleted.Invoke(false, null, null, null);
                                        }
                                    });
                            }
                        }
                        else if (Instance.MultiDeviceMode)
                        {
                            this.LoadGameDataBootstrap(_onlineUserInfo.gameDataUploadId, (GameData _onlineGameData, bool _dataSucceed) =>
                                {
                                    if (_dataSucceed)
                                    {
                                        _checkCompleted.Invoke(true, _onlineUserInfo, _onlineGameData, null);
                                    }
                                    else
                                    {
                                        _checkCompleted.Invoke(false, null, null, null);
                                    }
                                });
                        }
                        else
                        {
                            _checkCompleted.Invoke(false, null, null, null);
                        }
                    }
                    else
                    {
                        this.LoadGameDataBootstrap(_onlineUserInfo.gameDataUploadId, (GameData _onlineGameData, bool _dataSucceed) =>
                            {
                                if (_dataSucceed)
                                {
                                    _checkCompleted.Invoke(true, _onlineUserInfo, _onlineGameData, null);
                                }
                                else
                                {
                                    _checkCompleted.Invoke(false, null, null, null);
                                }
                            });
                    }
                }
                else
                {
                    _checkCompleted.Invoke(false, null, null, null);
                }
            }
            else
            {
                _checkCompleted.Invoke(false, null, null, null);
            }
        }, 0);
    }

    private void LoadUserInfoBootstrap(Action<UserInfo, bool> _onFinished, int _retries)
    {
        this.loadUserInfoCoroutine = this.StartCoroutine(this.LoadUserInfoBootstrapCoroutine(_onFinished, _retries));
    }

    private void LoadOnlineDataBootstrap(Action<GameData, OnlineTaskManagerData, bool> _onFinished, int _retries, bool _forceOnlineDataByName)
    {
        this.loadAllCoroutine = this.StartCoroutine(this.LoadOnlineDataBootstrapCoroutine(_onFinished, _retries, _forceOnlineDataByName));
    }

    private IEnumerator LoadUserInfoBootstrapCoroutine(Action<UserInfo, bool> _onFinished, int _retries)
    {
        bool onlineUserInfoRequestFinished = false;
        UserInfo onlineUserInfo = null;

        if (!FENLAREXOnlineManager.Instance.InternetAvailable || _retries >= MAX_LOAD_RETRIES)
        {
            _onFinished(null, false);
            yield break;
        }

        FENLAREXOnlineManager.Instance.DownloadUserInfo((UserInfo userInfoFromOnline, bool _succeded) =>
        {
            if (_succeded)
            {
                onlineUserInfo = userInfoFromOnline;
            }
            onlineUserInfoRequestFinished = true;
        });
        while (!onlineUserInfoRequestFinished)
        {
            yield return new WaitForEndOfFrame();
        }

        if (onlineUserInfo == null)
        {
            if (this.loadUserInfoCoroutine != null)
            {
                this.StopCoroutine(this.loadUserInfoCoroutine);
            }
            this.loadUserInfoCoroutine = this.StartCoroutine(this.LoadUserInfoBootstrapCoroutine(_onFinished, _retries + 1));
        }
        else
        {
            _onFinished(onlineUserInfo, true);
        }
    }

    private void LoadGameDataBootstrap(string _uploadId, Action<GameData, bool> _onFinished)
    {
        this.saveGameManager.DownloadByUploadId<GameData>
        (
            _uploadId,
            (GameData gameDataFromOnline, bool _succeded) =>
            {
                if (_succeded)
                {
                    _onFinished(gameDataFromOnline, true);
                }
                else
                {
                    _onFinished(null, false);
                }
            }
        );
    }

    private IEnumerator LoadOnlineDataBootstrapCoroutine(Action<GameData, OnlineTaskManagerData, bool> _onFinished, int _retries, bool _forceOnlineDataByName)
    {
        bool onlineGameDataRequestFinished = false;
        bool onlineTaskDataRequestFinished = false;
        GameData onlineGameData = null;
        OnlineTaskManagerData onlineTaskManagerData = null;

        if (!FENLAREXOnlineManager.Instance.InternetAvailable || _retries >= MAX_LOAD_RETRIES)
        {
            _onFinished(null, null, false);
            yield break;
        }

        string uploadId = null;
        uploadId = GameFSM.userSaveGame.user.gameDataUploadId;

        this.saveGameManager.Download<GameData>(uploadId, typeof(GameData).ToString(), 
            (GameData gameDataFromOnline, bool _succeded) =>
            {
                onlineGameDataRequestFinished = true;
                if (_succeded)
                {
                    onlineGameData = gameDataFromOnline;
                }
            });

        uploadId = null;
        this.saveGameManager.Download<OnlineTaskManagerData>(uploadId, "TaskManager",
        (OnlineTaskManagerData taskDataFromOnline, bool _succeded) =>
        {
            onlineTaskDataRequestFinished = true;
            if (_succeded)
            {
                onlineTaskManagerData = taskDataFromOnline;
                FENLAREXOnlineManager.Instance.DeleteFile(taskDataFromOnline.uploadId);
            }
        });

        while (!onlineGameDataRequestFinished || !onlineTaskDataRequestFinished)
        {
            yield return new WaitForEndOfFrame();
        }

        if (onlineGameData == null)
        {
            if (this.loadAllCoroutine != null)
            {
                this.StopCoroutine(this.loadAllCoroutine);
            }
            this.loadAllCoroutine = this.StartCoroutine(this.LoadOnlineDataBootstrapCoroutine(_onFinished, _retries + 1, _forceOnlineDataByName));
        }
        else
        {
            _onFinished(onlineGameData, onlineTaskManagerData, true);
        }
    }

    public void SaveAndUploadMultiplayerEventData(MatchSnapshot _matchSnapshot, System.Action<bool> _onCompleted)
    {
        MultiplayerEvent multiplayerEvent = _matchSnapshot.LoadBaseMatch<MultiplayerEvent>();

        MultiplayerEventData newMultiplayerEventData = MultiplayerEventData.NewFromMatchSnapshot(_matchSnapshot);
        if (newMultiplayerEventData == null)
        {
            _onCompleted(false);
            return;
        }

        MultiplayerEventData oldEventData = gameData.SearchMultiplayerEvent(newMultiplayerEventData.eventId);
        gameData.UpdateOrCreateMultiplayerEvent(newMultiplayerEventData);

        UserInfo userInfo = GameFSM.userSaveGame.GetUserInfo();
        userInfo.CreateMultiplayerEventIfNeeded(newMultiplayerEventData);

        FENLAREXOnlineManager.Instance.GetServerTime((DateTime? serverTime) =>
            {
                if (serverTime != null)
                {
                    bool isNew = oldEventData == null || oldEventData.IsOutdated(GameFSM.userSaveGame.GetUserInfo(), multiplayerEvent, serverTime.Value);
                    if (isNew)
                    {
                        FENLAREXResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, this.hardCoinRewardWhenChangeDefenseTeam, null, false, true);
                    }
                    newMultiplayerEventData.RefreshDate(serverTime.Value);

                    int seasonIndex = multiplayerEvent.GetCurrentSeasonConfigIndex(GameFSM.userSaveGame.GetUserInfo(), (DateTime)serverTime);
                    newMultiplayerEventData.RefreshSeasonIndex(seasonIndex);

                    userInfo.UpdateMultiplayerEventSyncData(newMultiplayerEventData.eventId, serverTime.Value);
                    //Must be updated always to avoid desyncs
                    FENLAREXOnlineManager.Instance.UpdateLeaderboardScore(
                                                                        multiplayerEvent,
                                                                        MultiplayerEvent.LeaderboardUptdateTrigger.CURRENT_MATCH
                                                                );
                    
                    if (!FENLAREXOnlineManager.PerformingMaintenance)
                    {
                        this.saveGameManager.SaveGameAndUpload("Defensive Configuration");
                    }
                    if (_onCompleted != null)
                    {
                        _onCompleted(true);
                    }
                }
                else
                {
                    if (_onCompleted != null)
                    {
                        _onCompleted(false);
                    }
                }
            }
        );
    }

    public void GetPlayerPosition(Action<bool, Vector2> _Callback)
    {
        this.StartCoroutine(this.GetGeoPlayerPosition(_Callback));
    }

    public IEnumerator GetGeoPlayerPosition(Action<bool, Vector2> _Callback)
    {
        Vector2 playerPosition = Vector2.zero;
        
        if (!Input.location.isEnabledByUser)
        {
            _Callback(false, playerPosition);
            yield break;
        }
            
        Input.location.Start();

        // Wait for service initialization
        int maxWait = 20;
        while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
        {
            yield return new WaitForSeconds(1);
            maxWait--;
        }

        if (maxWait < 1)
        {
            _Callback(false, playerPosition);
            yield break;
        }

        // Connection has failed
        if (Input.location.status == LocationServiceStatus.Failed)
        {
            _Callback(false, playerPosition);
            yield break;
        }      
        else
        {
            LocationInfo locationInfo = Input.location.lastData;
            playerPosition = new Vector2(locationInfo.latitude, Input.location.lastData.longitude);
        }
        _Callback(true, playerPosition);
        Input.location.Stop();
    }

    public bool CheckIfPositionInsideARadius(Vector2 _eventPosition, Vector2 _playerPosition, int _distanceAllowed)
    {
        float lat1 = _eventPosition.x;
        float lon1 = _eventPosition.y;
        float lat2 = _playerPosition.x;
        float lon2 = _playerPosition.y;
        float R = 6371e3f;          //Earth radius
        float p1 = lat1 /180f * Mathf.PI;
        float p2 = lat2 / 180f * Mathf.PI;
        float dp = (lat2 - lat1) / 180f * Mathf.PI;
        float dm = (lon2 - lon1) / 180f * Mathf.PI;
        float a = Mathf.Sin(dp/2) * Mathf.Sin(dp/2) +
                  Mathf.Cos(p1)*Mathf.Cos(p2) *
                  Mathf.Sin(dm/2) * Mathf.Sin(dm/2);
        float c = 2 * Mathf.Atan2(Mathf.Sqrt(a), Mathf.Sqrt(1-a));
        float d = R * c;

        return d<_distanceAllowed;
    }

    public void PlayerBannedMessageListener(ScriptMessage_BANNED_MESSAGE _message)
    {
        GSData data = (GSData)_message.JSONData["data"];

        if (data != null)
        {
            BanInfo banInfo = FENLAREXOnlineManager.Instance.ParseBanInfo(data);
            GameFSM.userSaveGame.banInfo = banInfo;

            OpenBanWindow(banInfo.banReason.ToString(), banInfo.banType.ToString(), banInfo.remainingTime);
        }
    }

    private void InternetConnectionChecker_OnInternetConnectionFound()
    {
        if (!InitBoostrapRunning &&
            this.fsm.GetCurrentState() != this.loadingState)
        {
            this.PartialInitBoostrap("Internet Connection Found");
        }
    }

    //Events manage for FENLAREXResource Delegate OnResourceModified
    public void HandleOnResourcesModified(ResourceTypes _resource, int _oldQuantity, int _newQuantity, Transform _source)
    {
        if (_newQuantity > 0 && !GameFSM.gameData.unlockedResources.ContainsKey(_resource.ToString()))
        {
            GameFSM.gameData.UnlockResource(_resource.ToString());
            EventTracker.Instance.FeatureUnlocked(_resource.ToString(), "Resource Unlock");                     
        }
    }

    #region Change Scene FSM operations

    //Go to Cities Scene -----------------------------------------------------------------------------------------------
    public void GoToCityScene(GameData _spectatingCity = null, UserInfo _userSpectating = null)
    {
        if (SceneLoader.CanLoad())
        {
            string transition = null;
            if (SceneManager.GetActiveScene().name == "Splash")
            {
                transition = GameFSM.SPLASH_TRANSITION;
            }
            else if (this.fsm.GetCurrentState() == this.mapState)
            {
                transition = GameFSM.CLOUDS_TRANSITION;
            }
            else if(this.fsm.GetCurrentState() == this.clanWarsState)
            {
                transition = GameFSM.CLOUDS_TRANSITION;
            }

            if (SceneLoader.LoadScene("City", false, transition))
            {
                this.fsm.ChangeState(
                    this.loadingState,
                    new Hashtable()
                    {
                        { "nextState", this.cityState },
                        { "city", _spectatingCity },
                        { "user", _userSpectating }
                    }
                );
            }
        }
    }

    public IEnumerator DelayedGoToCityScene()
    {
        if (skipSaveGameSynchronize)
        {
            yield return new WaitForSeconds(0);
        }
        else
        {
            yield return null;
        }

        this.GoToCityScene();
    }
    //Go to First Combat -----------------------------------------------------------------------------------------------
    public void GoToFirstCombat()
    {
        CampaignMatch firstMatch = Resources.Load<CampaignMatch>("Matches/CampaignMatches/FirstCombatMission/FirstCombatMission");
        MatchSnapshot matchSnapshot = MatchsFactory.Instance.GenerateMatchSnapshot(firstMatch, MatchDifficulties.NORMAL, true);
        this.fsm.ChangeState(
            this.loadingState,
            new Hashtable()
            {
                { "nextState", this.combatState },
                { "matchSnapshot", matchSnapshot }
            }
        );
        string transition = null;
        if (SceneManager.GetActiveScene().name == "Splash")
        {
            transition = GameFSM.SPLASH_TRANSITION;
        }

        SceneLoader.LoadScene(matchSnapshot.scene, false, transition);
    }

    //Go to normal Combat ----------------------------------------------------------------------------------------------
    public void GoToCombatScene(MatchSnapshot _matchSnapshot = null, bool _exploreMode = false)
    {
        this.fsm.ChangeState(
            this.loadingState,
            new Hashtable()
            {
                { "nextState", this.combatState },
                { "matchSnapshot", _matchSnapshot },
                { "exploreMode", _exploreMode }
            }
        );

        SceneLoader.LoadScene(_matchSnapshot.scene);
    }

    public void GoToSinglePlayerEventCombat(SerializableSinglePlayerEvent _singlePlayerEvent, int _stageIndex, MatchsFactory.GenerationDataForSnapshots _generationData = null, bool _stagePaid = false)
    {
        this.fsm.ChangeState(
            this.loadingState,
            new Hashtable()
            {
                { "nextState", this.combatState },
                { CombatState.SP_EVENT_PARAMETER, _singlePlayerEvent },
                { CombatState.SP_EVENT_STAGEINDEX_PARAMETER, _stageIndex },
                { "stagePaid", _stagePaid }
            }
        );
        SerializableChainedMatch.Stage stage = _singlePlayerEvent.GetStage(_stageIndex);

        SceneLoader.LoadScene(stage.scene);
    }

    //Retry from developer scene --------------------------------------------------------------------------------------------
    public void RetryCombatOnlyForDevelopment()
    {
        GameObject.Destroy(Instance.gameObject);
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    // Go to Map ----------------------------------------------------------------------------------------------
    public void GoToMapScene()
    {
        if (SceneLoader.CanLoad())
        {
            string transition = null;
            if (this.fsm.GetCurrentState() == this.cityState)
            {
                transition = GameFSM.CLOUDS_TRANSITION;
            }

            if (SceneLoader.LoadScene("WorldMap", false, transition))
            {
                if (CityManager.Instance != null)
                {
                    this.fsm.ChangeState(
                        this.loadingState,
                        new Hashtable()
                        {
                            { "nextState", this.mapState },
                            { "maxResources", CityManager.Instance.GetAllMaxCapacities() }
                        }
                    );
                }
                else
                {
                    this.fsm.ChangeState(
                        this.loadingState,
                        new Hashtable()
                        {
                            { "nextState", this.mapState },
                        }
                    );

                }
            }
        }
    }

    // Go to Developer Scene ----------------------------------------------------------------------------------------------
    public void GoToDeveloperScene()
    {
        if (SceneLoader.CanLoad() &&
            SceneLoader.LoadScene("DeveloperScene"))
        {
            this.fsm.ChangeState(
                this.loadingState,
                new Hashtable()
                {
                    { "nextState", this.developerSceneState },
                }
            );
        }
    }

    // Go to ClanWars ----------------------------------------------------------------------------------------------
    public void GoToClanWarsScene()
    {
        if (SceneLoader.CanLoad())
        {
            string transition = null;
            if (this.fsm.GetCurrentState() == this.cityState)
            {
                transition = GameFSM.CLOUDS_TRANSITION;
            }

            if (SceneLoader.LoadScene("ClanWarsMap", false, transition))
            {
                if (CityManager.Instance != null)
                {
                    this.fsm.ChangeState(
                        this.loadingState,
                        new Hashtable() { 
                            { "nextState", this.clanWarsState },
                        }
                    );
                }
                else
                {
                    this.fsm.ChangeState(
                        this.loadingState,
                        new Hashtable()
                        {
                            { "nextState", this.clanWarsState },
                        }
                    );

                }
            }
        }
    }
    public bool IsTransitionAcitve()
    {
        SceneTransition transition = GameObject.FindObjectOfType<SceneTransition>();
        return transition != null;
    }

    public void EndLoadingScreen()
    {
        SceneTransition transition = GameObject.FindObjectOfType<SceneTransition>();
        if (transition != null)
        {
            transition.EndLoadingScreen();
        }
    }

    public void RestartGame(string _nextScene = null)
    {
        this.saveGameManager.Deactivate();
        SceneLoader.ForceCanLoad();
        fsm.ChangeState(this.loadingState, new Hashtable{{"nextState", this.restartState}, {RestartState.SCENE_NAME_PARAM_KEY, _nextScene}});
        SceneLoader.LoadScene("Empty");
    }

    public void GoToMultiplayerEventConfig(MultiplayerEvent _multiplayerEvent)
    {
        if (TimeManager.Instance.IsInitialized)
        {
            GoToMultiplayerEventConfigAux(_multiplayerEvent, TimeManager.Instance.GetServerTime());
        }
        else
        {
            FENLAREXOnlineManager.Instance.GetServerTime((DateTime? _dateTime) =>
            {
                if (_dateTime != null)
                {
                    GoToMultiplayerEventConfigAux(_multiplayerEvent, (DateTime)_dateTime);
                }
                else
                {
                    ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("GENERAL_CONNECTION_ERROR"), false);
                }
            });
        }
    }

    private void GoToMultiplayerEventConfigAux(MultiplayerEvent _multiplayerEvent, DateTime _dateTime)
    {
        MatchSnapshot matchSnapshot = MatchsFactory.Instance.GenerateMultiplayerEventConfigMatch(_multiplayerEvent, _dateTime);
        this.fsm.ChangeState
        (
            this.loadingState,
            new Hashtable()
            {
                { "nextState", this.combatState },
                { "matchSnapshot", matchSnapshot }
            }
        );
        
        SceneLoader.LoadScene(matchSnapshot.scene);
    }

    public void GoToMultiplayerCombat(MultiplayerEvent _multiplayerEvent, MatchDifficulties _matchDifficulty = MatchDifficulties.NONE, string _enemyUserId = null, string _idOfMatchResultSummaryIfRevenge = null, bool _firstCandidate = false)
    {
        this.fsm.ChangeState(
            this.loadingState,
            new Hashtable()
            {
                { "firstCandidate", _firstCandidate },
                { "matchDifficulty", _matchDifficulty },
                { "nextState", this.multiplayerCombatHandshakeState },
                { "MultiplayerEvent", _multiplayerEvent },
                { "enemyUserId", _enemyUserId },
                { "idOfMatchResultSummaryIfRevenge", _idOfMatchResultSummaryIfRevenge }
            }
       );
        SceneLoader.LoadScene("Empty", false, MULTIPLAYER_TRANSITION);
    }

    public void GoToRevengeCombat(MatchResultSummary _summary)
    {        
        MultiplayerEvent multiplayerEvent = _summary.LoadBaseMatch<MultiplayerEvent>();
        
        string error = null;
        if (multiplayerEvent == null)
        {
            error = string.Empty;
        }
        else
        {
            error = multiplayerEvent.CanBePlayed(TimeManager.Instance.GetServerTime());
        }
        if (!string.IsNullOrEmpty(error))
        {
            string message = RebornLocalization.Get(error);
            ErrorMessageManager.Instance.ShowError(message, true);
        }
        else
        {            
           this.GoToMultiplayerCombat(multiplayerEvent, _summary.difficulty, _summary.attacker.playerId, _summary.GetId(), true);
        }        
    }

    public void GoToCombatReplay(MatchResult _matchResult)
    {
        this.fsm.ChangeState(
            this.loadingState,
            new Hashtable()
            {
                { "nextState", this.combatState },
                { "matchResultReplay", _matchResult }
            }
        );

        SceneLoader.LoadScene(_matchResult.matchSnapshot.scene);
    }
    
    public void ReturnToPreviousScene()
    {
        string previousScene = this.loadingState.PreviousScene;
        //Default scene
        if (string.IsNullOrEmpty(previousScene))
        {
            previousScene = "City";
        }
        switch (previousScene)
        {
            case "City":
                {
                    this.GoToCityScene();
                    break;
                }
            case "WorldMap":
                {
                    this.GoToMapScene();
                    break;
                }
            case "DeveloperScene":
                {
                    this.GoToDeveloperScene();
                    break;
                }
            case "ClanWarsMap":
                {
                    this.GoToClanWarsScene();
                    break;
                }
            default:
                {
                    if (previousScene.Contains("Battle"))
                    {
                        this.GoToCityScene();
                    }
                    break;
                }
        }
    }

    #endregion

    #region FSM States

    // Initialization FSM States ------------------------------------------------------------------------------------------------
    [Serializable]
    public abstract class CommonInitializationState : FSM.FSMState
    {
        protected GameFSM myOwner;
        protected bool interrupted = false;

        public override void Init()
        {
            base.Init();
            this.myOwner = this.owner as GameFSM;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            this.interrupted = false;
        }

        public virtual void Interrupt()
        {
            this.interrupted = true;
        }
    }
    
    [Serializable]
    public class AndroidAskForPermissionsState : CommonInitializationState
    {
        private static string ANDROID_REQUEST_PREMISSIONS_TITLE_KEY = "ANDROID_REQUEST_PREMISSIONS_TITLE";
        private static string ANDROID_REQUEST_PREMISSIONS_CONTENT_KEY = "ANDROID_REQUEST_PREMISSIONS_CONTENT";
        private DateTime? timeWhenUserSelectsCancelPermission = null;
        private double timeToShowPermissionPopupAgain = 25;

        public bool AskForPermissionsIsDone { get; private set; }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            this.timeWhenUserSelectsCancelPermission = null;

#if UNITY_ANDROID
            if (!UniAndroidPermission.IsPermitted(AndroidPermission.NET_WIFI_STATE))
            {
                string currentDevcieSelectedLanguage = Application.systemLanguage.ToString().ToLower();
                Dictionary<string, string[]> d = this.myOwner.localInitState.GetDefaultFileFromCompressedDownloader(0, LocalInitState.LOCALIZATION_FILE_NAME);

                LocalizationManager.getInstance().LoadLanguage(currentDevcieSelectedLanguage, d);
                string title = RebornLocalization.Get(ANDROID_REQUEST_PREMISSIONS_TITLE_KEY);
                string message = RebornLocalization.Get(ANDROID_REQUEST_PREMISSIONS_CONTENT_KEY);
                
 
                    this.myOwner.prefabs.permissionWindow.Open(title, message, () =>
                        {
                            this.timeWhenUserSelectsCancelPermission = DateTime.UtcNow;
                            UniAndroidPermission.RequestPremission(AndroidPermission.NET_WIFI_STATE,() =>
                                {
                                    this.AskForPermissionsIsDone = true;
                                    this.myOwner.ContinueInitBoostrap(this);
                                }, () =>
                                    {
                                        this.ChangeState(this.myOwner.androidAskForPermissionsState);
                                    }
                                );
                    });
                
                
            }
            else
            {
                this.AskForPermissionsIsDone = true;
                this.myOwner.ContinueInitBoostrap(this);
            }
#else
            this.AskForPermissionsIsDone = true;
            this.myOwner.ContinueInitBoostrap(this);
#endif
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
        }

        public override void Update()
        {
            base.Update();
            if (!this.myOwner.prefabs.permissionWindow.IsOpened)
            {
                if (this.timeWhenUserSelectsCancelPermission != null)
                {
                    if (DateTime.UtcNow > timeWhenUserSelectsCancelPermission.Value.AddSeconds(this.timeToShowPermissionPopupAgain))
                    {
                        this.ChangeState(this.myOwner.androidAskForPermissionsState);
                    }
                }
            }
        }
    }
    [Serializable]
    public class LocalInitState : CommonInitializationState
    {
        public CSVCompressedDownloader compressedCSVDownloader;
        public static readonly string LOCALIZATION_FILE_NAME = "LocalizationLZ4";
        public LocalInitState() : base()
        {
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            RequireSaveAfterInit = false;

            string sceneName = SceneManager.GetActiveScene().name;
            if (!this.myOwner.scenesToInitializeOnline.Contains(sceneName))
            {
                FENLAREXOnlineManager.Instance.OnlineActivated = false;
            }

            if (this.myOwner.scenesToInitializeOnlineAsMaintenance.Contains(sceneName))
            {
                FENLAREXOnlineManager.PerformingMaintenance = true;
                FENLAREXOnlineManager.Instance.OnlineActivated = true;
            }

            this.myOwner.LoadAll(this.myOwner.writeMode, false);

            if (GameFSM.TaskSaveGame == null)
            {
                GameFSM.TaskSaveGame = new OnlineTaskManagerData();
            }
            GameFSM.userSaveGame.GetUserInfo().RefreshDeviceName();

            if (GameFSM.gameData.armory.standardInventory == null ||
                GameFSM.gameData.armory.standardInventory.Count < GameFSM.INITIAL_ARMORY_CAPACITY)
            {
                GameFSM.gameData.InitArmory(GameFSM.INITIAL_ARMORY_CAPACITY, true);
                RequireSaveAfterInit = true;
            }
            if (GameFSM.gameData.inventoryConsumable.standardInventory == null ||
                GameFSM.gameData.inventoryConsumable.standardInventory.Count < GameFSM.INITIAL_CONSUMABLES_CAPACITY)
            {
                GameFSM.gameData.InitInventoryConsumable(GameFSM.INITIAL_CONSUMABLES_CAPACITY, true);
                RequireSaveAfterInit = true;
            }
            this.myOwner.FirstExecution = GameFSM.gameData.fighters.Count == 0 &&
                                          GameFSM.gameData.buildings.Count == 0 &&
                                          GameFSM.gameData.tutorialStages.Count == 0;
            FENLAREXResourcesManager.Instance.Initialize(GameFSM.gameData);
            OrbManager.Instance.Initialize(GameFSM.gameData);

            Dictionary<string, string[]> d = this.GetDefaultFileFromCompressedDownloader(0, LOCALIZATION_FILE_NAME);
            LocalizationManager.getInstance().LoadLanguage(GameFSM.userSaveGame.language, d);

            DG.Tweening.DOTween.Init(true, false, DG.Tweening.LogBehaviour.ErrorsOnly);

            if (!FENLAREXOnlineManager.PerformingMaintenance)
            {
                if (this.myOwner.GetComponent<DoNewVersionOperations>().UpdateVersion(
                        this.myOwner.gameVersion, GameFSM.gameData.gameVersion))
                {
                    RequireSaveAfterInit = true;
                }
            }
            GameFSM.gameData.SetFightersName();
            TimeManager.Instance.Initialize();
            this.myOwner.ContinueInitBoostrap(this);
        }

        public System.Collections.Generic.Dictionary<string, string[]> GetDefaultFileFromCompressedDownloader(int _index, string _fileName)
        {
            Dictionary<string, string[]> defaultFile = this.compressedCSVDownloader.GetDefaultFile(_index);

            return defaultFile;
        }
    }
    [Serializable]
    public class OnlineInitForMaintenanceState : CommonInitializationState
    {
        public const string USER_ID_KEY = "USER_ID";
        private Coroutine onlineInitCoroutine;
        
        private string userId;
        private UserInfo maintenanceUserInfo;
        private GameData maintenanceUserGameData;

        public OnlineInitForMaintenanceState() : base()
        {
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            FENLAREXOnlineManager.Instance.internetConnectionChecker.ForceCheck();

            if (_parameters.ContainsKey(USER_ID_KEY))
            {
                this.userId = (string)_parameters[USER_ID_KEY];
            }

            this.onlineInitCoroutine = this.myOwner.StartCoroutine(this.MaintenanceOnlineInitialization());
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
        }

        public override void Interrupt()
        {
            base.Interrupt();
            
            if (this.onlineInitCoroutine != null)
            {
                this.myOwner.StopCoroutine(this.onlineInitCoroutine);
            }
        }

        private IEnumerator MaintenanceOnlineInitialization()
        {
            initFailed = false;
            initSuccess = false;
            initFailedMessage = String.Empty;

            if (!FENLAREXOnlineManager.Instance.OnlineActivated)
            {
                this.myOwner.ContinueInitBoostrap(this);
                initFailedMessage = "Couldn't initialize online because FENLAREXOnlineManager isn't activated";
                initFailed = true;
            }
            else
            {
                bool internetAvailable = FENLAREXOnlineManager.Instance.internetConnectionChecker.InternetAvailable;
                if (!internetAvailable && FENLAREXOnlineManager.Instance.internetConnectionChecker.DoingCheck)
                {
                    while (FENLAREXOnlineManager.Instance.internetConnectionChecker.DoingCheck)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    internetAvailable =  FENLAREXOnlineManager.Instance.internetConnectionChecker.InternetAvailable;
                }
                if (!internetAvailable)
                {
                    this.myOwner.ContinueInitBoostrap(this);
                    initFailedMessage = "Couldn't initialize online because there isn't internet available";
                    initFailed = true;
                }
                else
                {
                    bool onlineInitialized = FENLAREXOnlineManager.Instance.Initialized;
                    bool onlineInitFinished = onlineInitialized;
                    if (!onlineInitialized)
                    {
                        FENLAREXOnlineManager.Instance.Init(delegate (bool _initSucceeded) { onlineInitialized = _initSucceeded; onlineInitFinished = true; });
                    }

                    while (!onlineInitFinished)
                    {
                        yield return new WaitForEndOfFrame();
                    }

                    if (!onlineInitialized)
                    {
                        this.myOwner.ContinueInitBoostrap(this);
                        initFailedMessage = "Couldn't initialize online";
                        initFailed = true;
                    }
                    else
                    {
                        bool onlineAvailable = FENLAREXOnlineManager.Instance.IsAvailable();
                        while (!onlineAvailable)
                        {
                            yield return new WaitForEndOfFrame();
                            onlineAvailable = FENLAREXOnlineManager.Instance.IsAvailable();
                        }

                        //Autenticación como admin
                        bool authenticatedAsAdmin = false;
                        bool authenticatedAsAdminSucceded = false;
                        string adminIdentifier = Instance.DeviceUniqueIdentifier;
                        string adminPassword = adminIdentifier + Instance.gamePWD;

                        FENLAREXOnlineManager.Instance.AuthenticateAsAdmin(
                            adminIdentifier,
                            adminPassword,
                            (_authDeviceResponse) =>
                            {
                                authenticatedAsAdmin = true;
                                authenticatedAsAdminSucceded = !_authDeviceResponse.HasErrors;
                                GameFSM.adminId = !authenticatedAsAdminSucceded ? String.Empty : _authDeviceResponse.UserId;
                                if (string.IsNullOrEmpty(this.userId))
                                {
                                    this.userId = _authDeviceResponse.UserId;
                                }
                                if (!authenticatedAsAdminSucceded)
                                {
                                    initFailedMessage = String.Format("Error authenticating as admin: {0}", _authDeviceResponse.Errors.JSON);
                                    initFailed = true;
                                }
                            }
                        );
                        while (!authenticatedAsAdmin)
                        {
                            yield return new WaitForEndOfFrame();
                        }

                        if (!authenticatedAsAdminSucceded)
                        {
                            yield break;
                        }
                        
                        //Request user name
                        bool userNameRequestFinished = false;
                        string maintenanceUserName = null;
                        FENLAREXOnlineManager.Instance.RetrievePlayerUserName(
                            this.userId,
                            (_username, _userNameResponse) =>
                            {
                                userNameRequestFinished = true;
                                if (!_userNameResponse.HasErrors &&
                                    !String.IsNullOrEmpty(_username))
                                {
                                    maintenanceUserName = _username;
                                }
                                else if (_userNameResponse.HasErrors)
                                {
                                    initFailedMessage = String.Format("Error retrieving user name: {0}", _userNameResponse.Errors.JSON);
                                    initFailed = true;
                                }
                                else if (String.IsNullOrEmpty(_username))
                                {
                                    initFailedMessage = String.Format("The retrieved username is null");
                                    initFailed = true;
                                }
                            }
                        );
                        while (!userNameRequestFinished)
                        {
                            yield return new WaitForEndOfFrame();
                        }

                        if (string.IsNullOrEmpty(maintenanceUserName))
                        {
                            yield break;
                        }

                        FENLAREXOnlineManager.PerformingMaintenance = true;

                        //Backup LastSeen field from other User
                        bool lastSeenRequestFinished = false;
                        
                        FENLAREXOnlineManager.Instance.GetLastSeen(
                            this.userId,
                            (_lastSeen, _lastSeenResponse) =>
                            {
                                FENLAREXOnlineManager.Instance.LastSeenMaintenance = _lastSeen;
                                lastSeenRequestFinished = true;
                            }
                        );

                        while (!lastSeenRequestFinished)
                        {
                            yield return new WaitForEndOfFrame();
                        }
                        

                        //Poner modo mantenimiento
                        if (FENLAREXOnlineManager.MaintenanceWriteEnabled)
                        {
                            bool maintenanceRequestFinished = false;
                            bool maintenanceRequestSucceded = false;
                            FENLAREXOnlineManager.Instance.SetMaintenanceMode(true, false, this.userId, (response) =>
                                {
                                    maintenanceRequestFinished = true;
                                    maintenanceRequestSucceded = !response.HasErrors;
                                    if (response.HasErrors)
                                    {
                                        initFailedMessage = String.Format("SetMaintenanceMode: {0}", response.Errors.JSON);
                                        initFailed = true;
                                    }
                                }
                            );
                            while (!maintenanceRequestFinished)
                            {
                                yield return new WaitForEndOfFrame();
                            }
                            if (!maintenanceRequestSucceded)
                            {
                                yield break;
                            }
                        }
                        
                        //Autenticación como el jugador a mantener
                        bool authenticatedAsUser = false;
                        bool authenticatedAsUserSucceded = false;
                        maintenanceUserName = maintenanceUserName.ToUpper();
                        FENLAREXOnlineManager.Instance.AdminGetGameData(this.userId, (gameData, userInfo, success) =>
                            {
                                authenticatedAsUser = true;
                                authenticatedAsUserSucceded = success;
                                if (success)
                                {
                                    GameFSM.gameData = gameData;
                                    GameFSM.userSaveGame = new UserLocalData();
                                    GameFSM.userSaveGame.SetUserInfo(userInfo);
                                }
                            }
                        );
                        while (!authenticatedAsUser)
                        {
                            yield return new WaitForEndOfFrame();
                        }

                        if (!authenticatedAsUserSucceded)
                        {
                            initFailedMessage = "AdminGetGameData: Failed!";
                            initFailed = true;
                            yield break;
                        }

                        FENLAREXOnlineManager.Instance.UserMaintenanceID = maintenanceUserName;

                        LocalSaveGame<GameData> localGameData = new LocalSaveGame<GameData>();
                        LocalSaveGame<UserLocalData> localUserData = new LocalSaveGame<UserLocalData>();

                        SaveGameManager.Instance.ForceLocalSave();
                        GameSparks.Core.GS.Reset();

                        initSuccess = true;
                        while (SaveGameManager.Instance.IsSaving)
                        {
                            yield return new WaitForEndOfFrame();
                        }

                        this.myOwner.RestartGame("DeveloperScene");
                    }
                }
            }
        }

    }
    [Serializable]
    public class OnlineInitState : CommonInitializationState
    {
        private static readonly float MAX_TIMEOUT = 10f;
        private Coroutine onlineInitCoroutine;
        private bool solvingSaveGameConflictWithFacebook;
        private float timeOutCounter;

        public OnlineInitState() : base()
        {
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            this.solvingSaveGameConflictWithFacebook = false;

            if (!Social.localUser.authenticated)
            {
                PlayGamesPlatform.Activate();
                Social.localUser.Authenticate((bool success) => { });
            }

            this.OpenSyncWindowIfNeeded();

            FENLAREXOnlineManager.Instance.internetConnectionChecker.ForceCheck();
            this.onlineInitCoroutine = this.myOwner.StartCoroutine(this.OnlineInitialization());
            this.timeOutCounter = 0;
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            if (FENLAREXOnlineManager.Instance.conflictWindow.IsOpened)
            {
                FENLAREXOnlineManager.Instance.conflictWindow.Close(false);
            }
            if (FENLAREXOnlineManager.Instance.socialConflictWindow.IsOpened)
            {
                FENLAREXOnlineManager.Instance.socialConflictWindow.Close(false);
            }
        }

        private void OpenSyncWindowIfNeeded()
        {
            string sceneName = SceneManager.GetActiveScene().name;
            if (sceneName == "Splash" || this.myOwner.IsTransitionAcitve())
            {
                return;
            }

            if (sceneName.Contains("Battle") && CombatManager.Instance != null)
            {
                if (CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.combatState)
                {
                    return;
                }
            }
            string title = RebornLocalization.Get("SYNC_WINDOW_TITLE");
            string message = RebornLocalization.Get("SYNC_WINDOW_MSG");

            this.myOwner.prefabs.syncWindow.Open(title, message);
        }

        public override void Interrupt()
        {
            base.Interrupt();

            if (this.solvingSaveGameConflictWithFacebook)
            {
                bool loggedInFacebook = false;

                loggedInFacebook = FB.IsLoggedIn;
                
                if (loggedInFacebook &&
                   FENLAREXOnlineManager.Instance.LoginType == LoginTypeEnum.Facebook)
                {
                    this.myOwner.DisconnectFromFacebook();
                }
            }
            if (this.onlineInitCoroutine != null)
            {
                this.myOwner.StopCoroutine(this.onlineInitCoroutine);
            }
        }

        private IEnumerator OnlineInitialization()
        {
            if (!FENLAREXOnlineManager.Instance.OnlineActivated)
            {
                this.myOwner.ContinueInitBoostrap(this);
            }
            else
            {
                bool internetAvailable = FENLAREXOnlineManager.Instance.internetConnectionChecker.InternetAvailable;
                if (!internetAvailable && FENLAREXOnlineManager.Instance.internetConnectionChecker.DoingCheck)
                {
                    while (FENLAREXOnlineManager.Instance.internetConnectionChecker.DoingCheck)
                    {
                        yield return new WaitForEndOfFrame();
                    }

                    internetAvailable = FENLAREXOnlineManager.Instance.internetConnectionChecker.InternetAvailable;
                }

                if (!internetAvailable)
                {
                    this.myOwner.ContinueInitBoostrap(this);
                }
                else
                {
                    bool onlineInitialized = FENLAREXOnlineManager.Instance.Initialized;
                    bool onlineInitFinished = onlineInitialized;
                    if (!onlineInitialized)
                    {
                        FENLAREXOnlineManager.Instance.Init(delegate (bool _initSucceeded) { onlineInitialized = _initSucceeded; onlineInitFinished = true; });
                    }

                    while (!onlineInitFinished)
                    {
                        yield return new WaitForEndOfFrame();
                    }

                    if (!onlineInitialized)
                    {
                        this.myOwner.ContinueInitBoostrap(this);
                    }
                    else
                    {
                        // Se comprueba que el servicio online esté disponible
                        bool onlineAvailable = FENLAREXOnlineManager.Instance.IsAvailable();
                        this.timeOutCounter = 0;
                        while (!onlineAvailable && this.timeOutCounter < MAX_TIMEOUT)
                        {
                            yield return new WaitForEndOfFrame();

                            onlineAvailable = FENLAREXOnlineManager.Instance.IsAvailable();
                            this.timeOutCounter += Time.deltaTime;
                        }

                        if (!onlineAvailable)
                        {
                            this.myOwner.ContinueInitBoostrap(this);
                        }
                        else
                        {
                            //Se avanza el paso de carga
                            this.myOwner.IncreaseInitializationStep();

                            //Se inicializa Facebook
                            if (GameFSM.Instance.enableFacebookLogin)
                            {
                                bool facebookInitializationFinished = false;
                                bool facebookInitialied = FB.IsInitialized;
                                if (!facebookInitialied)
                                {
                                    FB.Init(delegate ()
                                        {
                                            facebookInitializationFinished = true;
                                        }
                                    );
                                }
                                else
                                {
                                    FB.ActivateApp();
                                    facebookInitializationFinished = true;
                                }
                                while (!facebookInitializationFinished)
                                {
                                    yield return new WaitForEndOfFrame();
                                }
                            }

                            //Se comprueba que el usuario este logeado en GPS (Google Play Services o Game Center) el proceso de login es asincrono
                            bool userNeedsToLoginInGPS = !Social.localUser.authenticated && string.IsNullOrEmpty(FENLAREXOnlineManager.Instance.UniqueIdentifier);
                            bool authenticatingInGPS = false;
                            while (userNeedsToLoginInGPS)
                            {
                                if (!authenticatingInGPS)
                                {
                                    authenticatingInGPS = true;
                                    Social.localUser.Authenticate(delegate(bool success)
                                    {
                                        userNeedsToLoginInGPS = false;
                                        authenticatingInGPS = false;
                                    });
                                }
                                yield return new WaitForSeconds(1.0f);
                            }

                            //Se hace el login en el servidor
                            bool loginFinished = false;
                            bool loginSucceded = false;
                            bool userSwitched = false;
                            bool newUser = false;
							bool forceDataCheck = false;
                            string userId = null;

                            //Si es Autenticacion espcial de mantenimiento usar esta. Solo disponible Admin/Device. La autenticación de Device no ha sido testeada.
                            if (FENLAREXOnlineManager.PerformingMaintenance)
                            {
                                string adminIdentifier = Instance.DeviceUniqueIdentifier;
                                string adminPassword = adminIdentifier + Instance.gamePWD;

                                FENLAREXOnlineManager.Instance.AuthenticateAsAdmin(
                                    adminIdentifier,
                                    adminPassword,
                                    (_response) =>
                                    {
                                        loginFinished = true;
                                        if (_response.HasErrors)
                                        {
                                            loginSucceded = false;
                                        }
                                        else
                                        {
                                            loginSucceded = true;
                                            userId = GameFSM.userSaveGame.user.GetUserId(false);
                                            FENLAREXOnlineManager.Instance.UserMaintenanceID = userId;
                                        }

                                        userSwitched = false;
                                        newUser = false;
                                    });
                            }
                            else
                            {
                                bool loggedInFacebook = false;

                                loggedInFacebook = FB.IsLoggedIn;

                                bool alreadyLoggedInFacebook = loggedInFacebook;
                                //Si el jugador está logueado en el local y no en Facebook
                                bool facebookLoginNeeded = !alreadyLoggedInFacebook && GameFSM.userSaveGame.autoLoginFacebook;
                                if (facebookLoginNeeded)
                                {
                                    this.myOwner.LoginWithFacebook(delegate(bool _logged)
                                    {
                                        facebookLoginNeeded = false;
                                        alreadyLoggedInFacebook = _logged;

                                        if (!_logged)
                                        {
                                            // Si ha cancelado cerrar sesión en Facebook
                                            this.myOwner.DisconnectFromFacebook(true);
                                        }
                                    });
                                }

                                while (facebookLoginNeeded)
                                {
                                    yield return new WaitForEndOfFrame();
                                }

                                if (alreadyLoggedInFacebook)
                                {
                                    bool authenticatedWIthFacebookFinished = false;

                                    FENLAREXOnlineManager.Instance.AuthenticateWithFacebook(
                                        (bool _loginResult, bool _userSwitched, bool _newUser, string _userId, bool _forceDataCheck) =>
                                        {
                                            authenticatedWIthFacebookFinished = true;
                                            loginFinished = (_loginResult) ? true : false;
                                            loginSucceded = _loginResult;
                                            userSwitched = _userSwitched;
                                            newUser = _newUser;
                                            userId = _userId;
											forceDataCheck = _forceDataCheck;
                                        }
                                    );
                                    
                                    while (!authenticatedWIthFacebookFinished)
                                    {
                                        yield return new WaitForEndOfFrame();
                                    }
                                }
                                if (!loginSucceded)
                                {
                                    FENLAREXOnlineManager.Instance.AuthenticateWithDevice(
                                        (bool _loginResult, bool _userSwitched, bool _newUser, string _userId, bool _forceDataCheck) =>
                                        {
                                            loginFinished = true;
                                            loginSucceded = _loginResult;
                                            userSwitched = _userSwitched;
                                            newUser = _newUser;
                                            userId = _userId;
											forceDataCheck = _forceDataCheck;
                                        }
                                    );
                                }
                            }

                            this.timeOutCounter = 0;
                            while (!loginFinished && this.timeOutCounter < MAX_TIMEOUT)
                            {
                                yield return new WaitForEndOfFrame();
                                this.timeOutCounter += Time.deltaTime;
                            }

                            if (!loginSucceded)
                            {
                                this.myOwner.ContinueInitBoostrap(this);
                            }
                            else
                            {
                                if (LocalNotificationsManager.Instance.AreNotificationsEnabled())
                                {
                                    LocalNotificationsManager.Instance.ToggleNotifications(true);
                                }
                                //Comprobar multidispositivo
                                if (!FENLAREXOnlineManager.PerformingMaintenance)
                                {
                                    bool deviceRegFinished = false;
                                    bool deviceRegSuccess = false;
                                    FENLAREXOnlineManager.Instance.RegisterUserDevice(GameFSM.Instance.DeviceIdentifier, delegate (bool isMultiDevice, bool hasDeviceChanged, bool success)
                                    {
                                        deviceRegFinished = true;
                                        deviceRegSuccess = success;
                                        GameFSM.Instance.MultiDeviceMode = isMultiDevice;
                                        GameFSM.Instance.HasDeviceChanged = hasDeviceChanged;

                                    });
                                    this.timeOutCounter = 0;
                                    while (!deviceRegFinished && this.timeOutCounter < MAX_TIMEOUT)
                                    {
                                        yield return new WaitForEndOfFrame();
                                        this.timeOutCounter += Time.deltaTime;
                                    }
                                    if (!deviceRegSuccess)
                                    {
                                        this.myOwner.ContinueInitBoostrap(this);
                                        yield break;
                                    }
                                }
                                //Register Player ID (si es nuevo se genera uno, si ya existia se actualiza)
                                if (!String.IsNullOrEmpty(userId))
                                {
                                    GameFSM.userSaveGame.GetUserInfo().SetUserId(userId);
                                }

                                // Initialize online clock for counters
                                TimeManager.Instance.Initialize();

                                //Se avanza el paso de carga
                                this.myOwner.IncreaseInitializationStep();

                                //Se comprueba el shield
                                FENLAREXOnlineManager.Instance.SubtractShield(null, -1f, null);

                                // ---------------------------------------- REALIZAR ACCIONES DE INICIALIZACION ONLINE POST LOGUEO
                                bool saveGameConflictSolved = false;
                                GameData serverGameData = null;
                                UserInfo serverUserInfo = null;
                                bool userWantToOverrideLocalDataWithOnlineData = false;
                                bool facebookLoginCancelled = false;
                                //Si es un usuario de mantenimiento, el estado del mismo se inicializa directamente
                                if (FENLAREXOnlineManager.PerformingMaintenance)
                                {
                                    saveGameConflictSolved = true;
                                    userWantToOverrideLocalDataWithOnlineData = false;
                                    facebookLoginCancelled = false;
                                }
                                //Si cambié de cuenta en el servidor y el propietario "anterior" es de Facebook se pregunta si quieren cerrar sesion pillar savegame local.
                                else if (userSwitched && FENLAREXOnlineManager.Instance.LoginType == LoginTypeEnum.Facebook)
                                {
                                    this.solvingSaveGameConflictWithFacebook = true;
                                    this.myOwner.ShowOtherAccountData((SocialDataLoadResult socialDataLoadResult, UserInfo _onlineUserInfo, GameData _onlineGameData, OnlineTaskManagerData _onlineTaskData) =>
                                    {
                                        saveGameConflictSolved = true;
                                        this.solvingSaveGameConflictWithFacebook = false;

                                        if (socialDataLoadResult == SocialDataLoadResult.SocialDataSelected)
                                        {
                                            serverGameData = _onlineGameData;
                                            serverUserInfo = _onlineUserInfo;
                                            userWantToOverrideLocalDataWithOnlineData = true;
                                        }
                                        else if (socialDataLoadResult == SocialDataLoadResult.LocalDataSelected)
                                        {
                                            facebookLoginCancelled = true;
                                            this.myOwner.DisconnectFromFacebook();
                                        }
                                        else if (socialDataLoadResult == SocialDataLoadResult.LoadNotSucceeded && !newUser)
                                        { //Error al cargar el Saveload de Facebook se cancela login, no estaria guardado.
                                            facebookLoginCancelled = true;
                                            this.myOwner.DisconnectFromFacebook();
                                        }
                                    });
                                }
                                //Si son datos de usuario local de otra cuenta se overridean los datos sin preguntar.
                                else if (userSwitched && FENLAREXOnlineManager.Instance.LoginType == LoginTypeEnum.UserPass)
                                {
                                    //Si es user pass el autologin es falso
                                    GameFSM.userSaveGame.autoLoginFacebook = false;
                                    this.myOwner.LoadUserInfoBootstrap((UserInfo _onlineUserInfo, bool _userInfoSucceed) =>
                                    {
                                        if (_userInfoSucceed)
                                        {
                                            this.myOwner.LoadGameDataBootstrap(_onlineUserInfo.gameDataUploadId, (GameData _onlineGameData, bool _dataSucceed) =>
                                            {
                                                saveGameConflictSolved = true;

                                                if (_dataSucceed)
                                                {
                                                    serverGameData = _onlineGameData;
                                                    serverUserInfo = _onlineUserInfo;
                                                    userWantToOverrideLocalDataWithOnlineData = true;
                                                }
                                            });
                                        }
                                        else
                                        {
                                            if (!FENLAREXOnlineManager.PerformingMaintenance)
                                            {
                                                saveGameConflictSolved = true;
                                            }
                                        }
                                    }, 0);

                                }
                                else if (Instance.MultiDeviceMode && Instance.HasDeviceChanged || ((Instance.FirstExecution && GameFSM.instance.JustOpened) || forceDataCheck))
                                {
                                    this.myOwner.OverwriteLocalWithOnlineDataCheck((bool _overwriteLocalData, UserInfo _onlineUserInfo, GameData _onlineGameData, OnlineTaskManagerData _onlineTaskData) =>
                                        {
                                            saveGameConflictSolved = true;
                                            if (_overwriteLocalData)
                                            {
                                                serverGameData = _onlineGameData;
                                                serverUserInfo = _onlineUserInfo;
                                                userWantToOverrideLocalDataWithOnlineData = true;
                                            }
                                        });
                                }
                                //Si no inicilizan los estados de partidas y demas y se continua con el proceso
                                else
                                {
                                    saveGameConflictSolved = true;
                                }

                                while (!saveGameConflictSolved)
                                {
                                    yield return new WaitForEndOfFrame();
                                }
                                if (serverUserInfo != null && serverUserInfo.forceMaintenanceUpdate && !FENLAREXOnlineManager.PerformingMaintenance)
                                {
                                    FENLAREXOnlineManager.Instance.SetMaintenanceMode(false, true, serverUserInfo.GetUserId(false), (response) =>
                                        {
                                            serverUserInfo.forceMaintenanceUpdate = false;
                                        }
                                    );
                                }

                                while (serverUserInfo != null && serverUserInfo.forceMaintenanceUpdate && !FENLAREXOnlineManager.PerformingMaintenance)
                                {
                                    yield return new WaitForEndOfFrame();
                                }

                                //Se avanza el paso de carga
                                this.myOwner.IncreaseInitializationStep();

                                if (userWantToOverrideLocalDataWithOnlineData)
                                {
                                    this.myOwner.DoOverwrite(serverUserInfo, serverGameData, null);
                                    SaveGameManager.Instance.ForceLocalSave();
                                    while (SaveGameManager.Instance.IsSaving)
                                    {
                                        yield return new WaitForEndOfFrame();
                                    }
                                    this.myOwner.ContinueInitBoostrap(this, false, true);
                                }
                                else
                                {
                                    if (facebookLoginCancelled)
                                    {
                                        this.myOwner.ContinueInitBoostrap(this, false, true);
                                    }
                                    else
                                    {
                                        // Comprobar si hemos hecho login con facebook y o guardar o borrar
                                        if (FB.IsLoggedIn &&
                                           FENLAREXOnlineManager.Instance.LoginType == LoginTypeEnum.Facebook)
                                        {
                                            GameFSM.userSaveGame.autoLoginFacebook = true;
                                        }
                                        
                                        //Obtener datos usuario
                                        bool maintenanceModeRequestFinished = false;
                                        FENLAREXOnlineManager.Instance.GetMaintenanceMode(userId, (maintenance, response) =>
                                            {
                                                GameFSM.userSaveGame.GetUserInfo().maintenance = maintenance;
                                                maintenanceModeRequestFinished = true;
                                            }
                                        );

                                        while (!maintenanceModeRequestFinished)
                                        {
                                            yield return new WaitForEndOfFrame();
                                        }

                                        bool forceUpdateRequestFinished = false;
                                        FENLAREXOnlineManager.Instance.GetForceUpdate(
                                            (_updateInfo, _response) =>
                                            {
                                                if (_updateInfo != null && !_response.HasErrors)
                                                {
                                                    GameFSM.userSaveGame.updateInfo = _updateInfo;
                                                }
                                                forceUpdateRequestFinished = true;
                                            }
                                        );

                                        while (!forceUpdateRequestFinished)
                                        {
                                            yield return new WaitForEndOfFrame();
                                        }

                                        bool userBannedRequestFinished = false;
                                        FENLAREXOnlineManager.Instance.GetUserBanInfo(null,
                                            (BanInfo _banInfo) =>
                                            {
                                                if (_banInfo != null)
                                                {
                                                    GameFSM.userSaveGame.banInfo = _banInfo;
                                                }

                                                userBannedRequestFinished = true;
                                            }
                                        );

                                        while (!userBannedRequestFinished)
                                        {
                                            yield return new WaitForEndOfFrame();
                                        }

                                        Clan.RequestRunning = true;
                                        FENLAREXOnlineManager.Instance.GetMyClan(
                                            (Clan clan, bool success) =>
                                            {
                                                Clan.RequestRunning = false;
                                                if (success)
                                                {
                                                    Clan.Current = clan;
                                                    HelpShiftManager helpShiftInstance = this.myOwner.gameObject.GetComponent<HelpShiftManager>();
                                                    if (helpShiftInstance && helpShiftInstance.IsSetup)
                                                    {
                                                        helpShiftInstance.SetMetaDataToUser();
                                                    }
                                                }
                                            }
                                        );
                                        this.myOwner.IncreaseInitializationStep();
                                        this.myOwner.ContinueInitBoostrap(this);
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }
    }

    [Serializable]
    public class CheckCanPlayState : CommonInitializationState
    {
        static readonly string FIRST_TIME_ONLINE_REQUIRED_TITLE_KEY = "FIRST_TIME_ONLINE_REQUIRED_TITLE";
        static readonly string FIRST_TIME_ONLINE_REQUIRED_MSG_KEY = "FIRST_TIME_ONLINE_REQUIRED_MSG";

        public CheckCanPlayState() : base()
        {
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            //Comprobar espacio disponible
            bool spaceAvailable = this.myOwner.ThereIsSpaceAvailable();

            if (!spaceAvailable)
            {
                string title = RebornLocalization.Get("NO_DISK_SPACE_TITLE");
                ulong diskReqAmout = GameFSM.MIN_DISK_SPACE / (1000*1000);
                string message = RebornLocalization.Get("NO_DISK_SPACE_MSG", diskReqAmout.ToString());

                this.myOwner.prefabs.blockPlayWindow.Open(title, message, false);

                this.myOwner.ContinueInitBoostrap(this, false);
                return;
            }

            if (myOwner.requireOnlineFirstExecution && this.myOwner.FirstExecution)
            {
                string userId = GameFSM.userSaveGame.GetUserInfo().GetUserId(false);
                if (string.IsNullOrEmpty(userId))
                {
                    string title = RebornLocalization.Get(FIRST_TIME_ONLINE_REQUIRED_TITLE_KEY);
                    string message = RebornLocalization.Get(FIRST_TIME_ONLINE_REQUIRED_MSG_KEY);

                    this.myOwner.prefabs.blockPlayWindow.Open(title, message, true);

                    this.myOwner.ContinueInitBoostrap(this, false);
                    return;
                }
            }
                        
            //Comprobar modo mantenimiento
            if (GameFSM.userSaveGame.GetUserInfo().IsUnderMaintenance() && !FENLAREXOnlineManager.PerformingMaintenance)
            {
                string title = RebornLocalization.Get("MAINTENANCE_MODE_TITLE");
                string message = RebornLocalization.Get("MAINTENANCE_MODE_MSG");

                this.myOwner.prefabs.blockPlayWindow.Open(title, message, false);

                this.myOwner.ContinueInitBoostrap(this, false);
                return;
            }

            //Comprobar si el usuario está baneado
            if(GameFSM.userSaveGame.banInfo != null)
            {
                BanInfo banInfo = GameFSM.userSaveGame.banInfo;

                if (banInfo.banned)
                {
                    EventTracker.Instance.UserBanned();
                    this.myOwner.OpenBanWindow(banInfo.banReason.ToString(), banInfo.banType.ToString(), banInfo.remainingTime);
                    this.myOwner.ContinueInitBoostrap(this, false);
                    return;
                }
            }

            //Comprobar si la versión del juego es válida
            bool playForbidden = GameFSM.userSaveGame.updateInfo.playForbidden;
            if (playForbidden)
            {
                this.myOwner.prefabs.forceUpdateWindow.Open();
                this.myOwner.ContinueInitBoostrap(this, false);
                return;
            }

            this.myOwner.ContinueInitBoostrap(this, true);
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            this.myOwner.prefabs.blockPlayWindow.Close();
            this.myOwner.prefabs.forceUpdateWindow.Close(true);
            this.myOwner.prefabs.banWindow.Close();
        }
    }
    [Serializable]
    public class DownloadContentState : CommonInitializationState
    {
        private static readonly string MULTIPLAYER_VIDEO = "IntroMultiplayer.mp4";
        private static readonly string GAMEVARS_SHORTCODE = "GAMEVARS";
        public CSVCompressedDownloader compressedCSVDownloader;
        public bool allSinglePlayerEventsDownloaded = false;
        public bool allSinglePlayerEventsImagesDownloaded = false;
        
        private Coroutine downloadContentCoroutine;

        public DownloadContentState() : base()
        {
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            //Send Tracker Event
            if (this.myOwner.JustOpened)
            {
                EventTracker.Instance.Initialize(myOwner.gameVersion);
            }

            
            this.downloadContentCoroutine = this.myOwner.StartCoroutine(this.DownloadContent());

            GetSavingActivation();
        }

        private void GetSavingActivation()
        {
            ShopOffersManager.Instance.GetSavingActivation(HardCoinsSavingsController.Instance.DataReceivedFromDelta);
        }

        private IEnumerator DownloadContent()
        {
            FENLAREXOnlineManager.Instance.internetConnectionChecker.ForceCheck();
            while (FENLAREXOnlineManager.Instance.internetConnectionChecker.DoingCheck)
            {
                yield return new WaitForEndOfFrame();
            }

            bool internetConnection = FENLAREXOnlineManager.Instance.internetConnectionChecker.InternetAvailable;
            bool userIsLogged = FENLAREXOnlineManager.Instance.IsReady();

            if (!internetConnection)
            {
                this.myOwner.ContinueInitBoostrap(this);
                yield break;
            }
            
            //Se descargan los eventos
            if (userIsLogged)
            {
                MultiplayerEventsController.Instance.RetrieveMultiplayerEventsBoardEntries();

                bool requestGameVarsPropertyFinished = false;
                FENLAREXOnlineManager.Instance.GetProperties<GameVars>(DownloadContentState.GAMEVARS_SHORTCODE, (GameVars _gameVars, GetPropertyResponse _response) =>
                    {
                        requestGameVarsPropertyFinished = true;
                        if (!_response.HasErrors)
                        {
                            this.myOwner.GameVars = _gameVars;
                        }
                    }
                );

                while (!requestGameVarsPropertyFinished)
                {
                    yield return new WaitForEndOfFrame();
                }

                SinglePlayerEventsManager.Instance.DownloadActiveDateSinglePlayerEventsFromServer();
                yield return !this.allSinglePlayerEventsDownloaded;
                this.myOwner.StartCoroutine(SinglePlayerEventsManager.Instance.GetImagesFromAllEvents());
                yield return !this.allSinglePlayerEventsImagesDownloaded;
            }

            bool specialOffersFinished = false;
            ShopOffersManager.Instance.DownloadSpecialOffer(delegate (bool _success) { specialOffersFinished = true; });
            while (!specialOffersFinished)
            {
                yield return new WaitForEndOfFrame();
            }

            bool downloadStarterPack = false;
            ShopOffersManager.Instance.DownloadStarterPack(delegate (bool _success) { downloadStarterPack = true; });
            while (!downloadStarterPack)
            {
                yield return new WaitForEndOfFrame();
            }
   
            bool getAttirbutionGiftFinished = false;
            ShopOffersManager.Instance.DownloadAtributtionGift(delegate (bool _success) { getAttirbutionGiftFinished = true; });
            while (!getAttirbutionGiftFinished)
            {
                yield return new WaitForEndOfFrame();
            }

            //Se descarga los textos del juego
            if (this.myOwner.JustOpened)
            {
                bool mustDonwloadLocalizationCSVs = true;
                bool saveLocVersion = false;
                if (GameFSM.liveData != null)
                {
                    int locVersion = PlayerPrefs.GetInt("LOCALIZATION_VERSION", -1);

                    if (locVersion != GameFSM.liveData.localizationVersion ||
                        GameFSM.liveData.localizationVersion == -1)
                    {
                        saveLocVersion = true;
                    }
                    else
                    {
                        mustDonwloadLocalizationCSVs = false;
                    }
                }


                if (mustDonwloadLocalizationCSVs)
                {
                    this.myOwner.StartCoroutine(compressedCSVDownloader.DownloadAll((Dictionary<string, string[]> obj, string _name)=> 
                    {
                        Dictionary<string, string[]> csv = new Dictionary<string, string[]>();
                        if (_name == LocalInitState.LOCALIZATION_FILE_NAME)
                        {
                            csv = obj;
                        }
                        LocalizationManager.getInstance().LoadLanguage(GameFSM.userSaveGame.language, csv);
                        this.myOwner.GetComponent<VideoDownloader>().CacheVideo(MULTIPLAYER_VIDEO);
                        if (saveLocVersion)
                        {
                            PlayerPrefs.SetInt("LOCALIZATION_VERSION", GameFSM.liveData.localizationVersion);
                            PlayerPrefs.Save();
                        }
                    }, ""));
                }
                else 
                {
                    for(int i = 0; i < compressedCSVDownloader.fileBundles.Count; i++)
                    {
                        if (compressedCSVDownloader.fileBundles[i].name == LocalInitState.LOCALIZATION_FILE_NAME)
                        {
                            compressedCSVDownloader.LoadFromFilesystem(compressedCSVDownloader.fileBundles[i], (Dictionary<string, string[]> obj, string _name) =>
                            {
                                Dictionary<string, string[]> csv = new Dictionary<string, string[]>();
                                csv = obj;
                            
                                LocalizationManager.getInstance().LoadLanguage(GameFSM.userSaveGame.language, csv);
                                this.myOwner.GetComponent<VideoDownloader>().CacheVideo(MULTIPLAYER_VIDEO);
                            });
                        }
                    }
                }
            }

            this.myOwner.IncreaseInitializationStep();
            this.myOwner.ContinueInitBoostrap(this);
        }

        public override void Interrupt()
        {
            base.Interrupt();
            this.myOwner.StopCoroutine(this.downloadContentCoroutine);
        }
    }
    [Serializable]
    public class GraphicsConfigurationState : CommonInitializationState
    {
        private const string PERFORMANCE_SCENE_NAME_FOR_ANDROID = "PerformanceSceneAndroid";

        private FPSQualityAutoSetting autoSettings;
        private bool isDetectingQuality;

        public bool GraphicConfigurationDone { get; private set; }

        public GraphicsConfigurationState() : base()
        {     
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            this.isDetectingQuality = false;

            float musicVol = (!GameFSM.userSaveGame.music) ? 0 : SoundManager.Instance.defaultMusicVolume;
            SoundManager.Instance.SetMusicVolume(musicVol);

            float fxVol = (!GameFSM.userSaveGame.fx) ? 0 : SoundManager.Instance.defaultFXVolume;
            SoundManager.Instance.SetFXVolume(fxVol);

            //*********************************GRAPHICS OPTIONS********************************************//
#if ONLY_RUN_ON_DEVICES
            if (!GameFSM.userSaveGame.hasChangedGraphicOptions)
            {
                this.isDetectingQuality = true;
                    SceneManager.LoadScene(GraphicsConfigurationState.PERFORMANCE_SCENE_NAME_FOR_ANDROID, LoadSceneMode.Additive);
            }
            else
            {
                this.GraphicConfigurationDone = true;
                this.myOwner.ContinueInitBoostrap(this);
            }
#else 
            this.GraphicConfigurationDone = true;
            this.myOwner.ContinueInitBoostrap(this);
#endif
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            QualitySettingsConfigurator.Instance.Initialize();

            if (!this.GraphicConfigurationDone)
            {
                GameFSM.userSaveGame.hasChangedGraphicOptions = false;
            }
        }

        public override void Update()
        {
            base.Update();
            if (this.isDetectingQuality)
            {
                if (this.autoSettings == null)
                {
                    this.autoSettings = UnityEngine.Object.FindObjectOfType<FPSQualityAutoSetting>();
                    if (this.autoSettings != null)
                    {
                        this.autoSettings.Initialize();
                    }
                }

                if (this.autoSettings != null &&
                    this.autoSettings.HasFinished)
                {
                    this.FinishGraphicConfigurationForAndroid();
                    this.myOwner.ContinueInitBoostrap(this);
                }
            }
        }

        public override void Interrupt()
        {
            base.Interrupt();

            if (this.isDetectingQuality)
            {
                SceneManager.UnloadSceneAsync(GraphicsConfigurationState.PERFORMANCE_SCENE_NAME_FOR_ANDROID);
            }
        }

        private void FinishGraphicConfigurationForAndroid()
        {
            this.GraphicConfigurationDone = true;
            this.isDetectingQuality = false;
            float multiplier = this.autoSettings.GetResolutionMulitplier();
            QualitySettingsConfigurator.QualitySelector quality = this.autoSettings.GetQuality();
            this.myOwner.prefabs.qualitySettingsConfigurator.SetQuality(quality, multiplier);
            GameFSM.userSaveGame.hasChangedGraphicOptions = true;
            SceneManager.UnloadSceneAsync(PERFORMANCE_SCENE_NAME_FOR_ANDROID);
        }
    }
    [Serializable]
    public class FinalInitCallBeforePlayingState : CommonInitializationState
    {
        public FinalInitCallBeforePlayingState() : base()
        {
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            if (this.myOwner.JustOpened)
            {
                HelpShiftManager helpShiftManager = this.myOwner.gameObject.GetComponent<HelpShiftManager>();
                if (helpShiftManager != null)
                {
                    helpShiftManager.Inititialize();
                }

                ShopManager.Instance.Init();
            }

            bool changed = GameFSM.userSaveGame.GetUserInfo().CheckSeasonChangeOperations(MatchsFactory.Instance.leagueEvent, GameFSM.liveData.seasonIndex);
            if (changed)
            {
                RequireSaveAfterInit = true;
            }

            this.myOwner.ContinueInitBoostrap(this);
        }
    }

    // Transversal GAME FSM States ----------------------------------------------------------------------------------------------
    [Serializable]
    public class GameGoToBackgroundState : FSM.FSMState
    {
        private GameFSM myOwner;

        public override void Init()
        {
            base.Init();
            this.myOwner = this.owner as GameFSM;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            if (this.myOwner.dateTimeToSkipInitialization == null && 
                !FENLAREXOnlineManager.PerformingMaintenance)
            {
                FENLAREXOnlineManager.Instance.internetConnectionChecker.Reset();
            }
        }
    }
    [Serializable]
    public class GameState : FSM.FSMState
    {
        public bool isLoadingState;
        protected GameFSM myOwner;

        public override void Init()
        {
            base.Init();
            this.myOwner = this.owner as GameFSM;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            if (!this.isLoadingState)
            {
                this.myOwner.IsExitting = false;
            }

            this.myOwner.lastEnteredState = this.myOwner.fsm.GetCurrentState();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            if (!this.isLoadingState)
            {
                this.myOwner.IsExitting = true;
            }
        }
    }
    [Serializable]
    public class DeveloperSceneState : GameFSM.GameState
    {
        public DeveloperSceneState() : base()
        { }

        public override void Enter(Hashtable _parameters)
        {
            bool equalState = this.myOwner.LastEnteredStateIsEqualTo(this);
            base.Enter(_parameters);
            if (equalState) // Hack for Retry button (from Complete or Fail screens)
            {
                return;
            }

            if (GameFSM.SceneInitialized != null)
            {
                GameFSM.SceneInitialized(GameFSM.userSaveGame.user);
            }

            this.myOwner.EndLoadingScreen();
        }
    }
    [Serializable]
    public class LoadingState : GameFSM.GameState
    {
        public const string GO_TO_INITIALIZATION_PARAMETER = "toInitialization";
        public GameFSM.GameState nextState;
        public Hashtable _newStateParameters;
        public bool VolatileSkipLoading;
        private EventSystem myEventSystem;
        private bool toInitializationBeacuseOfInterruption;

        public string PreviousScene { get; private set; }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            
            
            this.toInitializationBeacuseOfInterruption = false;
            if (_parameters.ContainsKey(GO_TO_INITIALIZATION_PARAMETER))
            {
                this.toInitializationBeacuseOfInterruption = true;
            }
            else
            {
            
                string currentSceneName = SceneManager.GetActiveScene().name;
                this.PreviousScene =
                    (currentSceneName != "Empty") ? currentSceneName : this.PreviousScene;
                RandomReward.ClearCache();

                this._newStateParameters = _parameters;
                if (_parameters.ContainsKey("nextState"))
                {
                    this.nextState = _parameters["nextState"] as GameFSM.GameState;
                    this._newStateParameters.Remove("nextState");
                }

                if (GameFSM.SceneExit != null)
                {
                    GameFSM.SceneExit();
                }
            }

            this.myEventSystem = EventSystem.current;
            this.myEventSystem.enabled = false;

            SceneLoader.OnSceneLoaded += this.OnSceneLoad;
            SceneLoader.OnPreSceneLoaded += this.OnPreSceneLoad;
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            SceneLoader.OnSceneLoaded -= this.OnSceneLoad;
            SceneLoader.OnPreSceneLoaded -= this.OnPreSceneLoad;

            this.myEventSystem.enabled = true;
        }

        private void OnPreSceneLoad()
        {
            SoundManager.Instance.ClearGeneralAudioSources();
        }

        public void OnSceneLoad()
        {
            SoundManager.Instance.PrepareAudioSources();
            this.fsm.ChangeState(this.nextState, this._newStateParameters);
            if (this.toInitializationBeacuseOfInterruption)
            {
                this.myOwner.PartialInitBoostrap("Interrupted loading has ended");
            }
        }
    }

    // Specified GAME FSM States ----------------------------------------------------------------------------------------------
    [Serializable]
    public class CityState : GameState
    {
        public bool removeAllObstacles;

        public UserInfo UserInfo { get; private set; }

        public override void Enter(Hashtable _parameters)
        {
            bool equalState = this.myOwner.LastEnteredStateIsEqualTo(this);
            base.Enter(_parameters);
            if (equalState) // Hack for Retry button (from Complete or Fail screens)
            {
                return;
            }

            GameData spectatingCity = null;
            this.UserInfo = null;

            if (_parameters != null)
            {
                if (_parameters.ContainsKey("city"))
                {
                    spectatingCity = _parameters["city"] as GameData;
                }                

                if (_parameters.ContainsKey("user"))
                {
                    this.UserInfo = _parameters["user"] as UserInfo;
                }
            }

            if (this.UserInfo != null &&
                this.UserInfo.GetUserId(false) != GameFSM.userSaveGame.user.GetUserId(false))
            {
                this.myOwner.isSpectator = true;
            }
            else
            {
                this.myOwner.isSpectator = false;
            }

            if (spectatingCity == null ||
                this.UserInfo == null)
            {
                spectatingCity = GameFSM.gameData;
                this.UserInfo = GameFSM.userSaveGame.user;
            }
            
            //Create TaskManager object
            if (!myOwner.isSpectator)
            {
                if (this.myOwner.prefabs.taskManager != null &&
                FindObjectOfType<FENLAREXTaskManager>() == null)
                {
                    Instantiate(this.myOwner.prefabs.taskManager);
                    DontDestroyOnLoad(Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.gameObject);
                }
            }

            CityManager.Instance.Initialize(spectatingCity);
            FENLAREXResourcesManager resourcesController = FENLAREXResourcesManager.Instance;
            resourcesController.OverwriteCapacities(CityManager.Instance.GetAllMaxCapacities());

            Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.Load(spectatingCity.taskSaveGame, CityManager.Instance.cityEntities);
            CityNPCsManager.Instance.Initialize();

            if (GameFSM.SceneInitialized != null)
            {
                GameFSM.SceneInitialized(this.UserInfo);
            }

            if(!GameFSM.instance.isSpectator)             
                this.myOwner.currentStateTutorial = Tutorial.Init();

            this.myOwner.EndLoadingScreen();

            ThumbnailManager.Instance.Initialize();

            //Control the Music Volume between module. THIS IS TEMPORAL!!
            float musicVol = (!GameFSM.userSaveGame.music) ? 0 : SoundManager.Instance.defaultMusicVolume;
            SoundManager.Instance.SetMusicVolume(musicVol);
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            if (CityManager.Instance != null)
            {
                CityManager.Instance.ExitScene();
            }
        }
    }
    [Serializable]
    public class CombatState : GameFSM.GameState
    {
        public const string SP_EVENT_PARAMETER = "SinglePlayerEvent";

        public const string SP_EVENT_STAGEINDEX_PARAMETER = "SinglePlayerEventStageIndex";
        [Header("Test Match")]
        public bool testMatch;
        public BaseMatch exampleMatch;

        [Header("Test Replay")]
        public bool testReplay;
        public TextAsset exampleSerializedReplay;

        [Header("Test SinglePlayerEvent")]
        public bool testSinglePlayerEvent;
        public string singlePlayerEventTestId;
        public int singlePlayerEventTestStageIndex;

        [NonSerialized] public MatchResult lastCombatResult;
        private MatchSnapshot matchSnapshot;
        private MatchResult matchResultReplay;
        private SerializableSinglePlayerEvent singlePlayerEvent;
        public bool ExploreMode { get; private set; }
        public bool StagePaid { get; private set; }

        public override void Enter(Hashtable _parameters)
        {
            bool equalState = this.myOwner.LastEnteredStateIsEqualTo(this);
            base.Enter(_parameters);
            if (equalState) // Hack for Retry button (from Complete or Fail screens)
            {
                return;
            }

            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            //COntrol the Music Volume between module. THIS IS TEMPORAL!!
            float musicVol = (!GameFSM.userSaveGame.music) ? 0 : SoundManager.Instance.defaultMusicVolume;
            SoundManager.Instance.SetMusicVolume(musicVol);

            ThumbnailManager.Instance.Initialize();

            matchResultReplay = null;
            matchSnapshot = null;
            this.singlePlayerEvent = null;
            this.ExploreMode = _parameters != null && _parameters.Contains("exploreMode") && (bool)_parameters["exploreMode"];
            this.StagePaid = _parameters != null && _parameters.Contains("stagePaid") && (bool)_parameters["stagePaid"];
            if (Reborn.TaskManaging.TaskManager<TaskTypes>.Instance != null)
            {
                GameObject.Destroy(Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.gameObject);
            }

            bool matchRecovered = false;
            int spEventStageIndex = 0;

            if (_parameters != null && _parameters.Contains(SP_EVENT_PARAMETER))
            {
                this.singlePlayerEvent = (SerializableSinglePlayerEvent)_parameters[SP_EVENT_PARAMETER];
                spEventStageIndex = (int)_parameters[SP_EVENT_STAGEINDEX_PARAMETER];
                matchRecovered = true;
            }

            if (_parameters != null && _parameters.Contains("matchResultReplay"))
            {
                this.matchResultReplay = (MatchResult)_parameters["matchResultReplay"];
                matchRecovered = true;
            } else if (_parameters != null && _parameters.Contains("matchSnapshot"))
            {
                this.matchSnapshot = (MatchSnapshot)_parameters["matchSnapshot"];
                matchRecovered = true;
            }

            bool allowsDebugElapsingPower = Debug.isDebugBuild || DeveloperMenu.DeveloperMenuEnabled;
            if (!matchRecovered)
            {
                if (allowsDebugElapsingPower)
                {
                    if (this.testMatch && this.exampleMatch != null)
                    {
                        this.matchSnapshot = MatchsFactory.Instance.GenerateMatchSnapshot(this.exampleMatch, MatchDifficulties.NORMAL, true);
                    }
                    else if (this.testReplay && this.exampleSerializedReplay != null)
                    {
                        this.matchResultReplay = FENLAREXSerializator<MatchResult>.Deserialize(this.exampleSerializedReplay.bytes);
                    }
                    else if (testSinglePlayerEvent && !string.IsNullOrEmpty(this.singlePlayerEventTestId))
                    {
                        this.singlePlayerEvent = SinglePlayerEventsManager.Instance.SearchActiveEvent(this.singlePlayerEventTestId);
                        spEventStageIndex = this.singlePlayerEventTestStageIndex;
                    }
                    else
                    {
                        this.matchSnapshot = MatchsFactory.Instance.GenerateDefaultDevelopmentMatch(MatchDifficulties.NORMAL);
                        MatchsFactory.Instance.CompleteSnapshotWithCombatMode(MatchsFactory.Instance.defaultDevelopmentMatch, ref this.matchSnapshot);
                        this.exampleMatch = this.matchSnapshot.LoadBaseMatch<DevelopmentMatch>();
                    }
                }
            }

            if (this.singlePlayerEvent != null)
            {
                this.InitializedSinglePlayerEventCombat(this.singlePlayerEvent, spEventStageIndex);
            }
            else if (this.matchResultReplay != null)
            {
                this.InitializeCombatForReplay(this.matchResultReplay);
            }
            else if (this.matchSnapshot != null)
            {
                this.InitializeNormalCombat(this.matchSnapshot);
            }

            //Initialize Tutorial System For Combat mode
            myOwner.currentStateTutorial = Tutorial.Init();

            if (GameFSM.SceneInitialized != null)
            {
                GameFSM.SceneInitialized(GameFSM.userSaveGame.user);
            }
        }

        public void InitializeNormalCombat(MatchSnapshot _matchSnapshot)
        {
            CombatManager.Instance.Initialize(this.matchSnapshot, this.ExploreMode);
        }

        public void InitializedSinglePlayerEventCombat(SerializableSinglePlayerEvent _event, int _stageIndex)
        {
            if (this.singlePlayerEvent.chainedMatches.IsConfigured)
            {
                SinglePlayerEventData singlePlayerEventData = GameFSM.gameData.GetSinglePlayerEventData(_event.GetId());
                if (singlePlayerEventData != null && !GameFSM.gameData.IsJoinedToSinglePlayerEvent(_event.GetId()))
                {
                    GameFSM.gameData.JoinToSinglePlayerEvent(_event);
                }

                MatchsFactory.GenerationDataForSnapshots generationData = null;
                if (singlePlayerEventData != null)
                {
                    if (singlePlayerEventData.generationDataForSnapshots == null)
                    {
                        generationData = new MatchsFactory.GenerationDataForSnapshots();
                        float flexPower = 0f;
                        float fixedPower = 0f;
                        generationData.minPower = MatchsFactory.Instance.GetCombatPowerBasedOnUserFighters(true, -1f, MatchDifficulties.NORMAL, out flexPower);
                        generationData.maxPower = MatchsFactory.Instance.GetCombatPowerBasedOnUserFighters(true, 1f, MatchDifficulties.NORMAL, out fixedPower);
                        generationData.minLootMetaLevel = MatchsFactory.Instance.GetCombatLootMetalevelBasedOnUserFighters(-1f);
                        generationData.maxLootMetaLevel = MatchsFactory.Instance.GetCombatLootMetalevelBasedOnUserFighters(1f);
                        generationData.fixedSeed = _event.fixedSeed;
                        generationData.hqLevel = singlePlayerEventData.playerHqLevelWhenJoined;
                        singlePlayerEventData.generationDataForSnapshots = generationData;
                    }
                    else
                    {
                        generationData = singlePlayerEventData.generationDataForSnapshots;
                    }
                }
                MatchSnapshot stageSnapshot = _event.GenerateStageMatchSnapshot(_stageIndex, generationData);
                if (stageSnapshot != null)
                {
                    CombatManager.Instance.InitializeForChainedMatch(this.singlePlayerEvent.chainedMatches, stageSnapshot);
                }
            }
        }

        public void InitializeCombatForReplay(MatchResult _result)
        {
            CombatManager.Instance.InitializeForReplay(this.matchResultReplay);
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            Screen.sleepTimeout = -2;
        }
    }
    [Serializable]
    public class MapState : GameFSM.GameState
    {
        public override void Enter(Hashtable _parameters)
        {
            bool equalState = this.myOwner.LastEnteredStateIsEqualTo(this);
            base.Enter(_parameters);
            if (equalState) // Hack for Retry button (from Complete or Fail screens)
            {
                return;
            }

            MapManager.Instance.Initialize();

            myOwner.currentStateTutorial = Tutorial.Init();

            if (GameFSM.SceneInitialized != null)
            {
                GameFSM.SceneInitialized(GameFSM.userSaveGame.user);
            }

            //Control the Music Volume between module. THIS IS TEMPORAL!!
            float musicVol = (!GameFSM.userSaveGame.music) ? 0 : SoundManager.Instance.defaultMusicVolume;
            SoundManager.Instance.SetMusicVolume(musicVol);
            ThumbnailManager.Instance.Initialize();
            this.myOwner.EndLoadingScreen();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            if (Reborn.TaskManaging.TaskManager<TaskTypes>.Instance != null)
            {
                GameObject.Destroy(Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.gameObject);
            }

            if (MapManager.Instance != null)
            {
                MapManager.Instance.ExitScene();
            }
        }
    }

    [Serializable]
    public class ClanWarsState : GameFSM.GameState
    {
        public override void Enter(Hashtable _parameters)
        {
            bool equalState = this.myOwner.LastEnteredStateIsEqualTo(this);
            base.Enter(_parameters);
            if (equalState) // Hack for Retry button (from Complete or Fail screens)
            {
                return;
            }

            this.myOwner.StartCoroutine(GetClanWarsDataAndStartScene());
        }

        public IEnumerator GetClanWarsDataAndStartScene()
        {
            if (ClanWarsManager.Instance.ClanWarState != ClanWarState.InWar && ClanWarsManager.Instance.ClanWarState != ClanWarState.InPreview)
            {
                SceneLoader.ForceCanLoad();
                this.myOwner.GoToCityScene();
                yield break;
            }

            ClanWarsManager.Instance.GetClanWarsDetails();
            while (ClanWarsManager.Instance.IsRequestingDetails())
            {
                yield return null;
            }

            ClanWarsScene.Instance.Initialize();

            this.myOwner.currentStateTutorial = Tutorial.Init();

            if (GameFSM.SceneInitialized != null)
            {
                GameFSM.SceneInitialized(GameFSM.userSaveGame.user);
            }

            float musicVol = (!GameFSM.userSaveGame.music) ? 0 : SoundManager.Instance.defaultMusicVolume;
            SoundManager.Instance.SetMusicVolume(musicVol);

            ThumbnailManager.Instance.Initialize();
            this.myOwner.EndLoadingScreen();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            if (Reborn.TaskManaging.TaskManager<TaskTypes>.Instance != null)
            {
                GameObject.Destroy(Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.gameObject);
            }

            if (Blackboard.Instance != null && CameraBehaviour.Instance != null)
            {
                Blackboard.Instance.clanWarsMapCamPos = CameraBehaviour.Instance.transform.position;
            }
            
            FENLAREXWindow.CloseAll();
        }
    }

    [Serializable]
    public class RestartState : GameFSM.GameState
    {
        public const string SCENE_NAME_PARAM_KEY = "NextScene";
        private static readonly List<string> exceptions = new List<string>
        {
            "GameFSM",
            "[DOTween]",
            "LoadingScene",
            "DefaultTransition(Clone)",
            "ShopManager",
            "Adjust",
            "AdjustPurchase",
            "DeltaDNA.DDNA",
            "FacebookLogin",
            "prime[31]",
            "Reporter",
            "DebugErrorController",
            "BlockPlayWindow",
            "FabricInit",                          
            "CrashlyticsInit",
            "QualitySettingsConfigurator",
            "TimeManager",
            "Trophit(Clone)",
            "imageDownloader",
            "DeltaDNAAds.DDNASmartAds",
            "AppsFlyerTrackerCallbacks",
            "ResourcesManager",
            "GameSparksUnity",
            "ChestRewardGenerator",
            "Unity IAP",
            "IAPUtil",
            "PurchaseInfoWindow"
        };

        private string nextScene;
        private Hashtable parameters;
        private bool waitingSaveGameEnds;

        public override void Enter(Hashtable _parameters)
        {
            this.parameters = _parameters;
            this.waitingSaveGameEnds = false;


            if (SaveGameManager.Instance.IsSaving)
            {
                this.waitingSaveGameEnds = true;
            }
            else
            {
                this.RestartOperations();
            }
        }

        public override void Update()
        {
            base.Update();
            if (this.waitingSaveGameEnds && !SaveGameManager.Instance.IsSaving)
            {
                this.waitingSaveGameEnds = false;
                this.RestartOperations();
            }
        }

        private void RestartOperations()
        {
            if (this.parameters.ContainsKey(SCENE_NAME_PARAM_KEY))
            {
                this.nextScene = (string) this.parameters[SCENE_NAME_PARAM_KEY];
            }

            if (string.IsNullOrEmpty(this.nextScene))
            {
                if (DeveloperMenu.DeveloperMenuEnabled)
                {
                    this.nextScene = "DeveloperScene";
                }
                else
                {
                    this.nextScene = "Splash";
                }
            }
            foreach (MonoBehaviour monoB in GameObject.FindObjectsOfType<MonoBehaviour>())
            {
                if (monoB == null)
                {
                    continue;
                }
                if (!exceptions.Contains(monoB.gameObject.name) && monoB.transform.parent == null)
                {
                    GameObject.DestroyImmediate(monoB.gameObject);
                }
            }
            GameObject.DestroyImmediate(GameFSM.Instance.gameObject);
            GameFSM.Instance = null;
            SaveGameManager.DestroySingleton();
            GameFSM.SceneExit = null;
            GameFSM.SceneInitialized = null;
            GameFSM.OnInitializationProgressChange = null;
            GameFSM.OnOnlineInitialized = null;
            GameFSM.OnLoginStarts = null;
            FENLAREXWindow.Reset();
            foreach(Transform trn in GameObject.FindObjectsOfType<Transform>())
            {
                if (!exceptions.Contains(trn.gameObject.name) && trn.parent == null)
                {
                    GameObject.DestroyImmediate(trn.gameObject);

                }
            }

            LocalSaveGame<GameData>.OverwriteData(null);
            LocalSaveGame<OnlineTaskManagerData>.OverwriteData(null);
            LocalSaveGame<UserLocalData>.OverwriteData(null);

            UnityEngine.SceneManagement.SceneManager.LoadScene(this.nextScene);
        }
    }

    [Serializable]
    public class MultiplayerCombatHandshakeState : GameFSM.GameState
    {
        private static readonly int MAX_RETIRES = 3;
        private static readonly int MATCHAMKING_NUM_RESULTS = 18;

        public bool generateDummyMatchIfNoEnemies;
        public LeagueEvent leagueEvent;
        private MultiplayerEvent multiplayerEvent;
        private List<EnemyCandidate> enemiesCandidates = new List<EnemyCandidate>();
        private List<EnemyCandidate> alreadyDiscartedCandidates = new List<EnemyCandidate>();
        private EnemyCandidate nextCandidate;
        private int enemiesCandidatesIndex = -1;
        private Coroutine downloadCoroutine;
        private MatchDifficulties matchDifficulty;

        private bool firstCandidate;
        private int candidateLimit;
        private int totalCandidatesNumber;
        private int newOpponentRequestCounter = 0;
        private string idOfMatchResultSummaryIfRevenge;
        private bool interrupted = false;

        class EnemyCandidate
        {
            public string UserId { get; private set; }

            public EnemyCandidate(string _userId)
            {
                this.UserId = _userId;
            }

            public EnemyCandidate(LeaderboardPlayerInfo _leaderboardPlayerInfo)
            {
                this.UserId = _leaderboardPlayerInfo.userId;
            }

            public override string ToString()
            {
                return String.Format("[EnemyCandidate: UserId={0}]", this.UserId);
            }
        }


        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            this.interrupted = false;
            this.nextCandidate = null;
            this.downloadCoroutine = null;
            this.idOfMatchResultSummaryIfRevenge = null;

            if (_parameters.ContainsKey("firstCandidate"))
            {
                this.firstCandidate = (bool)_parameters["firstCandidate"];
            }
            if (this.firstCandidate)
            {
                this.newOpponentRequestCounter = 0;
            }
            else
            {
                this.newOpponentRequestCounter++;
            }
            if (_parameters.ContainsKey("MultiplayerEvent"))
            {
                MultiplayerEvent candidateMultiplayerEvent = (MultiplayerEvent)_parameters["MultiplayerEvent"];
                if (candidateMultiplayerEvent != this.multiplayerEvent)
                {
                    this.ResetCandidates(true);
                }
                this.multiplayerEvent = candidateMultiplayerEvent;
            }
            else
            {
                this.multiplayerEvent = null;
            }

            if (this.multiplayerEvent == null)
            {
                return;
            }

            string eventId = this.multiplayerEvent.GetName();
            GameFSM.gameData.ClearLastFights(eventId, this.multiplayerEvent.secondsToAttackSamePlayer, TimeManager.Instance.GetServerTime());

            if (_parameters.Contains("matchDifficulty"))
            {
                this.matchDifficulty = (MatchDifficulties)_parameters["matchDifficulty"];
            }

            if (_parameters.ContainsKey("enemyUserId"))
            {
                string enemyUserId = (string)_parameters["enemyUserId"];
                if (!string.IsNullOrEmpty(enemyUserId))
                {
                    EnemyCandidate enemyCandidate = new EnemyCandidate(enemyUserId);
                    this.idOfMatchResultSummaryIfRevenge = (string)_parameters["idOfMatchResultSummaryIfRevenge"];
                    if(!this.enemiesCandidates.Exists(x => x.UserId == enemyCandidate.UserId) || this.idOfMatchResultSummaryIfRevenge != null)
                    { 
                        this.ResetCandidates(true);
                        this.enemiesCandidates.Add(enemyCandidate);
                        this.totalCandidatesNumber = this.enemiesCandidates.Count;
                    }
                }
            }
            if (this.enemiesCandidates.Count > 0 && this.HasNextCandidate())
            {
                this.nextCandidate = this.GetNextCandidate();
                this.downloadCoroutine = this.myOwner.StartCoroutine(this.DownloadEnemyInfo(this.nextCandidate, this.multiplayerEvent.GetName(), 0,
                                                                    this.idOfMatchResultSummaryIfRevenge));
            }
            else
            {
                if (this.enemiesCandidates.Count > 0 )
                {
                    this.alreadyDiscartedCandidates.AddRange(this.enemiesCandidates);
                    this.ResetCandidates(false);
                }
                int powerMatchmakingValue = this.multiplayerEvent.GetTotalPower(this.matchDifficulty);
                int fame = GameFSM.userSaveGame.GetUserInfo().GetFame(false);
                FENLAREXOnlineManager.Instance.MatchmakingRetrievePlayerByDifficulty
                (
                    this.multiplayerEvent.matchmakingLeaderboard.leaderboardName,
                    powerMatchmakingValue, fame,
                    MATCHAMKING_NUM_RESULTS,
                    this.multiplayerEvent.ignoreOnlinePlayersForMatchmaking,
                    this.multiplayerEvent.useShield,
                    delegate (List<LeaderboardPlayerInfo> _enemiesFromLeaderboard)
                    {
                        if (_enemiesFromLeaderboard != null && _enemiesFromLeaderboard.Count > 0)
                        {
                            _enemiesFromLeaderboard.RemoveAll(x => this.alreadyDiscartedCandidates.Exists(y => y.UserId == x.userId));
                            DateTime dateTimeNow = TimeManager.Instance.GetServerTime();
                            int score1 = this.multiplayerEvent.GetScore1(this.multiplayerEvent.matchmakingLeaderboard.leaderboardName);
                            int score2 = this.multiplayerEvent.GetScore2(this.multiplayerEvent.matchmakingLeaderboard.leaderboardName);
                            for (int i = 0; i < _enemiesFromLeaderboard.Count; i++)
                            {
                                LeaderboardPlayerInfo enemy = _enemiesFromLeaderboard[i];
                                if (this.multiplayerEvent.score1.isPower &&
                                    !this.multiplayerEvent.score1.PlayerHasValidScore(powerMatchmakingValue, enemy.score1))
                                {
                                    _enemiesFromLeaderboard.RemoveAt(i);
                                    i--;
                                }
                                else if (this.multiplayerEvent.score2.isPower &&
                                         !this.multiplayerEvent.score2.PlayerHasValidScore(powerMatchmakingValue, enemy.score2))
                                {
                                    _enemiesFromLeaderboard.RemoveAt(i);
                                    i--;
                                }
                                else if (GameFSM.gameData.CheckLastFight(eventId, enemy.userId, dateTimeNow).TotalSeconds < 
                                        this.multiplayerEvent.secondsToAttackSamePlayer)
                                {
                                    _enemiesFromLeaderboard.RemoveAt(i);
                                    i--;
                                }
                            }

                            if (_enemiesFromLeaderboard.Count == 0)
                            {
                                this.ActionsWhenNoCandidates(this.idOfMatchResultSummaryIfRevenge != null);
                                return;
                            }

                            this.Shuffle(_enemiesFromLeaderboard);

                            for (int i = 0; i < _enemiesFromLeaderboard.Count; i++)
                            {
                                this.enemiesCandidates.Add(new EnemyCandidate(_enemiesFromLeaderboard[i]));
                            }
                            this.totalCandidatesNumber = this.enemiesCandidates.Count;
                            
                            this.nextCandidate = this.GetNextCandidate();
                            this.downloadCoroutine = this.myOwner.StartCoroutine(this.DownloadEnemyInfo(this.nextCandidate,
                                                                                                           this.multiplayerEvent.GetName()));
                        }
                        else
                        {
                            this.ActionsWhenNoCandidates(this.idOfMatchResultSummaryIfRevenge != null);
                        }                        
                    });
            }
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            if (this.downloadCoroutine != null)
            {
                this.myOwner.StopCoroutine(this.downloadCoroutine);
            }
        }

        public void ResetCandidates(bool _resetAll)
        {
            this.enemiesCandidates.Clear();
            this.enemiesCandidatesIndex = -1;
            if (_resetAll)
            {
                this.alreadyDiscartedCandidates.Clear();
            }
        }

        private void TryWithNextCandidate(bool _forceFinish)
        {
            if (this.downloadCoroutine != null)
            {
                this.myOwner.StopCoroutine(this.downloadCoroutine);
            }

            if (_forceFinish)
            {
                this.nextCandidate = null;
            }
            else
            {
                this.nextCandidate = this.GetNextCandidate();
            }
            if (this.nextCandidate == null)
            {
                this.ActionsWhenNoCandidates(_forceFinish);
                return;
            }
            
            this.downloadCoroutine = this.myOwner.StartCoroutine(this.DownloadEnemyInfo(this.nextCandidate, this.multiplayerEvent.GetName()));
        }

        private void ActionsWhenNoCandidates(bool _forceFinish)
        {
            this.ResetCandidates(true);
            if (this.generateDummyMatchIfNoEnemies && this.multiplayerEvent.HasOpponentSearchLimit(this.matchDifficulty))
            {
                int maxTries = this.multiplayerEvent.GetOpponentSearchLimit(this.matchDifficulty);
                if (this.newOpponentRequestCounter >= maxTries)
                {
                    _forceFinish = true;
                }
            }
            if (this.generateDummyMatchIfNoEnemies && !_forceFinish)
            {
                FENLAREXOnlineManager.Instance.GetServerTime(delegate (DateTime? _serverDateTime)
                {
                    if (_serverDateTime != null)
                    {
                        MatchSnapshot matchSnapshot = MatchsFactory.Instance.GenerateOnlineMatchWithDummyEnemy(
                                                                                                this.multiplayerEvent,
                                                                                                (DateTime)_serverDateTime,
                                                                                                this.matchDifficulty);
                        this.StartCombat(matchSnapshot);
                    }
                    else
                    {
                        SceneLoader.ForceCanLoad();
                        this.myOwner.GoToCityScene();
                    }
                });
                return;
            }
        
            SceneLoader.ForceCanLoad();
            this.myOwner.GoToCityScene();
        }        

        private EnemyCandidate GetNextCandidate()
        {
            ++this.enemiesCandidatesIndex;
            if (this.enemiesCandidatesIndex >= this.totalCandidatesNumber)
            {
                return null;
            }
            return this.enemiesCandidates[enemiesCandidatesIndex];
        }

        private IEnumerator DownloadEnemyInfo(EnemyCandidate _enemyCandidate, string _eventId, int _retries = 0, string _idOfMatchResultSummaryIfRevenge = null)
        {
            UserInfo enemyUserInfo = null;
            bool enemyUserInfoEnd = false;
            FENLAREXOnlineManager.Instance.DownloadUserInfo(
                (UserInfo _enemyInfoFromOnline, bool _succeded) =>
                {
                    if (_succeded)
                    {
                        enemyUserInfo = _enemyInfoFromOnline;
                    }
                    enemyUserInfoEnd = true;
                },
                _enemyCandidate.UserId);

            yield return new WaitWhile( () => { return !enemyUserInfoEnd; });

            if (enemyUserInfo == null ||
                (enemyUserInfo != null &&
                 (!enemyUserInfo.IsTakingPartInEvent(this.leagueEvent.name) ||
                   enemyUserInfo.compatibilityVersion != GameFSM.userSaveGame.user.compatibilityVersion)))
            {
                TryWithNextCandidate(_idOfMatchResultSummaryIfRevenge != null);
                yield break;
            }

            if (enemyUserInfo.gameDataUploadId == null)
            {
                TryWithNextCandidate(_idOfMatchResultSummaryIfRevenge != null);
                yield break;
            }

            GameData enemyGameData = null;
            bool enemyGameDataEnd = false;
            FENLAREXOnlineManager.Instance.DownloadSaveGameByUploadId(
                enemyUserInfo.gameDataUploadId,
                (GetUploadedResponse uploadedResponse, byte[] gameDataBytes) =>
                {
                    if (!uploadedResponse.HasErrors)
                    {
                        if (gameDataBytes != null)
                        {
                            bool serializationSucces = false;
                            enemyGameData = FENLAREXSerializator<GameData>.TryToDeserialize(gameDataBytes, out serializationSucces, ConversionMode.None);
                        }
                    }
                    enemyGameDataEnd = true;
                });

            DateTime? serverDateTime = null;
            bool serverTimeEnd = false;
            FENLAREXOnlineManager.Instance.GetServerTime(
                (DateTime? _serverDateTime) =>
                {
                    if (_serverDateTime != null)
                    {
                        serverDateTime = _serverDateTime;
                    }

                    serverTimeEnd = true;
                });
            
            yield return new WaitWhile( () => { return !enemyGameDataEnd || !serverTimeEnd; });

            //Update Multiplayer event before
            bool successUpdatingMultiplayerEvent = false;
            bool multiplayerEventServerDataEnd = false;
            MultiplayerEventsController.Instance.RetrieveAndUpdateMultiplayerEvent(this.multiplayerEvent, (bool _success) =>
                {
                    successUpdatingMultiplayerEvent = _success;
                    multiplayerEventServerDataEnd = true;
                }
            );

            yield return new WaitWhile(() => { return !multiplayerEventServerDataEnd; });

            if (this.multiplayerEvent.IsCreatedWithOnlineData() && !successUpdatingMultiplayerEvent)
            {
                this.TryWithNextCandidate(true);
                yield break;
            }
            if (this.multiplayerEvent.IsCreatedWithOnlineData() && successUpdatingMultiplayerEvent)
            {
                string error = this.multiplayerEvent.CanBePlayed(serverDateTime);
                if (!string.IsNullOrEmpty(error))
                {
                    this.TryWithNextCandidate(true);
                    yield break;
                }
            }
            
            if (enemyGameData == null || serverDateTime == null || enemyUserInfo == null)
            {
                this.myOwner.StopCoroutine(this.downloadCoroutine);
                if (_retries < MAX_RETIRES)
                {
                    this.downloadCoroutine = this.myOwner.StartCoroutine(this.DownloadEnemyInfo(_enemyCandidate, _eventId, _retries + 1, _idOfMatchResultSummaryIfRevenge));
                }
                else
                {
                    this.TryWithNextCandidate(_idOfMatchResultSummaryIfRevenge != null);
                }
            }
            else
            {
                if (!interrupted)
                {
                    MultiplayerEventData enemyEventData = null;
                    enemyEventData = enemyGameData.SearchMultiplayerEvent(this.leagueEvent.GetName());

                    if (enemyEventData == null)
                    {
                        this.TryWithNextCandidate(_idOfMatchResultSummaryIfRevenge != null);
                    }
                    else if (!this.multiplayerEvent.pairUsersOfSameClan &&
                        !string.IsNullOrEmpty(GameFSM.gameData.clanName) &&
                        GameFSM.gameData.clanName == enemyGameData.clanName &&
                        GameFSM.gameData.bannerBase64 == enemyGameData.bannerBase64)
                    {
                        this.TryWithNextCandidate(_idOfMatchResultSummaryIfRevenge != null);
                    }
                    else
                    {                        
                        MatchSnapshot matchSnapshot = MatchsFactory.Instance.GenerateOnlineMatch(
                                                                                                    this.multiplayerEvent,
                                                                                                    enemyUserInfo,
                                                                                                    enemyEventData,
                                                                                                    enemyGameData,
                                                                                                    this.matchDifficulty,
                                                                                                    (DateTime)serverDateTime,
                                                                                                    _idOfMatchResultSummaryIfRevenge );
                        this.StartCombat(matchSnapshot);
                    }
                }
            }
        }

        private void StartCombat(MatchSnapshot _matchSnapshot)
        {

            FENLAREXResourcesCollection[] extraCosts = null;

            //Deduce resources!
            if (!firstCandidate)
            {
                extraCosts = this.multiplayerEvent.GetCosts(MatchDifficulties.NORMAL);
                FENLAREXResourcesManager.Instance.TrySubstract(extraCosts);
                EventTracker.Instance.RemoveResources(extraCosts, EventTracker.ResourcesEventsTypes.OnlineCombat, "OnlineCombat");
            }

            SceneLoader.ForceCanLoad();
            this.myOwner.GoToCombatScene(_matchSnapshot);
        }

        public bool HasNextCandidate()
        {
            bool limitReached = false;
            if (this.multiplayerEvent.HasOpponentSearchLimit(this.matchDifficulty))
            {
                int maxTries = this.multiplayerEvent.GetOpponentSearchLimit(this.matchDifficulty);
                limitReached = this.newOpponentRequestCounter >= maxTries;
            }
            bool enemiesCandidatesReachedEnd = this.enemiesCandidatesIndex + 1 >= this.totalCandidatesNumber;
            return !limitReached && !enemiesCandidatesReachedEnd;
        }

        public int GetNewOpponentCounter()
        {
            return this.newOpponentRequestCounter;
        }

        private void Shuffle<T>(IList<T> list)
        {
            System.Random rand = new System.Random();
            int n = list.Count;
            while (n > 1)
            {
                --n;
                int k = rand.Next(n + 1);
                T temp = list[k];
                list[k] = list[n];
                list[n] = temp;
            }
        }

        public void Interrupt()
        {
            this.interrupted = true;
        }
    }

    private enum GameFsmInitBoostrap
    {
        None,
        AndroidRequestPermission,
        LocalInit,
        ConfigureGameGraphics,
        OnlineInit,
        CheckCanPlay,
        DownloadContent,
        FinalInitCallBeforePlaying,
        Finished
    }

    public enum GameStates
    {
        None,
        City,
        WorldMap,
        Combat,
        ClanWars
    }

    #endregion

    #region Events

    public delegate void OnInitializeHandler(UserInfo _userInfo);
    #endregion
}
