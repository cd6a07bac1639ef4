/// <summary>
/// Waits for multiplayer results. Every unconsumed Init attaches listeners for scene exit and for
/// the end of results requests. Each time a request ends, the tutorial starts if there are new
/// match results or the results window is open. Starting or leaving the scene detaches both
/// listeners. The stages show one dialog and then end.
/// </summary>
public class MultiplayerCity4Tutorial : CityTutorial
{

	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);

		if (!consumed)
		{
			bool start = false;
			if (!start)
			{
				GameFSM.SceneExit += GameFSM_SceneExit;
				MultiplayerEventsController.OnNewMultiplayerResultsRequestEnds += OnMultiplayerDefenseComplete;
			}
		}
	}
	
	public override void StartTutorial (bool _skipQueue = false)
	{
		base.StartTutorial (_skipQueue);

		GameFSM.SceneExit -= GameFSM_SceneExit;
		MultiplayerEventsController.OnNewMultiplayerResultsRequestEnds -= OnMultiplayerDefenseComplete;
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
		MultiplayerEventsController.OnNewMultiplayerResultsRequestEnds -= OnMultiplayerDefenseComplete;
	}
    
	private void OnMultiplayerDefenseComplete()
	{
		// A request that ends with nothing new and the window closed leaves the listener attached
		// for the next request.
		if (MultiplayerEventsController.Instance.ThereAreNewMatchResults() || CityHud.Instance.multiplayerResultsWindow.IsOpened)
		{
			StartTutorial();
		}
	}
}
