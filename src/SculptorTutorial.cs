/*
 * Shows one dialog once a Sculptor building is built. Init starts the tutorial at once if the
 * first listed sculptor has a level above zero. Otherwise it waits for a completed construction
 * task whose target is a Sculptor. Starting or leaving the scene removes both listeners, and the
 * stages show the dialog and then end.
 */
using System.Collections.Generic;

using Reborn.TaskManaging;

public class SculptorTutorial : CityTutorial
{   
	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);
		
		if (!consumed)
		{
			bool start = false;
			
			List<Sculptor> sculptors = CityManager.Instance.GetEntitiesOfType<Sculptor>();
			// Only the first listed sculptor's level is checked.
			if(sculptors != null && sculptors.Count>0 && sculptors[0].GetLevel() > 0)
			{
				start = true;
				StartTutorial();
			}
			if (!start)
			{
				GameFSM.SceneExit += GameFSM_SceneExit;
				TaskManager<TaskTypes>.Instance.OnTaskComplete += OnTaskCompleted;
			}
		}
	}
	
	private void OnTaskCompleted (Reborn.TaskManaging.Task<TaskTypes> _task)
	{
		if (_task.type != TaskTypes.CONSTRUCT)
			return;
		
		Sculptor sculptor = _task.GetTarget() as Sculptor;
		// Any constructed Sculptor starts the tutorial; its level is not checked here.
		if (sculptor != null)
		{
			StartTutorial();
		}
	}
	
	private void GameFSM_SceneExit()
	{
		GameFSM.SceneExit -= GameFSM_SceneExit;
		TaskManager<TaskTypes>.Instance.OnTaskComplete -= OnTaskCompleted;
	}

	public override void StartTutorial (bool _skipQueue = false)
	{
		base.StartTutorial (_skipQueue);

		GameFSM.SceneExit -= GameFSM_SceneExit;
		TaskManager<TaskTypes>.Instance.OnTaskComplete -= OnTaskCompleted;
	}
    
	protected override void UpdateStages()
	{
		switch (CurrentStage)
		{
            
			case 0:
				FENLAREXWindow.CloseAll();
				ShowDialog(0, true);
				break;
			case 1:
				EndTutorialModule();
				break;
			default:
				break;
		}
	}
}
