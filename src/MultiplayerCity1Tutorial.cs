/*
 * Unlocks multiplayer once the player reaches cityLvlForTutorial, and only while the online
 * manager is ready. A player at or above that level, or one with forceMultiplayerTutorial set,
 * starts at once. Otherwise the multiplayer button is hidden and the tutorial waits for a
 * level-up; those subscriptions are dropped on scene exit or on start. Stage 0 reads the league
 * event: outdated data jumps to stage 2, current data jumps to the end, and no data shows the
 * intro dialog. Later stages play a video and point at the multiplayer and configure buttons.
 * Going offline returns to the city scene.
 */
using UnityEngine;
using UnityEngine.Video;

public class MultiplayerCity1Tutorial : CityTutorial
{
	/// <summary>
	/// Init accepts any level at or above this value, but CityLevelUpChecker starts only on an
	/// exact match.
	/// </summary>
	public int cityLvlForTutorial;
	public VideoPlayer videoPlayer;

	/// <summary>
	/// Used with VIDEO_NAME to stream the video when no local copy exists.
	/// </summary>
	private readonly string VIDEO_URL = "http://media-cdn.example/gladiators-heroes/";
	private readonly string VIDEO_NAME = "IntroMultiplayer.mp4";

	/// <summary>
	/// Written and read only in stage 0.
	/// </summary>
	private bool isOutDated = false;

	private VideoPlayer videoPlayerInstance;
	
	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);

		if (!consumed && FENLAREXOnlineManager.Instance.IsReady())
		{
			bool start = false;
			int playerLevel = GameFSM.userSaveGame.user.GetLevel();
			// Equivalent to level >= threshold. With a threshold of 5, level 5 or 7 starts the
			// tutorial; level 4 waits unless forced.
			if (playerLevel > cityLvlForTutorial || playerLevel == cityLvlForTutorial || GameFSM.userSaveGame.forceMultiplayerTutorial)
			{
				start = true;
				StartTutorial();
			}
			else
			{
				CityHud.Instance.multiplayerButton.gameObject.SetActive(false);
			}

			if (!start)
			{
				GameFSM.SceneExit += GameFSM_SceneExit;
				CityHud.Instance.levelUpWindow.OnLevelUpFinish += CityLevelUpChecker;
			}
		}
		else if (!consumed && !FENLAREXOnlineManager.Instance.IsReady())
		{
			CityHud.Instance.multiplayerButton.gameObject.SetActive(false);
		}
	}

	public override void StartTutorial(bool _skipQueue = false)
	{
		base.StartTutorial(_skipQueue);

		// Removes the waiting subscriptions whether or not Init attached them; removing a handler
		// that is not attached does nothing.
		GameFSM.SceneExit -= GameFSM_SceneExit;
		CityHud.Instance.levelUpWindow.OnLevelUpFinish -= CityLevelUpChecker;

		CityHud.Instance.multiplayerButton.gameObject.SetActive(true);
	}
	
	protected override void UpdateStages()
	{
		switch (CurrentStage)
		{
			case 0:
                FENLAREXWindow.CloseAll();

				LeagueEvent league = MultiplayerEvent.LoadEvent<LeagueEvent>("LeagueEvent");
				// Null when the league event fails to load, which leads to the intro dialog.
				MultiplayerEventData leagueEventData = league != null ? GameFSM.gameData.SearchMultiplayerEvent(league.GetName()) : null;
				if(leagueEventData!=null)
				{
					isOutDated = leagueEventData.IsOutdated(GameFSM.userSaveGame.GetUserInfo(), league);
					if(isOutDated)
						GoToStage(2);
					else
					{
						GoToStage(5);
					}
				}
				else
				{
					ShowDialog(0, true);
				}
				break;
			case 1:
				RaiseEvent(1);
				if (FENLAREXOnlineManager.Instance.IsReady())
				{
					EventTracker.Instance.UIInteraction("VideoStart", "IntroductionVideo", "Multiplayer");
					string video = GameFSM.Instance.gameObject.GetComponent<VideoDownloader>().GetVideo(VIDEO_NAME);
					// "None" from VideoDownloader means there is no local file, so the video is
					// streamed from the fallback address.
					if(video.Equals("None")) 
					{
						video = VIDEO_URL + VIDEO_NAME; 
					}

					GameFSM.Instance.SkipInitializationWhenReturningFromBackground(60);
					Handheld.PlayFullScreenMovie (video, Color.black, FullScreenMovieControlMode.Hidden);
					GoToStage(2);
				}
				else
				{
					GameFSM.Instance.GoToCityScene();
				}
				break;
			case 2:
				RaiseEvent(2);
				EventTracker.Instance.UIInteraction("VideoFinish", "IntroductionVideo", "Multiplayer");
				ShowDialog(1, true);
				break;
			case 3:
				RaiseEvent(3);
				if (FENLAREXOnlineManager.Instance.IsReady())
				{
					CityHud.Instance.multiplayerButton.gameObject.SetActive(true);
					EventTracker.Instance.FeatureUnlocked("MultiplayerUnlocked", "Multiplayer");
					GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.multiplayerButton, this);
				}
				else
				{
					GameFSM.Instance.GoToCityScene();
				}
				break;
			case 4:
				RaiseEvent(4);
				if (FENLAREXOnlineManager.Instance.IsReady())
				{	
					MultiplayerEventsWindow multiplayerEventsWindow = CityHud.Instance.multiplayerEventsWindow;
					// If the events window is not open, the tutorial goes back to stage 3 to point
					// at the multiplayer button again.
					if(multiplayerEventsWindow.IsOpened)
					{
						GameObject firstObject = multiplayerEventsWindow.GetFirstEventObjectforTutorial();
						MultiplayerEventInfo mei = firstObject.GetComponent<MultiplayerEventInfo>();
						RebornButton button =  mei.configureButton;
						GameFSM.tutorialHelper.ShowArrowUI(button ,this);
					}
					else
					{
						GoToStage(3);
					}
				}
				else
				{
					GameFSM.Instance.GoToCityScene();
				}
				break;
			case 5:
				RaiseEvent(5);
				EndTutorialModule();
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Drops both listeners so they are not left attached after the scene ends.
	/// </summary>
	private void GameFSM_SceneExit()
	{
		GameFSM.SceneExit -= GameFSM_SceneExit;
		CityHud.Instance.levelUpWindow.OnLevelUpFinish -= CityLevelUpChecker;
	}

	private void CityLevelUpChecker()
	{
		int playerLevel = GameFSM.userSaveGame.user.GetLevel();
		// Exact equality, so a level-up that jumps past the threshold does not start the tutorial
		// here.
		if (playerLevel == cityLvlForTutorial)
		{
			StartTutorial();
		}
	}
}
