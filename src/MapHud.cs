/*
 * Runs the world-map HUD. Awake registers the instance as Instance, replaces each window prefab
 * field with a child instance on its canvas layer, and subscribes to mission-button clicks; Init
 * then wires the city, notification and chest events. While any window is open, a mission click
 * opens nothing. Otherwise campaign and challenge missions go to their info windows, and
 * single-player events go to an error, a reward claim or the event window. OnDestroy removes the
 * city, last-mission, mission-button and chest handlers.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class MapHud : ResourceHud {
	/// <summary>
	/// Set in Awake to the latest instance; the reward-claim branch below reaches its own window
	/// through it.
	/// </summary>
	public static MapHud Instance { get; private set; }


	public RebornButton cityBtn;
	public RebornButton notificationsBtn;
	public RebornButton hideNotificationsBtn;
	public RebornButton goToLastMissionButton;
	public AbstractMissionButton storyBtnPrefab;
	public AbstractMissionButton playerBtnPrefab;
	public AbstractMissionButton resourcesBaseBtnPrefab;
	public AbstractMissionButton aiBtnPrefab;
	public MissionInfoWindow campaignMissionWindow;
	public MissionInfoWindow randomMissionWindow;
	public SinglePlayerEventWindow singlePlayerEventWindow;
	public StageInfoWindow stageInfoWindow;
	public FENLAREXBuyHardWindow buyHardWindow;
	public WorldMapRewardsWindow worldMapRewardsWindow;
	public GameObject notificationsList;
	public Dialog bossMapDialogPrefab;
	public AudioClip goToLastMissionFlagSound;
	public ChallengeProgressUI progressOfNormalCombats;
	public ChallengeProgressUI progressOfHardCombats;
	public float timeToFocusOnNextMission = 0.4f;
	public GameObject hud;
	public GameObject resources;
	public UIClanChat uiClanChat;
	public UIClanChatButton chatButton;
	public HardCoinsSavingsButton hardCoinsSavingsButton;
	public HardCoinsSavingsWindow hardCoinsSavingsWindow;

	DialogManager dialogManager;

	protected override void Awake ()
	{
		base.Awake();
		Instance = this;

		// Each prefab field is overwritten with its created child, so after Awake these fields
		// refer to live instances.
		campaignMissionWindow = CreateChild(campaignMissionWindow as FENLAREXWindow, CanvasLayer.WINDOWS) as MissionInfoWindow;
		randomMissionWindow = CreateChild(randomMissionWindow as FENLAREXWindow, CanvasLayer.WINDOWS) as MissionInfoWindow;
		singlePlayerEventWindow = CreateChild(singlePlayerEventWindow as FENLAREXWindow, CanvasLayer.WINDOWS) as SinglePlayerEventWindow;
		stageInfoWindow = CreateChild(stageInfoWindow as FENLAREXWindow, CanvasLayer.WINDOWS) as StageInfoWindow;
		buyHardWindow = (CreateChild(buyHardWindow, CanvasLayer.WINDOWS) as FENLAREXBuyHardWindow).GetComponent<FENLAREXBuyHardWindow>();
		worldMapRewardsWindow = CreateChild(worldMapRewardsWindow, CanvasLayer.WINDOWS) as WorldMapRewardsWindow;
		uiClanChat = CreateChild(uiClanChat, CanvasLayer.CHAT) as UIClanChat;
		hardCoinsSavingsWindow = CreateChild(hardCoinsSavingsWindow, CanvasLayer.WINDOWS) as HardCoinsSavingsWindow;
		goToLastMissionButton.OnClickEvent  += GoToLastMissionButton_OnClickEvent;
		dialogManager = new DialogManager();
		if (chatButton != null)
		{
			chatButton.SetClanChat(uiClanChat);
		}

		uiClanChat.Close();

		
		// The event is reached through the type, so this subscription stays until OnDestroy
		// removes it.
		AbstractMissionButton.OnMissionButtonClicked += HandleOnMissionButtonClicked;
		if(hardCoinsSavingsButton != null) 
		{
			// The savings are shown once, at Awake, from the controller singleton.
			hardCoinsSavingsButton.UpdateSavings(HardCoinsSavingsController.Instance.GetSavings());
			
			hardCoinsSavingsButton.button.OnClickEvent += OpenHardCoinsSavingsWindow;
		}
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		cityBtn.OnClickEvent -= OnCityTouch;
		goToLastMissionButton.OnClickEvent  -= GoToLastMissionButton_OnClickEvent;
		AbstractMissionButton.OnMissionButtonClicked -= HandleOnMissionButtonClicked;
		MissionChestInMap.OnMissionChestOpened -= HandleOnMissionChestOpened;
	}

	public override void Init(UserInfo _user) {
		base.Init(_user);
		cityBtn.OnClickEvent += OnCityTouch;
		notificationsBtn.OnClickEvent += OnNotificationsTouch;
		hideNotificationsBtn.OnClickEvent += OnNotificationsTouch;
		MissionChestInMap.OnMissionChestOpened += HandleOnMissionChestOpened;
	}

	void HandleOnMissionChestOpened (MissionChestInMap _chest, RewardsRegistry _rewards)
	{
		FENLAREXWindow.CloseAll();
		worldMapRewardsWindow.Open(_rewards);
	}

	void HandleOnMissionButtonClicked (AbstractMissionButton _missionButton)
	{

		// No mission window opens while any window is already open.
		if(FENLAREXWindow.GetOpenedWindows() > 0)
		{
			return;
		}
			// campaign or challenge mission

		if(_missionButton.missionType == MatchTypes.CAMPAIGN || _missionButton.missionType == MatchTypes.CHALLENGE)
		{
			MissionInfoWindow infoWindow = null;
			switch(_missionButton.missionType)
			{
				case MatchTypes.CAMPAIGN:
				{
					infoWindow = campaignMissionWindow;
					break;
				}
				case MatchTypes.CHALLENGE:
				{
					infoWindow = randomMissionWindow;
					break;
				}
					
			}

				// infoWindow is always set here, because the outer condition only lets in CAMPAIGN
				// and CHALLENGE.
				infoWindow.Setup(_missionButton.mapMission);
				infoWindow.Open();
		}
		else if(_missionButton.missionType == MatchTypes.SINGLE_PLAYER_EVENT)
		{
			string error;
			// If the public prerequisites fail, their error message is shown. Otherwise a finished
			// event is claimed right away and its rewards are shown, and an unfinished event opens
			// the event window.
			bool  canBePlayed = _missionButton.singlePlayerEvent.MeetPublicPreRequiremenets(out error);
			if(!canBePlayed)
			{
				ErrorMessageManager.Instance.ShowError(error, true); 
			}
			else
			{
				if(_missionButton.singlePlayerEvent.HasFinished())
				{
					// The rewards are read before the button's claim handler runs.
					RewardsRegistry rewards = SinglePlayerEventsManager.Instance.GetCurrentRewardFromEvent(_missionButton.singlePlayerEvent.GetId(), true);

					// The as cast gives null for any other button subclass, so this branch expects
					// a SinglePlayerEventMissionButton.
					SinglePlayerEventMissionButton spButton = _missionButton as SinglePlayerEventMissionButton;
					spButton.OnEventClaimRewards();

					MapHud.Instance.worldMapRewardsWindow.Open(rewards);
				}
				else
				{
					singlePlayerEventWindow.Open(_missionButton.singlePlayerEvent);
				}
			}
		}
	}

	void OnCityTouch(GameObject _source) {
		EventTracker.Instance.UIInteraction("GoTo", "City", "Scene");
		GameFSM.Instance.GoToCityScene();
	}

	void OnNotificationsTouch(GameObject _source) {
		// Shared by both buttons: the list shows when the notifications button fired and hides
		// when the hide button did.
		notificationsList.SetActive(notificationsBtn.gameObject == _source);
	}

	/// <summary>
	/// Anchors a boss dialog to the fighter's helmet anchor with a 50 offset above it, then fills
	/// in the boss name and the localized line. The prefab needs BossDialog and
	/// CombatDialogContainer components.
	/// </summary>
	public BossDialog ShowDialog(string _dialog, CityFighter _fighter) {
		FighterEquipment equipment = _fighter.GetComponent<FighterEquipment>();
		BossDialog dialog = dialogManager.ShowDialog(equipment.helmetAnchor, 
													bossMapDialogPrefab, 
													50f,
													true,
													Dialog.DialogPosition.UP) as BossDialog;
		dialog.bossName.text = _fighter.Data.name;
		dialog.bossName.ArabicFix();
		dialog.GetComponent<CombatDialogContainer>().Init(RebornLocalization.Get(_dialog));
		return dialog;
	}

	void GoToLastMissionButton_OnClickEvent (GameObject _source)
	{
		// Targets the last campaign mission's 3D button, or the caravan's button when none is set.
		Transform lastMissionButton3D = MapManager.Instance.LastCampaignMission3DButton != null ? MapManager.Instance.LastCampaignMission3DButton.transform :
										MapManager.Instance.Caravan3DButton.transform;
		EventTracker.Instance.UIInteraction("Button", "GoToLastMission", "Map");
	

		if(lastMissionButton3D == null) return;
		
		// Completing any running tween first keeps repeated taps from stacking punch scales.
		lastMissionButton3D.transform.DOKill(true);

		// The punch waits 90% of the camera travel time, which is 0.36 s with the default 0.4 s.
		// The flag then pulses and the sound plays just before the camera arrives.
		Tweener punchScale =lastMissionButton3D.transform.DOPunchScale(Vector3.one  *1.2f,0.3f, 1, 1f).SetDelay(timeToFocusOnNextMission * 0.9f);
		punchScale.OnStart(()=>{
			SoundManager.Instance.Play2DSound(goToLastMissionFlagSound, SoundManager.SoundMangerAudiomixers.MUSIC);
		});

		
		
		Vector3 posMission = lastMissionButton3D.position;
		CameraBehaviour.Instance.GoTo(posMission, 0.1f, true, timeToFocusOnNextMission);
	}

	void OpenHardCoinsSavingsWindow(GameObject _source)
	{
		hardCoinsSavingsWindow.Open();
	}


}
