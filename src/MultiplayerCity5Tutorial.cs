/// <summary>
/// Shows one dialog when the league event data is outdated for this user. Init looks up the event
/// data by the league event's name, and an unconsumed tutorial starts at once when that data is
/// outdated. Stage 0 shows the dialog; stage 1 ends.
/// </summary>
public class MultiplayerCity5Tutorial : CityTutorial
{

	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);

		bool isOutDated = false;

		LeagueEvent league = MultiplayerEvent.LoadEvent<LeagueEvent>("LeagueEvent");
		MultiplayerEventData leagueEventData = league != null ? GameFSM.gameData.SearchMultiplayerEvent(league.name) : null;
		// A missing league event or missing data leaves isOutDated false, so the tutorial does not
		// start.
		if(leagueEventData != null)
		   isOutDated = leagueEventData.IsOutdated(GameFSM.userSaveGame.GetUserInfo(),league);

		if (!consumed)
		{
			if(isOutDated)
			{
				bool start = false;
				start = true;
				StartTutorial();

				if (!start)
				{
					GameFSM.SceneExit += GameFSM_SceneExit;
				}
			}
		}
	}
	
	public override void StartTutorial (bool _skipQueue = false)
	{
		base.StartTutorial (_skipQueue);

		GameFSM.SceneExit -= GameFSM_SceneExit;
	}
	
	protected override void UpdateStages ()
	{
		switch (CurrentStage)
		{
		case 0:
			RaiseEvent(0);
			ShowDialog(0, true);
			break;
		case 1:
			RaiseEvent(1);
			EndTutorialModule();
			break;
		default:
			break;
		}
	}

	private void GameFSM_SceneExit()
	{
		GameFSM.SceneExit -= GameFSM_SceneExit;
	}
}
