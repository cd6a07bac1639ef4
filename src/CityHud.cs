/*
 * Drives the city-scene HUD: it creates and holds the city's windows, mirrors city, task, shop and
 * clan-war events into on-screen elements, and routes building clicks to the matching window.
 * Awake builds the child windows and registers pooled prefabs. A one-shot handler subscribes to
 * task events once the city reports the end of its initialization, and Init then populates the
 * progress bars, harvest icons and manual-task icons for the buildings already in the city. Event
 * subscriptions are split between Awake/OnDestroy and Start/OnDisable, and each half must stay
 * paired. Each frame, Update keeps the clan widgets in step with clan availability and membership.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Reborn.TaskManaging;

public class CityHud : ResourceHud
{
	public GameObject resourcesHud;
	
	public Transform chatHud;

	public RebornButton buildButton;
	public RebornButton mapButton;
	public RebornButton multiplayerButton;

	public HUDActiveBoostersComponent activeBoostersComponent;
	
	public FENLAREXProgressBar            progressBarPrefab;
	public HarvestIcon               harvestIcon;
	public GladiatorThumbnail        thumbnailGladiator;
	public ManualTaskIcon            manualTaskIcon;
	
	#region windows
	//salas
	public FENLAREXBuildingsWindow 			constructionWindow;

	//botoneras
	public PlaceBuildingsButtons 		placeBuildingsButtons;
	public BuildingSelectedButtons 		buildingSelectedButtons;
	public ObstacleSelectedButtons 		obstacleSelectedButtons;

	//buildings
	public FENLAREXBuySellWindow 			buyWindow;
	public FENLAREXBuyHardWindow 			buyHardWindow;
	public YesNoWindow 					yesNoWindow;
	public YesNoWindow					confirmationWindow;
	public FENLAREXBuildingSelectedWindow   	buildingSelectedWindow;
	public FENLAREXHeadquarterSelectedWindow headquarterSelectedWindow;
	public FENLAREXSculptorStatueSelectedWindow sculptorStatueSelectedWindow;
	public FENLAREXInfirmaryWindow  			infirmaryWindow;
	public FENLAREXTrainingWindow   			trainingWindow;
	public FENLAREXUserFightersWindow  	    userFightersWindow;
	public FighterWindow  				FighterWindow;
	public FENLAREXArmoryWindow  			armoryWindow;
	public FENLAREXStorehouseWindow 			storehouseWindow;
	public FENLAREXSculptorWindow  			sculptorWindow;
	public FENLAREXOptionWindow   			optionWindow;
	public FENLAREXAchievementWindow   	    achievementWindow;
	public FENLAREXRankingWindow  			rankingWindow;
    public FENLAREXClanRankingWindows 		clanRankingWindow;

	public CityLevelUpWindow  		     	levelUpWindow;
	public PendingRewardsWindow  			pendingRewardsWindow;
	public GladiatorsHiringWindow  			gladiatorHiringWindow;
	public PreviewGladiatorWindow 			previewGladiatorWindow;
	public UnlockGladiatorClassWindow 		unlockNewClassWindow;
	public Camera							hudCamera;
	public WriteTextWindow					writeNameWindow;
	public RebornButton						giveFeedback;
	public UpdateNewsWindow  				updateNewsWindow;
	public ClaimStatueWindow 				claimStatueWindow;
	public MultiplayerEventsWindow			multiplayerEventsWindow;
	public MultiplayerEventDetailWindow		multiplayerEventsDetailWindow;
	public Color							bonusTextColor;
	public Text userName3d;

	public MultiplayerResultsWindow  				multiplayerResultsWindow;
	public DivisionChangeWindow	     				divisionChangeWindow;
	public FENLAREXForgeWindow							forgeWindow;
	public FENLAREXForgeMainItemWindow					forgeMainItemWindow;
	public FENLAREXForgeSecondaryItemsWindow				forgeSecondaryItemWindow;
	public FacebookReminderWindow					facebookWindow;
	public FENLAREXItemWindow							itemDetailInfoWindow;
	public PendingRewardsWindow						pendingGiftRewardsWindow;
	public RateWindow								rateWindow;
	public OnlineMessagesAndSocialWindow			onlineMessageAndSocialWindow;
	public MerchantWindow							merchantWindow;
	public MerchantRewardPreviewWindow				merchantPreviewWindow;
	public MerchantRewardsWindow					merchantRewardsWindow;
	public GladiatorPresentationWindow				gladiatorPresentationWindow;
	public SkillSelectionWindow						skillSelectionWindow;
	public LikeFacebookWindow						likeFacebookWindow;
	public ErrorInfoWindow							errorInfoWindow;
	public SinglePlayerEventInfoWindow				singlePlayerEventInfoWindow;
	public SeasonEventMerchantWindow				seasonEventMerchantWindow;
	public SeasonEventSpinWindow					seasonEventSpinWindow;
	public InputMessageWindow						orbsRequestWindow;
	public AndroidPermissionWindow					androidPermissionWindow;
	public OnGoingMatchWarningWindow				onGoingMatchWarningWindow;
	public ClanWarsInfoWindow						clanWarInfoWindow;	
	public ClanWarsPreviousInfoWindows				pastClanWarInfoWindow;	
	public ClanWarsPreviousResultRankingWindow		pastClanWarRanking;
    public ClanWarsRankingWindow					clanWarRanking;
	public HardCoinsSavingsWindow					hardCoinsSavingsWindow;
	public GameObject								vipPlayer;
	public FENLAREXCityNotifications						cityNotifications;
	public RebornButton								clanWarsButton;
	
	public HardCoinsSavingsButton							hardCoinsSavingsButton;
	public GameOffersButton									starterPackButton;
	public GameOffersButton									specialOfferButton;
	public GladiatorShopWindows								shopWindow;

	public GameObject										hud;
	public GameObject										floatingBack;
	public GameObject										floatingFront;
	public UIClan											uiClan;
	public UIClanChat										uiClanChat;
	public ClanWindow										clanWindow;
	public UIClanChatButton									chatButton;
	public GameObject										spectatorHud;
	#endregion
	
    /// <summary>
    /// Global access point, assigned in Awake and reset to null in OnDestroy. If several instances
    /// wake, the last one to run Awake wins.
    /// </summary>
    public static CityHud Instance { get; private set; }

	protected override void Awake()
	{
		// Runs before Instance is set or any child is created, so anything the base class does in
		// Awake cannot reach the windows built below.
		base.Awake();
		
		Instance = this;

		// The task-event subscriptions depend on this handler, so they begin only after the city
		// raises its end-of-initialization event.
		CityManager.Instance.OnEndedInitialization += HandleOnEndedInitialization;
		
		// The three prefabs are registered with the pool, keyed by their GameObject;
		// CreateGladiatorThumbnail later draws its thumbnails from this registration.
		PoolManager.Instance.Register(progressBarPrefab.gameObject);
		PoolManager.Instance.Register(harvestIcon.gameObject);
		PoolManager.Instance.Register(thumbnailGladiator.gameObject);
		
		// windows
		constructionWindow = CreateChild(constructionWindow, CanvasLayer.WINDOWS);
		placeBuildingsButtons = CreateChild(placeBuildingsButtons, CanvasLayer.FLOATING_FRONT);
		buildingSelectedButtons = CreateChild(buildingSelectedButtons, CanvasLayer.FLOATING_FRONT);
		obstacleSelectedButtons = CreateChild(obstacleSelectedButtons, CanvasLayer.FLOATING_FRONT);

		buyWindow = CreateChild(buyWindow, CanvasLayer.WINDOWS);
		buildingSelectedWindow = CreateChild(buildingSelectedWindow, CanvasLayer.WINDOWS);
		headquarterSelectedWindow = CreateChild(headquarterSelectedWindow, CanvasLayer.WINDOWS);
		sculptorStatueSelectedWindow = CreateChild(sculptorStatueSelectedWindow, CanvasLayer.WINDOWS);
		infirmaryWindow = CreateChild(infirmaryWindow, CanvasLayer.WINDOWS);
		trainingWindow = CreateChild(trainingWindow, CanvasLayer.WINDOWS);
		userFightersWindow = CreateChild(userFightersWindow, CanvasLayer.WINDOWS);
		FighterWindow = CreateChild(FighterWindow, CanvasLayer.WINDOWS);
		armoryWindow = CreateChild(armoryWindow, CanvasLayer.WINDOWS);
		storehouseWindow = CreateChild(storehouseWindow, CanvasLayer.WINDOWS);
		sculptorWindow = CreateChild(sculptorWindow, CanvasLayer.WINDOWS);
		buyHardWindow = CreateChild(buyHardWindow, CanvasLayer.WINDOWS);
		yesNoWindow = CreateChild(yesNoWindow, CanvasLayer.WINDOWS);
		confirmationWindow = CreateChild(confirmationWindow, CanvasLayer.WINDOWS);
		optionWindow = CreateChild(optionWindow, CanvasLayer.WINDOWS);
		achievementWindow = CreateChild(achievementWindow, CanvasLayer.WINDOWS);
		levelUpWindow = CreateChild(levelUpWindow, CanvasLayer.WINDOWS);
		pendingRewardsWindow = CreateChild(pendingRewardsWindow, CanvasLayer.WINDOWS);
		writeNameWindow = CreateChild(writeNameWindow, CanvasLayer.FLOATING_FRONT);
		gladiatorHiringWindow = CreateChild(gladiatorHiringWindow, CanvasLayer.WINDOWS);
		previewGladiatorWindow = CreateChild(previewGladiatorWindow, CanvasLayer.WINDOWS);
		unlockNewClassWindow = CreateChild(unlockNewClassWindow, CanvasLayer.WINDOWS);
		updateNewsWindow = CreateChild(updateNewsWindow, CanvasLayer.WINDOWS);
		claimStatueWindow = CreateChild(claimStatueWindow, CanvasLayer.WINDOWS);
		multiplayerEventsWindow = CreateChild(multiplayerEventsWindow, CanvasLayer.WINDOWS);
		multiplayerResultsWindow = CreateChild(multiplayerResultsWindow, CanvasLayer.WINDOWS);
		divisionChangeWindow = CreateChild(divisionChangeWindow, CanvasLayer.WINDOWS);
		multiplayerEventsDetailWindow = CreateChild(multiplayerEventsDetailWindow, CanvasLayer.WINDOWS);
		rankingWindow = CreateChild(rankingWindow, CanvasLayer.WINDOWS);
        clanRankingWindow = CreateChild(clanRankingWindow, CanvasLayer.WINDOWS);
		forgeWindow = CreateChild(forgeWindow, CanvasLayer.WINDOWS);
		forgeMainItemWindow = CreateChild(forgeMainItemWindow, CanvasLayer.WINDOWS);
		forgeSecondaryItemWindow = CreateChild(forgeSecondaryItemWindow, CanvasLayer.WINDOWS);
		facebookWindow = CreateChild(facebookWindow, CanvasLayer.WINDOWS);
		itemDetailInfoWindow = CreateChild(itemDetailInfoWindow, CanvasLayer.WINDOWS);
		pendingGiftRewardsWindow = CreateChild(pendingGiftRewardsWindow, CanvasLayer.WINDOWS);
        rateWindow = CreateChild(rateWindow, CanvasLayer.WINDOWS);
		onlineMessageAndSocialWindow = CreateChild(onlineMessageAndSocialWindow, CanvasLayer.WINDOWS);
		merchantWindow = CreateChild(merchantWindow, CanvasLayer.WINDOWS);
		merchantPreviewWindow = CreateChild(merchantPreviewWindow, CanvasLayer.WINDOWS);
		merchantRewardsWindow = CreateChild(merchantRewardsWindow, CanvasLayer.WINDOWS);
		gladiatorPresentationWindow = CreateChild(gladiatorPresentationWindow, CanvasLayer.WINDOWS);
		skillSelectionWindow = CreateChild(skillSelectionWindow, CanvasLayer.WINDOWS);
		likeFacebookWindow = CreateChild(likeFacebookWindow, CanvasLayer.WINDOWS);
		errorInfoWindow = CreateChild(errorInfoWindow, CanvasLayer.WINDOWS);
		singlePlayerEventInfoWindow = CreateChild(singlePlayerEventInfoWindow, CanvasLayer.WINDOWS);
		seasonEventMerchantWindow = CreateChild(seasonEventMerchantWindow, CanvasLayer.WINDOWS);
		seasonEventSpinWindow = CreateChild(seasonEventSpinWindow, CanvasLayer.WINDOWS);
		orbsRequestWindow = CreateChild(orbsRequestWindow, CanvasLayer.WINDOWS);
		androidPermissionWindow = CreateChild(androidPermissionWindow, CanvasLayer.WINDOWS);
		uiClan = CreateChild(uiClan, CanvasLayer.WINDOWS);
		uiClanChat = CreateChild(uiClanChat, chatHud);
		clanWindow = CreateChild(clanWindow, CanvasLayer.WINDOWS);
		onGoingMatchWarningWindow = CreateChild(onGoingMatchWarningWindow, CanvasLayer.WINDOWS);
		clanWarInfoWindow = CreateChild(clanWarInfoWindow, CanvasLayer.WINDOWS);
		pastClanWarInfoWindow = CreateChild(pastClanWarInfoWindow, CanvasLayer.WINDOWS);
		pastClanWarRanking = CreateChild(pastClanWarRanking, CanvasLayer.WINDOWS);
		clanWarRanking = CreateChild(clanWarRanking, CanvasLayer.WINDOWS);
		hardCoinsSavingsWindow = CreateChild(hardCoinsSavingsWindow, CanvasLayer.WINDOWS);
		
		// Moving these two to the end of their sibling lists makes Unity UI draw them after, and
		// so above, earlier siblings. Confirmation goes last, so it also ends up above the request
		// window.
		orbsRequestWindow.transform.SetAsLastSibling();
		confirmationWindow.transform.SetAsLastSibling();
		
		// The chat button is linked to the chat before EnableClanUI toggles it. With its default
		// true argument, EnableClanUI shows the button and the clan UI. The chat is then closed so
		// it starts hidden. UpdateClanUI hides the button again on the next frame if the player
		// has no clan.
		chatButton.SetClanChat(uiClanChat);
		EnableClanUI();
		uiClanChat.Close();
		
		// These static subscriptions are removed only in OnDestroy, so they stay in place while
		// the object is disabled.
		FENLAREXOnlineManager.OnInternetConnectionFound += OnInternetConnectionFound;
		FENLAREXOnlineManager.OnInternetConnectionLost += OnInternetConnectionLost;
	}
	
	private void HandleOnEndedInitialization()
	{
		// Removing itself first makes this handler run once, even if the initialization event
		// fires again.
		CityManager.Instance.OnEndedInitialization -= HandleOnEndedInitialization;
		
		TaskManager<TaskTypes>.Instance.OnTaskAdded      += HandleOnTaskAdded;
		TaskManager<TaskTypes>.Instance.OnManualTask     += HandleOnManualTask;
		TaskManager<TaskTypes>.Instance.OnTaskComplete   += HandleOnTaskComplete;
		Building.BonusRegistered              += Building_BonusRegistered;
		
		GameFSM.OnOnlineInitialized += GameFSM_OnOnlineInitialized;
		ShopManager.Instance.OnGHPurchaseSuccesfull += ShopManager_Instance_OnGHPurchaseSuccesfull;
	}
	
	protected override void Start()
	{		
		// This one is subscribed before base.Start, so it is already in place while the base Start
		// runs. The others come after it.
		CityManager.Instance.OnAddXp          += HandleOnAddXp;
		base.Start();

		CityManager.Instance.OnSelectedBuilding   += HandleOnSelectedBuilding;
		CityManager.Instance.OnUnselectedBuilding += HandleOnUnselectedBuilding;
		CityManager.Instance.OnSelectedObstacle   += HandleOnSelectedObstacle;
		CityManager.Instance.OnUnselectedObstacle += HandleOnUnselectedObstacle;
		
		BoosterManager.OnBoosterActive        += HandleOnBoosterActive;
		ClanWarsManager.OnStateChange 		  += ClanWarsManager_OnStateChange;

		giveFeedback.OnClickEvent             += WriteYourOpinionClick;
		buildButton.OnClickEvent              += OpenBuildingSelection;
		mapButton.OnClickEvent                += GoToMapScene;
		clanWarsButton.OnClickEvent			  += GoToClanWars;
		// The savings button is optional, and every use in this class checks it for null. Its
		// displayed savings are filled in before its click handler is attached.
		if(hardCoinsSavingsButton != null)
		{
			hardCoinsSavingsButton.UpdateSavings(HardCoinsSavingsController.Instance.GetSavings());
			hardCoinsSavingsButton.button.OnClickEvent += OpenHardCoinsSavingsWindow;
		}
	}
	
	public void OpenFacebookWindow()
	{
		likeFacebookWindow.Open();
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();

		// Each singleton is checked before unsubscribing, because the managers may already be gone
		// when this object is disabled during teardown.
		if (CityManager.Instance != null)
		{
			CityManager.Instance.OnSelectedBuilding   -= HandleOnSelectedBuilding;
			CityManager.Instance.OnUnselectedBuilding -= HandleOnUnselectedBuilding;
			CityManager.Instance.OnSelectedObstacle   -= HandleOnSelectedObstacle;
			CityManager.Instance.OnUnselectedObstacle -= HandleOnUnselectedObstacle;
		}

		if (TaskManager<TaskTypes>.Instance != null)
		{
			TaskManager<TaskTypes>.Instance.OnTaskAdded      -= HandleOnTaskAdded;
			TaskManager<TaskTypes>.Instance.OnManualTask     -= HandleOnManualTask;
			TaskManager<TaskTypes>.Instance.OnTaskComplete   -= HandleOnTaskComplete;
		}
		
		if(ShopManager.Instance != null )
		{
			ShopManager.Instance.OnGHPurchaseSuccesfull -= ShopManager_Instance_OnGHPurchaseSuccesfull;
		}
		
		giveFeedback.OnClickEvent 	 -= WriteYourOpinionClick;
		buildButton.OnClickEvent 		   -= OpenBuildingSelection;
		mapButton.OnClickEvent 		       -= GoToMapScene;
		clanWarsButton.OnClickEvent		   -= GoToClanWars;
		
		if(hardCoinsSavingsButton != null)
		{
			hardCoinsSavingsButton.button.OnClickEvent -= OpenHardCoinsSavingsWindow;
		}
		Building.BonusRegistered              -= Building_BonusRegistered;
		BoosterManager.OnBoosterActive        -= HandleOnBoosterActive;	
		ClanWarsManager.OnStateChange 		  -= ClanWarsManager_OnStateChange;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();

		Instance = null;

		GameFSM.OnOnlineInitialized -= GameFSM_OnOnlineInitialized;
		FENLAREXOnlineManager.OnInternetConnectionFound -= OnInternetConnectionFound;
		FENLAREXOnlineManager.OnInternetConnectionLost -= OnInternetConnectionLost;

	}
	
    /// <summary>
    /// Fills the HUD for the given user after the base initialization. It sets the 3D name label,
    /// rebuilds the progress bars for active tasks and refreshes the VIP marker. It then creates a
    /// harvest icon and a manual-task icon for each building in the city. ManualTaskIcon.ClearCache
    /// runs before that loop, ahead of the lookups it performs.
    /// </summary>
    public override void Init(UserInfo _user)
	{
		base.Init(_user);

		userName3d.text = _user.customUsername;
		RebornLocalizationExt.ArabicFix(userName3d);
		InitializeProgressBars();
		RefreshVipStatus();
		ManualTaskIcon.ClearCache();
		foreach (var building in CityManager.Instance.buildingsInsideCity)
		{
			CreateHarvestIcon(building);
			CreateManualTaskIconIfNeeded(building);
		}

		activeBoostersComponent.CheckActiveBoosters();
		// Uses the same rule as ClanWarsManager_OnStateChange: the button is visible only in the
		// InWar or InPreview states.
		clanWarsButton.gameObject.SetActive(ClanWarsManager.Instance.ClanWarState == ClanWarState.InWar || ClanWarsManager.Instance.ClanWarState == ClanWarState.InPreview);
		
		// In spectator mode, the resource and main HUD parts are hidden and the spectator HUD is
		// set up with the same user.
		if(GameFSM.Instance.isSpectator)
		{
			ConfigureHudForSpectatorMode(_user);
		}
		starterPackButton.Initialize();
		specialOfferButton.Initialize();
	}
	
	void Update()
	{
		UpdateClanUI();
	}
	
	/// <summary>
	/// Sends XP particles from the source's position toward the XP bar, so _source must not be
	/// null. The level-up window opens only when the event reports a new level.
	/// </summary>
	private void HandleOnAddXp(int _xp, int _level, float _progress, bool _newLevel, Transform _source)
	{
		particlesFeedback.Launch(ResourceTypes.XP, _source.position, xpBar.transform, _xp, false);

		if (_newLevel)
		{
			OpenCityLevelUp(_level);
		}
	}
	
	private void HandleOnSelectedBuilding(Building _building)
	{
		if(GameFSM.Instance.isSpectator)
		{//No se muestran los botones si esta la pantalla del merchant
			if(_building.GetComponent<Merchant>() || _building.GetComponent<SeasonEventMerchant>() || _building.GetComponent<SeasonEventSpin>())
				return;
		}

		// Recording the building lets InitializeProgressBars skip it while it is selected. Its
		// progress bar is closed so that the selection buttons replace it, and
		// HandleOnUnselectedBuilding restores the bar.
		selectedBuilding = _building;
		buildingSelectedButtons.Open(_building.transform);

		FENLAREXProgressBar bar = FENLAREXProgressBar.EntityHasAProgressBar(_building);
		if (bar != null)
		{
			bar.Close();
		}
	}
	
	private void HandleOnUnselectedBuilding(Building _building, bool _toMoving)
	{
		// Clears the selection and hides the buttons. The bar is then rebuilt from the building's
		// active tasks, and nothing is shown if it has none.
		selectedBuilding = null;
		buildingSelectedButtons.gameObject.SetActive(false);
		
		InitializeProgressBar(_building);
	}
	
	private void HandleOnSelectedObstacle(CityObstacle _obstacle)
	{
		obstacleSelectedButtons.Open(_obstacle.transform);
	}
	
	private void HandleOnUnselectedObstacle(CityObstacle _obstacle)
	{
		obstacleSelectedButtons.Close();
	}
	
	private void HandleOnTaskAdded(Task<TaskTypes> _task)
	{
		// PRODUCTION tasks never create a progress bar here, and tasks without a source are
		// ignored.
		if (_task.type == TaskTypes.PRODUCTION)
		{
			return;
		}
		
		AbstractEntity entitySource = _task.GetSource();

		if (entitySource == null)
		{
			return;
		}
		
		// A selected building has its bar hidden, so no bar is built for it until it is
		// unselected.
		if (CityManager.Instance.selectBuildingState.SelectedBuilding != entitySource)
		{
			InitializeProgressBar(entitySource);
		}
	}
	
	/// <summary>
	/// The task's source is cast to Building. An existing icon for that building is reused rather
	/// than duplicated.
	/// </summary>
	private void HandleOnManualTask(Task<TaskTypes> _task)
	{
		Building building = (Building)_task.GetSource();
		if (building != null)
		{
			CreateManualTaskIconIfNeeded(building);
		}
	}
	
	/// <summary>
	/// A harvest icon is created only when the completed task's target is a building at level 1.
	/// This covers, for example, a BUILD task that finishes a new building. Buildings at higher
	/// levels are not given another one here, since Init already created theirs.
	/// </summary>
	private void HandleOnTaskComplete(Task<TaskTypes> _task)
	{
		if (_task.type == TaskTypes.BUILD || _task.type == TaskTypes.TRAINING || _task.type == TaskTypes.LEVELING_UP)
		{
			Building building = _task.GetTarget() as Building;
			
			if (building != null && building.GetLevel() == 1)
			{
				CreateHarvestIcon(building);
			}
		}
	}
	
	private void HandleOnBoosterActive(BoosterType type)
	{
		activeBoostersComponent.CheckActiveBoosters();
	}
	
	#region Callback
	/// <summary>
	/// Resets the feedback button's notification badge to "0", opens the support conversation and
	/// records an analytics event.
	/// </summary>
	void WriteYourOpinionClick (GameObject _source)
	{
        // create badge reset
		giveFeedback.GetComponent<HelpShiftNotificationBadge>().UpdateBadge("0");
		GameFSM.Instance.HelpShiftProperty.ShowConversation();

		EventTracker.Instance.SimpleEvent("Mailto CityHud");
	}

	string MyEscapeURL (string url)
	{
		return WWW.EscapeURL(url).Replace("+","%20");
	}

	void Building_BonusRegistered (Building _building, SculptorStatue _statue)
	{
	}

	void GameFSM_OnOnlineInitialized ()
	{
	}

	void OnInternetConnectionFound ()
	{
	}

	void OnInternetConnectionLost ()
	{
	}

	/// <summary>
	/// The VIP marker is refreshed only for valid purchases. The savings button is asked to
	/// re-check its state after every purchase callback, valid or not.
	/// </summary>
	void ShopManager_Instance_OnGHPurchaseSuccesfull (NorrizaShopItem _item, bool _isValid, string _receipt, string _signature, string _transactionId)
	{
		if(_isValid)
		{
			RefreshVipStatus();
		}
		if(hardCoinsSavingsButton != null)
		{
			hardCoinsSavingsButton.TryToEnableButton();
		}
	}
	#endregion

	/// <summary>
	/// Walks every active task and rebuilds the bar of each task source that is not the selected
	/// building. A source with several tasks is visited once per task, but InitializeProgressBar
	/// reuses that source's existing bar.
	/// </summary>
	private void InitializeProgressBars()
	{
		Dictionary<string, Task<TaskTypes>> liveTasks = TaskManager<TaskTypes>.Instance.GetAllActiveTasks();

		foreach (KeyValuePair<string, Task<TaskTypes>> task in liveTasks)
		{
			if (task.Value.GetSource() != null && task.Value.GetSource() != selectedBuilding)
			{
				InitializeProgressBar(task.Value.GetSource());
			}			
		}
	}
	
	/// <summary>
	/// Builds or refreshes one entity's progress bar from its active UPGRADE, HEALING, TRAINING and
	/// LEVELING_UP tasks. It does nothing when all four lists are empty. An existing bar is reused,
	/// or a new one is instantiated under HUD child 1. The second list passed to InitBar depends on
	/// the building type.
	/// </summary>
	private void InitializeProgressBar(AbstractEntity _source)
	{
		List<Task<TaskTypes>> tasksListForUpgrade = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(_source, TaskTypes.UPGRADE);
		List<Task<TaskTypes>> tasksListForHeal = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(_source, TaskTypes.HEALING);
		List<Task<TaskTypes>> tasksListForTraining = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(_source, TaskTypes.TRAINING);
		List<Task<TaskTypes>> tasksListForEvolution = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(_source, TaskTypes.LEVELING_UP);

		if (tasksListForUpgrade.Count == 0 && tasksListForHeal.Count == 0 && tasksListForTraining.Count == 0 && tasksListForEvolution.Count == 0)
		{
			return;
		}

		FENLAREXProgressBar progressBar = FENLAREXProgressBar.EntityHasAProgressBar(_source);
		if (progressBar == null)
		{
			progressBar = Instantiate(progressBarPrefab) as FENLAREXProgressBar;
			// Child index 1 is used directly. GetHudLayerGroup treats child indices as CanvasLayer
			// values, so this relies on the HUD's child order in the hierarchy.
			progressBar.transform.SetParent(transform.GetChild(1), false);
		}

		if (_source.GetComponent<Infirmary>() != null)
		{
			progressBar.InitBar(_source, tasksListForUpgrade, tasksListForHeal);
		}
		else if (_source.GetComponent<TrainingBuilding>() != null)
		{
			// A training building shows its training tasks when it has any. Otherwise it shows its
			// levelling tasks. For example, with no TRAINING tasks and one LEVELING_UP task, the
			// bar gets the (possibly empty) upgrade list plus that single levelling task.
			if (tasksListForTraining.Count > 0)
			{
				progressBar.InitBar(_source, tasksListForUpgrade, tasksListForTraining);
			}
			else
			{
				progressBar.InitBar(_source, tasksListForUpgrade, tasksListForEvolution);
			}
		}
		else if (tasksListForUpgrade.Count > 0)
		{
			// For any other entity, only upgrade tasks are shown, with no second list.
			progressBar.InitBar(_source, tasksListForUpgrade, null);
		}
	}
	
	/// <summary>
	/// The headquarters check comes first, then the statue type check. All other buildings get the
	/// generic window.
	/// </summary>
	public void OpenSelectedBuildingWindow(Building _building)
	{
		if (_building.isHeadQuarter)
		{
			headquarterSelectedWindow.Open(_building);
		}
		else if(_building as SculptorStatue != null)
		{
			sculptorStatueSelectedWindow.Open(_building);
		}
		else
		{
			buildingSelectedWindow.Open(_building);
		}
	}
	
	/// <summary>
	/// The first component found, in the order checked, decides which window opens, so a building
	/// with several of these components opens only the earliest one. A null building, or one with
	/// none of them, opens nothing. The highlight fighter and context reach only the infirmary,
	/// training and residence windows.
	/// </summary>
	public void OpenSpecialBuildingWindow(Building _building, CityFighter _highlightFighter  = null, string _context = null)
	{
		if (_building == null)
		{
			return;
		}

		if (_building.GetComponent<Armory>() != null)
		{
			armoryWindow.Open(_building);
		}
		else if (_building.GetComponent<Sculptor>() != null)
		{
			sculptorWindow.Open(_building.GetComponent<Sculptor>());
		}
		else if (_building.GetComponent<Infirmary>() != null)
		{
			infirmaryWindow.Open(_building, _highlightFighter, _context);
		}
		else if (_building.GetComponent<TrainingBuilding>() != null)
		{
			trainingWindow.Open(_building, _highlightFighter, _context);
		}
		else if (_building.GetComponent<GladiatorResidence>() != null)
		{
			userFightersWindow.Open(_building, _highlightFighter, _context);
		}
		else if (_building.GetComponent<Forge>() != null)
		{
			forgeWindow.Open(_building);
		}
		else if (_building.GetComponent<Merchant>() != null)
		{
			merchantWindow.Open();
		}
		else if (_building.GetComponent<Storehouse>() != null)
		{
			storehouseWindow.Open(_building.GetComponent<Storehouse>());
		}
		else if (_building.GetComponent<SeasonEventMerchant>() != null)
		{
			seasonEventMerchantWindow.Open();
		}
		else if (_building.GetComponent<SeasonEventSpin>() != null)
		{
			seasonEventSpinWindow.Open();
		}
		else if (_building.GetComponent<ClanBuilding>() != null)
		{
			clanWindow.Open(_building);
		}
	}

	public void OpenCityLevelUp(int _newLevel)
	{
		levelUpWindow.Open(_newLevel);
	}

	public void OpenPendingRewardsWindow(RewardsRegistry _rewardsRegistry)
	{
		pendingRewardsWindow.Open (_rewardsRegistry);
	}

	public void OpenPendingGiftsRewardsWindow(RewardsRegistry _rewardsRegistry)
	{
		pendingGiftRewardsWindow.Open (_rewardsRegistry);
	}

	public void OpenMerchantsRewardsWindow(RewardsRegistry _rewardsRegistry, string _chestPath)
	{
		merchantRewardsWindow.Open(_rewardsRegistry, _chestPath);
	}

	public void OpenRateWindow()
	{
		rateWindow.Open();
	}

	public void OpenHireGladiator(Building _building)
	{
		// The window opens only for a GladiatorResidence. The building itself is not passed to the
		// window.
		GladiatorResidence room = _building as GladiatorResidence;
		if (room != null)
		{
			gladiatorHiringWindow.Open();
		}
	}

	public void OpenPromoteFighter(CityFighter _cityFighter, bool _levelUpAnimation, TrainingBuilding _trainingBuilding = null, string _fromWHere = "")
	{
		FighterWindow.OpenPromoteFighter(_cityFighter, _levelUpAnimation, _trainingBuilding, false, _fromWHere);
	}

	/// <summary>
	/// The shared write-text window is returned so callers can keep working with it after it opens.
	/// </summary>
	public WriteTextWindow OpenWriteTextWindow(string _initialText, string _titleKey, int _charactersLimit, WriteTextWindow.TextValidator _texValidator, params Text[] _inputTexts)
	{
		writeNameWindow.Open(_initialText, _titleKey, _charactersLimit, _texValidator, _inputTexts);
		return writeNameWindow;
	}

	public void OpenMultiplayerResultsWindow(bool _newOnes)
	{
		// The guard keeps an already open results window from being reopened with new arguments.
		if (!multiplayerResultsWindow.IsOpened)
		{
			multiplayerResultsWindow.Open(_newOnes);
		}
	}

	public void OpenOnlineMessagesWindow()
	{
		if (!onlineMessageAndSocialWindow.IsOpened)
		{
			onlineMessageAndSocialWindow.Open();
		}
	}
	
	public void OpenDivisionChangeWindow(int _currentDivision, int _newDivision)
	{
		// Opens only when the division actually changes and the window is not already showing.
		// Fame is refreshed only in that case.
		if (_newDivision != _currentDivision && !divisionChangeWindow.IsOpened)
		{
			divisionChangeWindow.Open(_currentDivision, _newDivision);
			RefreshFame();
		}
	}

	public void OpenGladiatorPresentationWindow(FighterData _fighter, bool _showOffMode, StatueSO _statue = null, bool _consumeStatue = true)
	{
		gladiatorPresentationWindow.Open(_fighter, _showOffMode, _statue, _consumeStatue);
	}
	
	public void OpenOnlineMessage(OnlineMessage _message)
	{
		onlineMessageAndSocialWindow.Open(_message);
	}
	
	public void OpenSkillSelectionWindow(FighterData _fighter, int _skillLevel, Action<SkillScriptableObject, int> _selectedCallback, Transform _targetSkillAnchor, params SkillScriptableObject[] _availableSkills)
	{
		skillSelectionWindow.Open(_fighter, _skillLevel, _selectedCallback, _targetSkillAnchor, _availableSkills);
	}
	
	public void DisableResourcesHud()
	{
		resourcesHud.SetActive(false);
	}
	
	public void ActivateResourcesHud()
	{
		resourcesHud.SetActive(true);
	}

	/// <summary>
	/// Takes a thumbnail from the pool registered in Awake, places it under HUD child 0 without
	/// keeping world position, and configures it for the given building and fighter.
	/// </summary>
	public GladiatorThumbnail CreateGladiatorThumbnail(TrainingBuilding _building, string _thumbId, string _fighterName, GameObject _obj, string _thumbType)
	{
		GladiatorThumbnail newThumbnail = PoolManager.Get<GladiatorThumbnail>(thumbnailGladiator.gameObject, Vector3.zero, Quaternion.identity);
		newThumbnail.transform.SetParent(transform.GetChild(0), false);
		newThumbnail.Setup(_building, _thumbId, _fighterName, _obj, _thumbType);
		
		return newThumbnail;
	}
	
	/// <summary>
	/// Only buildings that return a production component get an icon. Other buildings are silently
	/// skipped.
	/// </summary>
	private void CreateHarvestIcon(Building _building)
	{
		ProductionBuilding production = _building.GetProduction();
		
		if (production != null)
		{
			HarvestIcon harvestIcon = Instantiate(this.harvestIcon);
			harvestIcon.transform.SetParent(transform.GetChild(0), false);
			harvestIcon.Setup(production);
		}
	}
	
	/// <summary>
	/// Reuses the building's existing icon when one exists, otherwise instantiates one under HUD
	/// child 0. Setup runs in both cases, so a reused icon is reconfigured for the building.
	/// </summary>
	private void CreateManualTaskIconIfNeeded(Building _building)
	{	
		ManualTaskIcon manualTaskIcon = null;
	
		if (!ManualTaskIcon.ManualTaskIconAlreadyExist(_building))
		{
			manualTaskIcon = Instantiate(this.manualTaskIcon);
			manualTaskIcon.transform.SetParent(transform.GetChild(0), false);
		}
		else
		{
			manualTaskIcon = ManualTaskIcon.GetManualTaskIcon(_building);
		}
		
		manualTaskIcon.Setup(_building);		
	}
	
	private void OpenBuildingSelection(GameObject _source)
	{
		// The city state machine is forced back to its idle state before the construction window
		// opens.
		CityManager.Instance.Fsm.ChangeState(CityManager.Instance.idleState, null);
		constructionWindow.Open();
	}
	
	private void GoToMapScene(GameObject _source)
	{
		EventTracker.Instance.UIInteraction("GoTo", "WorldMap", "Scene");
		GameFSM.Instance.GoToMapScene();
	}
	
	private void GoToClanWars(GameObject _source)
	{
		EventTracker.Instance.UIInteraction("GoTo", "ClanWars", "Scene");
		GameFSM.Instance.GoToClanWarsScene();
	}

	private void OpenHardCoinsSavingsWindow(GameObject _source)
	{
		// The click is ignored while the topmost open window is the gladiator presentation window.
		if(FENLAREXWindow.GetOpenedWindows() > 0 && FENLAREXWindow.GetCurrentOpenedWindow().GetComponent<GladiatorPresentationWindow>() != null)
		{
			return;
		}
		hardCoinsSavingsWindow.Open();
	}

	/// <summary>
	/// Treats the CanvasLayer value as a child index of the HUD, so a layer with value 2 maps to
	/// the third child. That child must carry a CanvasGroup, or null is returned.
	/// </summary>
	public CanvasGroup GetHudLayerGroup(CanvasLayer _layer)
	{
		Transform layer = transform.GetChild((int)_layer);
		return layer.GetComponent<CanvasGroup>();
	}
	
	/// <summary>
	/// Shows or removes floating bonus labels, keeping at most one per building in bonusesLabels.
	/// Turning a label on twice for the same building does nothing. Labels shown here stay up,
	/// because autoDisable is cleared, until they are toggled off.
	/// </summary>
	public void ToggleBonusLabels(SculptorStatue _statue, Building _building, bool _toggle)
	{
		if (_toggle)
		{
			if (!bonusesLabels.ContainsKey(_building))
			{
				float newValue = 0;
				_building.GetBonus(_statue.bonusType, true, _statue.additiveBonus, out newValue);
				
				// An additive bonus is shown as returned; otherwise the complement is shown. For
				// example, a non-additive 0.8 becomes 0.2, then 20, and displays as "+20%". An
				// additive 0.15 displays as "+15%".
				newValue = _statue.additiveBonus ? newValue : 1f - newValue;
				
				int  percentage = Mathf.RoundToInt(newValue * 100);
				string text     = string.Format("+{0}%", percentage);
				
				FloatingLabel floatingLabel = FloatingLabelManager.Instance.ShowLabel(text, bonusTextColor, _building.transform);
				floatingLabel.autoDisable = false;
				
				bonusesLabels.Add(_building, floatingLabel);
			}
		}
		else
		{
 
			// A null statue means every label is released and the map is emptied. With a statue
			// given, only that building's label is released, if it has one.
			if (_statue == null)
			{
				foreach (var item in bonusesLabels)
				{
					item.Value.autoDisable = true;
				}
				
				bonusesLabels.Clear();
			}
			else if (bonusesLabels.ContainsKey(_building))
			{
				bonusesLabels[_building].autoDisable = true;
				bonusesLabels.Remove(_building);
			}
		}
	}
	
	private void RefreshVipStatus()
	{
		vipPlayer.SetActive(GameFSM.gameData.GetImVIP(false));
	}
	
	/// <summary>
	/// This and the next two methods pass the flag straight to SetActive, so true shows the object
	/// and false hides it. The spectator setup passes false for that reason.
	/// </summary>
	public void HideCityHud(bool _hide)
	{
		hud.SetActive(_hide);
	}
	
	public void HideFloatingBack(bool _hide)
	{
		floatingBack.SetActive(_hide);
	}
	
	public void HideFloatingFront(bool _hide)
	{
		floatingFront.SetActive(_hide);
	}
	
	/// <summary>
	/// Activates this HUD, then hides the resource panel, the main HUD and the back floating layer.
	/// The spectator HUD object must carry a SpectatorHud component.
	/// </summary>
	public void ConfigureHudForSpectatorMode(UserInfo _userInfo)
	{
		gameObject.SetActive(true);
		DisableResourcesHud();
	 	HideCityHud(false);
		HideFloatingBack(false);		
		spectatorHud.GetComponent<SpectatorHud>().Init(_userInfo);
	}
	
	/// <summary>
	/// Records the state so UpdateClanUI can compare it with availability. It shows or hides the
	/// chat button and clan UI, and closes an open chat only when disabling.
	/// </summary>
	public void EnableClanUI(bool state = true)
	{
		clansEnabled = state;
		chatButton.gameObject.SetActive(state);
		uiClan.gameObject.SetActive(state);
		
		if (uiClanChat.IsOpen && !state)
		{
			uiClanChat.Close();
		}
	}
	
	/// <summary>
	/// Called every frame from Update. It re-syncs clansEnabled whenever UIClan.IsAvailable
	/// changes. While clans are enabled, it checks the city banner, shows the chat button only for
	/// players in a clan, and closes the chat once the player has no clan. clansUnlocked starts
	/// true, and nothing in this class changes it.
	/// </summary>
	public void UpdateClanUI()
	{
		if (clansUnlocked)
		{
			if (clansEnabled != UIClan.IsAvailable)
			{
				EnableClanUI(UIClan.IsAvailable);
			}
			
			if (clansEnabled)
			{
				bool amIInAClan = Clan.HasClan;
				
				if (CityManager.Instance.cityClanBanner != null)
				{
					CityManager.Instance.cityClanBanner.CheckIfActivationIsNeeded();
				}
				if (chatButton.gameObject.activeSelf != amIInAClan)
				{
					chatButton.gameObject.SetActive(amIInAClan);
				}
				
				if (!amIInAClan && uiClanChat.IsOpen)
				{
					uiClanChat.Close();
				}
			}
		}
	}
	
	/// <summary>
	/// Keeps the clan-wars button visibility in step with the war state, using the same rule as
	/// Init.
	/// </summary>
	void ClanWarsManager_OnStateChange (ClanWarState _oldState, ClanWarState _newState)
	{
		if(clanWarsButton != null)
		{
			clanWarsButton.gameObject.SetActive(_newState == ClanWarState.InWar || _newState == ClanWarState.InPreview);
		}
	}
	
    /// <summary>
    /// Set on building selection and cleared on unselection. It keeps the selected building's
    /// progress bar from being rebuilt while its selection buttons are shown.
    /// </summary>
    private Building selectedBuilding;
	private bool clansEnabled;
	private bool clansUnlocked = true;

	public int debug1 = 1;
	public int debug2 = 1;

	private static readonly string SUPPORT_EMAIL = "support@example.com";

	/// <summary>
	/// Maps each building to the bonus label shown for it. Entries leave the map only when
	/// ToggleBonusLabels turns them off.
	/// </summary>
	private Dictionary<Building, FloatingLabel> bonusesLabels = new Dictionary<Building, FloatingLabel>();
}
