/*
 * Turns prefab references assigned in the Unity inspector into live scene objects when
 * InstantiatePrefabs is called with the game's state machine. Each field starts as a prefab and,
 * once cloned, is overwritten with its clone, so later readers of the field get the scene
 * instance. Objects are created in field order and handled in three ways. Some are created only
 * when no instance exists yet and stay at scene root. Most are parented under the state machine's
 * transform. Several windows stay at root and are marked to survive scene loads.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using Facebook.Unity;
using Object = UnityEngine.Object;

/// <summary>
/// Serializable, so Unity stores and edits an instance of this plain class inside whatever
/// component declares it as a field.
/// </summary>
[Serializable]
public class PrefabForInstantiate
{
	/// <summary>
	/// A slot left empty in the inspector compares equal to null through Unity's overloaded
	/// equality, so InstantiatePrefabs skips it without error and that object is never created.
	/// </summary>
	[SerializeField]
	public FENLAREXResourcesManager resourcesManager;
	[SerializeField]
	public ExperienceModuleGeneric cityExperienceModule;
	[SerializeField]
	public ExperienceModuleGeneric fighterExperienceModule;
	[SerializeField]
	public ExperienceModuleGeneric fighterExperienceModuleOld;
	[SerializeField]
	public FENLAREXTaskManager taskManager;
	[SerializeField]
	public FighterManager gladiatorManager;
	[SerializeField]
	public EventTracker eventTracker;
	[SerializeField]
	public ShopOffersManager shopOffers;
	[SerializeField]
	public FENLAREXEquipableItemManager itemManager;
	[SerializeField]
	public FENLAREXConsumableItemManager consumableManager;
	[SerializeField]
	public ThumbnailManager thumbnailManager;
	[SerializeField]
	public MatchsFactory matchsFactory;
	[SerializeField]
	public SkinManager skinManager;
    [SerializeField]
    public FENLAREXShopManager shop;
    [SerializeField]
    public GladiatorShopWindows shopWindows;
    [SerializeField]
	public FENLAREXAdsManager adsManager;	
	[SerializeField]
	public FENLAREXOnlineManager onlineManager;
	[SerializeField]
	public MultiplayerEventsController multiplayerEventsController;
	[SerializeField]
	public OnlineMessagesController onlineMessagesController;
	[SerializeField]
	public CombatSimulator combatSimulator;
	[SerializeField]
	public FacebookLogin facebookLogin;
	[SerializeField]
	public BlockPlayWindow blockPlayWindow;
	[SerializeField]
	public AndroidPermissionWindow permissionWindow;
	[SerializeField]
	public BanWindow banWindow;
	[SerializeField]
	public QualitySettingsConfigurator qualitySettingsConfigurator;
    [SerializeField]
    public TimeManager timeManager;
	[SerializeField]
	public SyncWindow syncWindow;
	[SerializeField]
	public ForceUpdateWindow forceUpdateWindow;
	[SerializeField]
	public GiftManager giftManager;
	[SerializeField]
	public ImageDownloader imageDownloader;
	[SerializeField]
	public EventSystem eventSystem;
	[SerializeField]
	public AppsFlyerTrackerCallbacks appsFlyerTrackerCallbacks;
	[SerializeField]
	public GameSparksUnity gameSparksUnity;
	[SerializeField]
	public UniAndroidPermission uniAndroidPermission;
	[SerializeField]
	public SinglePlayerEventsManager singlePlayerEventsManager;
	[SerializeField]
	public BoosterManager boosterManager;
	[SerializeField]
	public ChestRewardGenerator chestRewardGenerator;
	[SerializeField]
	public SeasonEventsManager seasonEventsManager;
	[SerializeField]
	public VisitCityManager visitCityManager;
	[SerializeField]
	public ClanWarsManager clanWarsManager;
	[SerializeField]
	public HardCoinsSavingsController hardCoinsSavingsController;
	[SerializeField]
	public TableExperienceModule clanExperienceModule;
	[SerializeField]
	public CoroutineTextManager coroutineTextManager;


    /// <summary>
    /// Not idempotent for the unguarded blocks: after one call those fields hold scene instances,
    /// and a second call clones those instances, adding more copies under _gameFsm.
    /// </summary>
    public void InstantiatePrefabs (GameFSM _gameFsm)
	{
		// FindObjectOfType sees only active objects, so an inactive existing CoroutineTextManager
		// does not block creation. When one is found, the field keeps pointing at the prefab, not
		// at the scene object.
		if (coroutineTextManager != null && Object.FindObjectOfType<CoroutineTextManager> () == null) {
			coroutineTextManager = Object.Instantiate (coroutineTextManager);
			// Instantiate names clones with a "(Clone)" suffix; setting the name here gives the
			// object a fixed name.
			coroutineTextManager.name = "CoroutineTextManager";
		}

	
		if (shop != null && Object.FindObjectOfType<FENLAREXShopManager> () == null)
		{
			shop = Object.Instantiate(shop);
			shop.name = "ShopManager";
		}

        if (shopWindows != null && Object.FindObjectOfType<GladiatorShopWindows>() == null)
        {
            shopWindows = Object.Instantiate(shopWindows);
            shopWindows.name = "GladiatorShopWindow";
			// Instantiate has already run Awake on an active clone but not Start, so Init runs
			// between the two.
			shopWindows.Init ();
        }

		// Uses the type's static Instance rather than a scene search to decide whether a
		// TimeManager already exists.
		if (timeManager != null && TimeManager.Instance == null)
		{
			timeManager = Object.Instantiate (timeManager);
			timeManager.name = "TimeManager";
		}

		if (resourcesManager != null && FENLAREXResourcesManager.Instance == null)
		{
			resourcesManager = Object.Instantiate(resourcesManager);
            resourcesManager.name = "ResourcesManager";
            // The handler is attached only on this creation path. If a ResourcesManager instance
            // already exists, this method subscribes nothing, so _gameFsm gets no
            // OnResourcesModified calls from it through this code.
            resourcesManager.OnResourcesModified += _gameFsm.HandleOnResourcesModified;
		}

		// From here on, most blocks do no existence check. The clone is made a child of _gameFsm,
		// so it is destroyed with that object and shares its scene lifetime. SetParent's default
		// keeps the clone's world position.
		if (cityExperienceModule != null)
		{
			cityExperienceModule = Object.Instantiate(cityExperienceModule);
			cityExperienceModule.transform.SetParent(_gameFsm.transform);
		}

		if (clanExperienceModule != null)
		{
			clanExperienceModule = Object.Instantiate(clanExperienceModule);
			clanExperienceModule.transform.SetParent(_gameFsm.transform);
		}

		if (fighterExperienceModule != null)
		{
			fighterExperienceModule = Object.Instantiate(fighterExperienceModule);
			fighterExperienceModule.transform.SetParent(_gameFsm.transform);
		}

		if (gladiatorManager != null)
		{
			gladiatorManager = Object.Instantiate(gladiatorManager);
			gladiatorManager.transform.SetParent(_gameFsm.transform);
		}

        // The EventSystem clone is created without a search for one already in the scene, like the
        // managers around it.
        if (eventSystem != null)
        {
            eventSystem = Object.Instantiate(eventSystem);
            eventSystem.transform.SetParent(_gameFsm.transform);
        }

        if (eventTracker != null)
		{
			eventTracker = Object.Instantiate(eventTracker);
			eventTracker.transform.SetParent(_gameFsm.transform);
		}

		if (shopOffers != null)
		{
			shopOffers = Object.Instantiate(shopOffers);
			shopOffers.transform.SetParent(_gameFsm.transform);
		}

		if (itemManager != null)
		{
			itemManager = Object.Instantiate(itemManager);
			itemManager.transform.SetParent(_gameFsm.transform);
		}

		if (consumableManager != null)
		{
			consumableManager = Object.Instantiate(consumableManager);
			consumableManager.transform.SetParent(_gameFsm.transform);
		}

		if (thumbnailManager != null)
		{
			thumbnailManager = Object.Instantiate(thumbnailManager);
			thumbnailManager.transform.SetParent(_gameFsm.transform);
		}

		if (matchsFactory != null)
		{
			matchsFactory = Object.Instantiate(matchsFactory);
			matchsFactory.transform.SetParent(_gameFsm.transform);
		}

		if (skinManager != null)
		{
			skinManager = Object.Instantiate(skinManager);
			skinManager.transform.SetParent(_gameFsm.transform);
		}

		if (adsManager != null)
		{
			adsManager = Object.Instantiate(adsManager);
			adsManager.transform.SetParent(_gameFsm.transform);
		}

		if (onlineManager != null)
		{
			onlineManager = Object.Instantiate(onlineManager);
			onlineManager.transform.SetParent(_gameFsm.transform);
		}

		if (multiplayerEventsController != null)
		{
			multiplayerEventsController = Object.Instantiate(multiplayerEventsController);
			multiplayerEventsController.transform.SetParent(_gameFsm.transform);
		}


		if (onlineMessagesController != null)
		{
			onlineMessagesController = Object.Instantiate(onlineMessagesController);
			onlineMessagesController.transform.SetParent(_gameFsm.transform);
		}

		if (combatSimulator != null)
		{
			combatSimulator = Object.Instantiate(combatSimulator);
			combatSimulator.transform.SetParent(_gameFsm.transform);
		}

		// Besides being parented, this one also gets a fixed name, as do several later managers.
		if (facebookLogin != null)
		{
			facebookLogin = Object.Instantiate(facebookLogin);
			facebookLogin.name = "FacebookLogin";
			facebookLogin.transform.SetParent(_gameFsm.transform);
		}

		// These windows are not parented. DontDestroyOnLoad acts only on root objects, so they
		// stay at root and outlive scene loads on their own, apart from _gameFsm.
		if (blockPlayWindow != null)
		{
			blockPlayWindow = Object.Instantiate(blockPlayWindow);
			blockPlayWindow.name = "BlockPlayWindow";
			Object.DontDestroyOnLoad(blockPlayWindow.gameObject);
		}

		if (permissionWindow != null)
		{
			permissionWindow = Object.Instantiate(permissionWindow);
			permissionWindow.name = "PermissionWindow";
			Object.DontDestroyOnLoad(permissionWindow.gameObject);
		}

		if (banWindow != null)
		{
			banWindow = Object.Instantiate(banWindow);
			banWindow.name = "BanWindow";
			Object.DontDestroyOnLoad(banWindow.gameObject);
		}

		// The same static-Instance guard as TimeManager. The clone is neither parented nor marked
		// persistent here.
		if (qualitySettingsConfigurator != null && QualitySettingsConfigurator.Instance == null)
		{
			qualitySettingsConfigurator = Object.Instantiate(qualitySettingsConfigurator);
            qualitySettingsConfigurator.name = "QualitySettingsConfigurator";
		}

		if (syncWindow != null)
		{
			syncWindow = Object.Instantiate(syncWindow);
			syncWindow.name = "SyncWindow";
			Object.DontDestroyOnLoad(syncWindow.gameObject);
		}

		if (forceUpdateWindow != null) {
			forceUpdateWindow = Object.Instantiate (forceUpdateWindow);
			forceUpdateWindow.name = "ForceUpdateWindow";
			// Receives the component rather than its gameObject. Unity applies persistence to the
			// component's whole GameObject, the same as for the windows above.
			Object.DontDestroyOnLoad (forceUpdateWindow);
		}

		// A named manager parented under _gameFsm, like the blocks before the windows.
		if (giftManager != null) {
			giftManager = Object.Instantiate (giftManager);
			giftManager.name = "GiftManager";
			giftManager.transform.SetParent(_gameFsm.transform);
		}

		if (imageDownloader != null)
		{
			imageDownloader = Object.Instantiate(imageDownloader);
			imageDownloader.name = "imageDownloader";
			imageDownloader.transform.SetParent(_gameFsm.transform);
		}

		// Guarded by a scene search like the shop objects at the top. When an instance exists,
		// nothing is created and the field stays the prefab. A new clone is left at root,
		// unparented.
		if (appsFlyerTrackerCallbacks != null)
		{
			bool hasAppsFlyerTrackerCallbacks = Object.FindObjectOfType<AppsFlyerTrackerCallbacks> () != null;
			if (hasAppsFlyerTrackerCallbacks == false)
			{
				appsFlyerTrackerCallbacks = Object.Instantiate (appsFlyerTrackerCallbacks);
				appsFlyerTrackerCallbacks.name = "AppsFlyerTrackerCallbacks";
			}
		}

		if (gameSparksUnity != null)
		{
			// Same guard pattern for the next component: create only if none is active in the
			// scene, then name it.
			bool hasGameSparksUnity = Object.FindObjectOfType<GameSparksUnity> () != null;
			if (hasGameSparksUnity == false)
			{
				gameSparksUnity = Object.Instantiate (gameSparksUnity);
				gameSparksUnity.name = "GameSparksUnity";
			}
		}

		if (uniAndroidPermission != null)
		{
			// Same guard again. An inactive existing instance is not found by FindObjectOfType, so
			// a second one would be created.
			bool hasUniAndroidPermission = Object.FindObjectOfType<UniAndroidPermission> () != null;
			if (hasUniAndroidPermission == false)
			{
				uniAndroidPermission = Object.Instantiate (uniAndroidPermission);
				uniAndroidPermission.name = "UniAndroidPermission";
			}
		}

		// From here back to unguarded creation. Each clone is named and parented under _gameFsm.
		if (singlePlayerEventsManager != null)
		{
			singlePlayerEventsManager = Object.Instantiate (singlePlayerEventsManager);
			singlePlayerEventsManager.name = "SinglePlayerEventsManager";
			singlePlayerEventsManager.transform.SetParent (_gameFsm.transform);
		}

		if (boosterManager != null)
		{
			boosterManager = Object.Instantiate (boosterManager);
			boosterManager.name = "BoosterManager";
			boosterManager.transform.SetParent (_gameFsm.transform);
		}

		if (chestRewardGenerator != null)
		{
			// The only block that combines the scene-search guard with parenting. A newly made
			// generator is parented under _gameFsm, while an already existing one is left where it
			// is.
			bool hasManager = Object.FindObjectOfType<ChestRewardGenerator> () != null;
			if (hasManager == false)
			{
				chestRewardGenerator = Object.Instantiate (chestRewardGenerator);
				chestRewardGenerator.transform.SetParent(_gameFsm.transform);
				chestRewardGenerator.name = "ChestRewardGenerator";
			}
		}

		if (seasonEventsManager != null)
		{
			seasonEventsManager = Object.Instantiate (seasonEventsManager);
			seasonEventsManager.name = "SeasonEventsManager";
			seasonEventsManager.transform.SetParent (_gameFsm.transform);
		}

		if (visitCityManager != null)
		{
			visitCityManager = Object.Instantiate (visitCityManager);
			visitCityManager.name = "VisitCityManager";
			visitCityManager.transform.SetParent (_gameFsm.transform);
		}

		if (clanWarsManager != null)
		{
			clanWarsManager = Object.Instantiate (clanWarsManager);
			clanWarsManager.name = "ClanWarsManager";
			clanWarsManager.transform.SetParent(_gameFsm.transform);
		}

		// Last object created. It is parented before being named; the order has no effect on the
		// result.
		if (hardCoinsSavingsController != null)
		{
			hardCoinsSavingsController = Object.Instantiate (hardCoinsSavingsController);
			hardCoinsSavingsController.transform.SetParent (_gameFsm.transform);
			hardCoinsSavingsController.name = "HardCoinsSavingsController";
		}
	}
}
