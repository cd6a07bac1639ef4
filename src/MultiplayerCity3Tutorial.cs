/// <summary>
/// Comments on the player's last multiplayer match. Init starts an unconsumed tutorial only when a
/// last match exists, was multiplayer and was played by this user, and it stores whether the user
/// won. Stage 0 shows dialog 0 after a win and dialog 1 after a loss; stage 1 ends the module.
/// </summary>
public class MultiplayerCity3Tutorial : CityTutorial
{
	/// <summary>
	/// Set in Init from the last match; read only in stage 0.
	/// </summary>
	private bool win = false;
	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);

		MatchResult lastResult = MatchsFactory.Instance.LastMatchResult;
		
		bool multiplayerCombat = false, wePlayed = false;
		bool last = lastResult != null;
		if (last)
		{
			multiplayerCombat = lastResult.matchSnapshot.type == MatchTypes.MULTIPLAYER;
			wePlayed = lastResult.matchSnapshot.playerInfo.ItsMe(GameFSM.userSaveGame.GetUserInfo());
		}
		
		bool start = false;
		
		if (!consumed)
		{
			if (last)
			{
				if (multiplayerCombat)
				{
					if(wePlayed)
					{
						win = lastResult.IAmTheWinner();
						start = true;
						StartTutorial();
						
						if (!start)
						{
							GameFSM.SceneExit += GameFSM_SceneExit;
						}
					}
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
			FENLAREXWindow.CloseAll();
				RaiseEvent(0);
				if(win)
					ShowDialog(0, true);
				else
					ShowDialog(1, true);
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
