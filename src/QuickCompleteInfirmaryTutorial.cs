/*
 * Shows nothing itself; UpdateStages is empty. An unconsumed instance listens for tutorial
 * completions and skips itself when BuildInfirmaryTutorial completes.
 */
using Reborn.TaskManaging;

public class QuickCompleteInfirmaryTutorial : TutorialConsumableStage
{
	public Building building;
	private Building cachedBuilding;
	private Reborn.TaskManaging.Task<TaskTypes> cachedTask;
	
	protected bool hasStarted;
	
	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);
		
		hasStarted = false;
		if (!consumed)
		{
			myManager.OnTutorialComplete += HandleOnTutorialComplete;
		}
	}
    
	private void HandleOnTutorialComplete (System.Type _stage)
	{
		// An exact type match; any other completed stage is ignored.
		if(_stage == typeof(BuildInfirmaryTutorial))
			Skip();
	}

	protected override void UpdateStages()
	{
	}
}
