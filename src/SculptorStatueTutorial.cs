/*
 * Shows one dialog once a sculptor statue of the configured orbColor exists. Init starts the
 * tutorial at once if any statue of that color already has a level above zero. Otherwise it waits
 * for completed construction tasks and starts when one targets a statue of that color. Starting or
 * leaving the scene removes both listeners.
 */
using System.Collections.Generic;

using Reborn.TaskManaging;

public class SculptorStatueTutorial : CityTutorial
{
	/// <summary>
	/// The statue color this instance waits for; statues of other colors are ignored.
	/// </summary>
	public OrbManager.OrbColor orbColor;
    
	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);
		
		if (!consumed)
		{
			bool start = false;
			
			List<SculptorStatue> sculptorStatues = CityManager.Instance.GetEntitiesOfType<SculptorStatue>();
			if (sculptorStatues != null && sculptorStatues.Count > 0)
			{
				foreach (SculptorStatue statue in sculptorStatues)
				{
					if (statue.GetLevel() > 0 && statue.orbColor == orbColor)
					{
						start = true;
						StartTutorial();
						// Stops at the first match, so StartTutorial runs once even when several
						// statues match.
						break;
					}
				}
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
		// Non-construction tasks are ignored. A construction whose target is not a statue, or is a
		// statue of another color, also keeps it waiting.
		if (_task.type != TaskTypes.CONSTRUCT)
			return;
		
		SculptorStatue statue = _task.GetTarget() as SculptorStatue;
		if (statue != null && statue.orbColor == orbColor)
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
