/*
 * Guides the player through building the infirmary once the level-up tutorial is done and some
 * fighter is below full health, and skips itself if the infirmary already exists. Stage 0 holds
 * while another building is upgrading. Stages 1 to 5 lead from the build button to placing the
 * building. Stage 6 handles the gem payment when another upgrade is running, and stage 7 blocks
 * buttons until the infirmary levels up. Each step waits on a task manager, city manager or HUD
 * event, and each handler detaches itself before resuming or jumping back.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using Reborn.TaskManaging;

public class BuildInfirmaryTutorial : CityTutorial
{
	public Building buildingToBuild;
	public int buildingConstructionTab;

	Building cachedBuilding = null;
	CityFighter fighterToHeal;

	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);

		if (!consumed && myManager.isTutorialDone<LevelUpTutorial>())
		{
			// A fighter counts as wounded when its normalized health is below 1; the scan stops at
			// the first one found.
			bool there_is_fighter_wounded = false;
			foreach (CityFighter f in CityManager.Instance.GetAllFighters())
			{
				if (f.Data.normalizedHealth < 1f)
				{
					there_is_fighter_wounded = true;
					break;
				}
			}

			if (there_is_fighter_wounded)
			{
				Building infirmaryBuilding = CityManager.Instance.FindBuilding(buildingToBuild.GetOriginalPrefabName());
				if (infirmaryBuilding != null)
				{
					Skip();
				}
				else
				{
					StartTutorial();
				}
			}
		}
	}

	protected override void UpdateStages()
	{
		switch (CurrentStage)
		{
			case 0:

				// Resume if no building is upgrading, or the upgrading one is the infirmary.
				List<Task<TaskTypes>> activeTasks = TaskManager<TaskTypes>.Instance.GetActiveTasks(TaskTypes.UPGRADE);
				// Entries after the first whose target is not a Building are removed, while the
				// first entry is kept whatever its target; i steps back after each removal so the
				// entry shifted into that slot is still checked.
				for (int i = 0; i < activeTasks.Count; ++i)
				{
					if (i > 0 && activeTasks.Count > 0 && (activeTasks[i].GetTarget() as Building) == null)
					{
						activeTasks.RemoveAt(i);
						i--;
					}
				}
				// Upgrades waiting for manual completion do not hold the tutorial back, and
				// neither do upgrades of the infirmary itself.
				bool anyBuildingUpgradingButInfirmary = activeTasks.Exists((Task<TaskTypes> x) => x.GetTarget() is Building && ((Building)x.GetTarget()).GetOriginalPrefabName() != buildingToBuild.GetOriginalPrefabName() && x.status != Reborn.TaskManaging.Status.WAITING_MANUAL_COMPLETE);

				if (anyBuildingUpgradingButInfirmary)
				{
					// The handler resumes on the next completed upgrade task of any building.
					TaskManager<TaskTypes>.Instance.OnTaskComplete += OtherBuildingTaskHandler;
				}
				else
				{
					Resume();
				}
				break;
			// Intro dialog.
			case 1:
				RaiseEvent(1);
				FENLAREXWindow.CloseAll();
				ShowDialog();
				break;

			// Show something to open the Construction Window.
			case 2:
				RaiseEvent(2);

				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildButton, this);
				break;

			// Show a tab of the Construction Window.
			case 3:
				RaiseEvent(3);

				//Add the needed resources to buy the building.
				AddResourcesOnce(buildingToBuild.GetLevelCosts(0));

				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.constructionWindow.buttons[buildingConstructionTab], this);
				break;

			// Show the buy button.
			case 4:
				RaiseEvent(4);
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.constructionWindow.SearchBuildingInfo(buildingToBuild.GetOriginalPrefabName()).buildButton, this);
				break;

			// Wait for the building to be placed.
			case 5:
				// If a level-up window is open, placement waits until it closes, and its handler
				// re-enters stage 5.
				if (CityHud.Instance.levelUpWindow.IsOpened && !CityHud.Instance.levelUpWindow.IsClosing)
				{
					CityHud.Instance.levelUpWindow.OnClose += HandleLevelUpOnClosed;
				}
				else
				{
					RaiseEvent(5);
					GameFSM.tutorialHelper.BlockUIButtons(CityHud.Instance.placeBuildingsButtons.noButton, CityHud.Instance.placeBuildingsButtons.okButton);
					CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent += HandleOnCancelClickEvent;
					CityHud.Instance.placeBuildingsButtons.okButton.OnClickEvent += HandleOnOkClickEvent;
				}
				break;

			// Skip the building process.
			case 6:
				{
					RaiseEvent(6);

					// Only pay the gems if this building is the only one upgrading.
					activeTasks = TaskManager<TaskTypes>.Instance.GetActiveTasks(TaskTypes.UPGRADE);

					// Only the first active upgrade is inspected: if it targets another building,
					// the answer in the buy-hard window decides the next step, and with no upgrade
					// at all the stage resumes directly.
					if (activeTasks.Count > 0)
					{
						Building b = activeTasks[0].GetTarget() as Building;
						if (b == null)
						{
							// A first task without a Building target leaves the tutorial in this
							// stage without resuming.
							return;
						}
						if (b.GetOriginalPrefabName() != buildingToBuild.GetOriginalPrefabName())
						{
							CityHud.Instance.buyHardWindow.OnYesNoEvent += CityHud_Instance_buyHardWindow_OnYesNoEvent;
						}
					}
					else
					{
						Resume();
					}
					break;
				}

			// Listener to get the manual task of this building upgrade.
			case 7:
				RaiseEvent(7);

				GameFSM.tutorialHelper.BlockAllButtons();
				TaskManager<TaskTypes>.Instance.OnManualTask += FENLAREXTaskManager_Instance_OnManualTask;
				CityManager.Instance.OnBuildingLevelUp += HandleOnBuildingLevelUp;
				break;

			// End tutorial.
			case 8:
				GameFSM.tutorialHelper.RestoreButtons();
				RaiseEvent(8);
				EndTutorialModule(false, true);
				break;
		}
	}

	void OtherBuildingTaskHandler(Task<TaskTypes> _task)
	{
		if (_task.type == TaskTypes.UPGRADE)
		{
			TaskManager<TaskTypes>.Instance.OnTaskComplete -= OtherBuildingTaskHandler;
			Resume();
		}
	}

	void FENLAREXTaskManager_Instance_OnManualTask(Task<TaskTypes> _task)
	{
		// Detaches on the first manual task of any kind, so later manual tasks do not reach this
		// handler.
		TaskManager<TaskTypes>.Instance.OnManualTask -= FENLAREXTaskManager_Instance_OnManualTask;
		// Let the arrow know the building to skip.
		GameFSM.tutorialHelper.exception = CityManager.Instance.FindBuilding(buildingToBuild.GetOriginalPrefabName());
	}

	void CityHud_Instance_buyHardWindow_OnYesNoEvent(bool _paid)
	{
		// Paying resumes to stage 7, and declining sends the player back to the build-button arrow
		// of stage 2.
		CityHud.Instance.buyHardWindow.OnYesNoEvent -= CityHud_Instance_buyHardWindow_OnYesNoEvent;
		if (_paid)
		{
			Resume();
		}
		else
		{
			GoToStage(2);
		}
	}

	void HandleOnCancelClickEvent(GameObject _source)
	{
		CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent -= HandleOnCancelClickEvent;
		CityHud.Instance.placeBuildingsButtons.okButton.OnClickEvent -= HandleOnOkClickEvent;

		GoToStage(2);
	}

	void HandleOnOkClickEvent(GameObject _source)
	{
		CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent -= HandleOnCancelClickEvent;
		CityHud.Instance.placeBuildingsButtons.okButton.OnClickEvent -= HandleOnOkClickEvent;
		Resume();
	}

	void HandleOnBuildingLevelUp(Building _building)
	{
		// Level-ups of other buildings are ignored and leave this listener attached.
		if (_building.GetOriginalPrefabName() == buildingToBuild.GetOriginalPrefabName())
		{
			CityManager.Instance.OnBuildingLevelUp -= HandleOnBuildingLevelUp;
			Resume();
		}
	}

	void HandleLevelUpOnClosed()
	{
		CityHud.Instance.levelUpWindow.OnClose -= HandleLevelUpOnClosed;
		GoToStage(5);
	}
}
