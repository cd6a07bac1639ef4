/*
 * Adds a launch that waits out the level-up window: TrySafeLaunch starts the tutorial now, or
 * defers it until that window closes.
 */
using UnityEngine;

public abstract class CityTutorial : TutorialConsumableStage
{
	protected bool isPaused = false;
	protected bool waitingForLaunch = false;

	protected void TrySafeLaunch(int _xpAdded)
	{
		if (!consumed)
		{
			// Example: with 1000 XP of which 200 were just added, if the level for 800 is below
			// the level for 1000, the start is deferred.
			if (CityManager.GetCityLevel(GameFSM.userSaveGame.GetUserInfo().GetXp() - _xpAdded) < CityManager.GetCityLevel())
			{
				CityHud.Instance.levelUpWindow.OnClose += HandleOnLevelUpClosed;
				waitingForLaunch = true;
			}
			else
			{
				StartTutorial();
			}
		}
	}

	protected virtual void HandleOnLevelUpClosed()
	{
		CityHud.Instance.levelUpWindow.OnClose -= HandleOnLevelUpClosed;
		if (waitingForLaunch)
		{
			StartTutorial();
			waitingForLaunch = false;
		}
		else if (isPaused)
		{
			Resume();
			isPaused = false;
		}
	}
}
