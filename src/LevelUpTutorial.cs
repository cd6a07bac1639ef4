/*
 * Guides the player through building a chosen building and then promoting a fighter who can level
 * up. Stage 0 checks the city and jumps ahead when the building already exists. Stages 1 to 4 walk
 * through the build button, the construction tab, the building's entry and placement. Stages 5, 14
 * and 15 wait on task events. Stages 6 to 13 select the training and residence buildings and open
 * the fighter's promote view. Stages 16 to 19 close the windows, show the last dialog and point at
 * the map button.
 */
using System.Collections.Generic;
using UnityEngine;
using Reborn;
using Reborn.TaskManaging;

public class LevelUpTutorial : CityTutorial {

	/// <summary>
	/// Prefab whose original prefab name is used both to find the built instance and to find its
	/// entry in the construction window.
	/// </summary>
	public Building buildingToBuild;
	/// <summary>
	/// Set in stage 0 to the built instance, then replaced by the sword-and-shield training
	/// building in stages 6 and 15; selection events are compared against it.
	/// </summary>
	private Building cachedBuilding;
	/// <summary>
	/// Index into the construction window's tab buttons that stage 2 points at.
	/// </summary>
	public int buildingConstructionTab;
	/// <summary>
	/// Fighter chosen in Init; stages 9 and 11 work on this fighter.
	/// </summary>
	private CityFighter cachedFighter;

	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t) {
		base.Init(_savedData, _t);

		// NOTE: Conditions may change as the time passes, but we just check at start time.
		if (!consumed && myManager.isTutorialDone<SelectCombatGladiatorTutorial>()) {
			// The loop stops at the first fighter that either has a meta level above 0, which
			// skips the tutorial, or can level up, which is cached. List order matters: a fighter
			// that can level up listed before a meta-levelled one still starts the tutorial. When
			// Skip runs, cachedFighter stays null, so StartTutorial is not reached.
			List<CityFighter> fighters = CityManager.Instance.GetAllFighters();
			foreach (CityFighter f in fighters) {
				if (f.Data.GetMetaLevel() > 0) {
					Skip();
					break;
				}
				if (f.Data.CanLevelUp()) {
					cachedFighter = f;
					break;
				}
			}
			if (cachedFighter != null) {
				StartTutorial();
			}
		}
	}

	protected override void UpdateStages() {
		switch (CurrentStage) {
			// Stage 0 picks the entry point. Built with an active LEVELING_UP task goes to stage
			// 15 to wait for it. Built without one goes to 6. Level 0 goes to 5 to wait for
			// construction. Not built shows the opening dialog.
			case 0: {
				FENLAREXWindow.CloseAll();
				cachedBuilding = CityManager.Instance.FindBuilding(buildingToBuild.GetOriginalPrefabName());
				if(cachedBuilding != null) {
					if(cachedBuilding.GetLevel() > 0) {
						Task<TaskTypes> t = GetLevelingActiveTaskFromSource(cachedBuilding);
						// NOTE: §TASKS_FG this is the case for training grounds.
						if (t != null && t.type == TaskTypes.LEVELING_UP) {
							GoToStage(15);
						}else {
							GoToStage(6);
						}
					} else {
						GoToStage(5);
					}
				} else {
					ShowDialog(-1);
				}
				break;
			}
			case 1: {
				RaiseEvent(1);
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildButton, this);
				break;
			}
			case 2: {
				RaiseEvent(2);
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.constructionWindow.buttons[buildingConstructionTab], this);
				break;
			}
			case 3: {
				RaiseEvent(3);
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.constructionWindow.SearchBuildingInfo(buildingToBuild.GetOriginalPrefabName()).buildButton, this);
				break;
			}
			case 4: {
				RaiseEvent(4);
				// Only the placement cancel and confirm buttons stay usable; cancel rewinds to
				// stage 1 and confirm resumes.
				GameFSM.tutorialHelper.BlockAllButtons(
					CityHud.Instance.placeBuildingsButtons.noButton,
					CityHud.Instance.placeBuildingsButtons.okButton);
				CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent += HandleOnCancelClickEvent;
				CityHud.Instance.placeBuildingsButtons.okButton.OnClickEvent += HandleOnOkClickEvent;
				break;
			}
			case 5: {
				RaiseEvent(5);
				GameFSM.tutorialHelper.BlockAllButtons();
				// Waits for the construction to finish or be quick-completed; the two handlers
				// below decide the next stage.
				TaskManager<TaskTypes>.Instance.OnTaskQuickComplete += HandleOnTaskQuickComplete;
				TaskManager<TaskTypes>.Instance.OnManualTask += HandleOnTask;
				break;
			}
			case 6: {
				RaiseEvent(6);
				cachedBuilding = CityManager.Instance.FindBuilding(UniqueBuildingTypes.SWORD_SHIELD_TRAINING);
				CameraBehaviour.Instance.GoTo(cachedBuilding.transform.position, 0.5f, true, 0.5f);
				GameFSM.tutorialHelper.ShowArrow3D(cachedBuilding.gameObject);
				cachedBuilding.onSelectBuilding += SelectedBuildingHandler;
				break;
			}
			case 7: {
				GameFSM.tutorialHelper.exception = null;
				// With skills still waiting to be chosen, it jumps to stage 16, which waits for
				// the fighter window to close.
				if (GameFSM.gameData.pendingSkillsToSelect.Count > 0) {
					GoToStage(16);
				} else {
					RaiseEvent(7);
					CityManager.Instance.UnselectBuilding();	// This is to avoid the user selecting the building, since
																// after the dialog ends, he/she will end the stage.
					ShowDialog(1);
				}
				break;
			}
			case 8: {
				RaiseEvent(8);
				Building gladiatorResidence = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
				CameraBehaviour.Instance.GoTo(gladiatorResidence.transform.position, 0.5f, true, 0.5f);
				GameFSM.tutorialHelper.ShowArrow3D(gladiatorResidence.gameObject);
				gladiatorResidence.onSelectBuilding += SelectedBuildingHandler;
				break;
			}
			case 9: {
				RaiseEvent(9);
				GameFSM.tutorialHelper.exception = null;
				// Tops up the cached fighter with exactly the experience it still needs for the
				// next level, so the promote step that follows has a fighter that can level up.
				if(!cachedFighter.Data.CanLevelUp()) {
					FighterManager.Instance.AddExp(cachedFighter.Data, cachedFighter.Data.GetRelativeExpToNextLevel());
				}
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.specialButton, this, 75f);
				// Disable Exchange button, otherwise the tutorial breaks if the userclicks on it :\
				CityHud.Instance.buildingSelectedButtons.hireGladiatorButton.interactable = false;
				// Stage 10 is entered only when the fighters window initializes; stage 11 removes
				// this subscription again.
				CityHud.Instance.userFightersWindow.OnInitialize += Resume;
				break;
			}
			case 10: {
				RaiseEvent(10);
				break;
			}
			case 11: {
				RaiseEvent(11);
				// Re-enable Exchange button.
				CityHud.Instance.buildingSelectedButtons.hireGladiatorButton.interactable = true;
				CityHud.Instance.userFightersWindow.OnInitialize -= Resume;
				AvailableGladiatorInfo info = null;
				// The loop does not break, so if several entries match the cached fighter, the
				// last one gets the arrow.
				foreach (AvailableGladiatorInfo info2 in CityHud.Instance.userFightersWindow.gladiatorsInfoArray) {
					if (info2.fighter == cachedFighter) {
						info = info2;
					}
				}
				GameFSM.tutorialHelper.ShowArrowUI(info.btn, this, 75f);
				break;
			}
			case 12: {
				RaiseEvent(12);
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.FighterWindow.fighterView.fighterView.promoteBtn, this, 75f);
				break;
			}
			case 13: {
				RaiseEvent(13);
				// Registers the promote button's listed costs as resources the tutorial needs.
				AddNeededResources(CityHud.Instance.FighterWindow.promoteView.promoteView.multiResourcesButtonInstance.Costs);
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.FighterWindow.promoteView.promoteView.multiResourcesButtonInstance.buyButton, this, 75f);
				GameFSM.tutorialHelper.Block3DButtons();
				// cachedBuilding is the training building from stage 6 here, since stage 8 used a
				// local variable for the residence.
				CameraBehaviour.Instance.GoTo(cachedBuilding.transform.position, 0.5f, false, 1f);
				break;
			}
			case 14: {
				RaiseEvent(14);
				FENLAREXWindow.CloseAll();
				GameFSM.tutorialHelper.BlockAllButtons();
				GameFSM.tutorialHelper.exception = null;
				// Same pair of listeners as stage 5, now waiting on the task that the promote step
				// creates.
				TaskManager<TaskTypes>.Instance.OnTaskQuickComplete += HandleOnTaskQuickComplete;
				TaskManager<TaskTypes>.Instance.OnManualTask += HandleOnTask;
				break;
			}
			case 15: {
				RaiseEvent(15);
				cachedBuilding = CityManager.Instance.FindBuilding(UniqueBuildingTypes.SWORD_SHIELD_TRAINING);
				CameraBehaviour.Instance.GoTo(cachedBuilding.transform.position, 0.5f, false, 1f);
				GameFSM.tutorialHelper.ShowArrow3D(cachedBuilding.gameObject);
				// Only OnTaskComplete is watched here, because this path starts from a leveling
				// task that is already running.
				TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleOnTask;
				break;
			}
			case 16: {
				RaiseEvent(16);
				// Stage 17 runs once the fighter window closes, and it removes this subscription.
				CityHud.Instance.FighterWindow.OnClose += Resume;
				break;
			}
			case 17: {
				CityManager.Instance.UnselectBuilding();
				GameFSM.tutorialHelper.exception = null;
				RaiseEvent(17);
				CityHud.Instance.FighterWindow.OnClose -= Resume;
				FENLAREXWindow.CloseAll();
				ShowDialog(2);
				break;
			}
			case 18: {
				RaiseEvent(18);
				// Report trophy achievement.
				if (Social.localUser.authenticated) {
					Social.ReportProgress("ACHIEVEMENT_ID_FIRST_UPGRADE_SWORD_SHIELD", 100d, (bool success) => { });
				}
				// END.
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.mapButton, this);
				CityManager.Instance.UnselectBuilding();
    			GameFSM.tutorialHelper.Block3DButtons();
				GameFSM.tutorialHelper.exception = null;
				break;
			}
			case 19: {
				RaiseEvent(19);
				EndTutorialModule();
				// Flags in the analytics data that the player's next action is the first one after
				// the tutorial.
				EventTracker.Instance.AnalyticsData.firstActionAfterTutorial = true;
				break;
			}
		}
	}

	/// <summary>
	/// A quick-completed build of the target building sends the tutorial to stage 6. A
	/// quick-completed task that targets a fighter sends it to 16. Both paths restore the buttons
	/// and detach all three task listeners first, so later tasks cannot advance the stages again.
	/// </summary>
	private void HandleOnTaskQuickComplete(Task<TaskTypes> _task) {
		Building building = _task.GetTarget() as Building;
		CityFighter cf = _task.GetTarget() as CityFighter; // In case an extra gladiator is created.
		if (building != null &&
			building.GetOriginalPrefabName() == buildingToBuild.GetOriginalPrefabName()) {
			GameFSM.tutorialHelper.RestoreButtons();
			TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnTask;
			TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTask;
			TaskManager<TaskTypes>.Instance.OnTaskQuickComplete -= HandleOnTaskQuickComplete;
			GoToStage(6);
		} else if (cf != null) {
			GameFSM.tutorialHelper.RestoreButtons();
			TaskManager<TaskTypes>.Instance.OnTaskQuickComplete -= HandleOnTaskQuickComplete;
			TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnTask;
			TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTask;
			GoToStage(16);
		}
	}

	/// <summary>
	/// Fires for a task on the target building or on any fighter. Attached to OnManualTask in
	/// stages 5 and 14 and to OnTaskComplete in stage 15. It detaches every task listener before
	/// resuming, so it acts only once per wait.
	/// </summary>
	private void HandleOnTask(Task<TaskTypes> _task) {
		Building building = _task.GetTarget() as Building;
		CityFighter cf = _task.GetTarget() as CityFighter; // In case an extra gladiator is created.
		if (building != null && building.GetOriginalPrefabName() == buildingToBuild.GetOriginalPrefabName() ||
			cf != null) {
			GameFSM.tutorialHelper.RestoreButtons();
			TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnTask;
			TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTask;
			TaskManager<TaskTypes>.Instance.OnTaskQuickComplete -= HandleOnTaskQuickComplete;
			GameFSM.tutorialHelper.EndArrowAndResume(null);
			Resume();
		}
	}

	/// <summary>
	/// Detaches itself on either outcome. Selecting the building ends the arrow and resumes.
	/// Deselecting re-runs stage 6 for the training building or stage 8 for the residence, and that
	/// stage attaches the handler again.
	/// </summary>
	protected void SelectedBuildingHandler(Building _building, bool _isSelected) {
		if (_building == cachedBuilding) {
			_building.onSelectBuilding -= SelectedBuildingHandler;
			if (_isSelected) {
				GameFSM.tutorialHelper.EndArrowAndResume(this);
			} else {
				// NOTE: In most cases we could simply ignore when the user do not select the building again, but
				// we cannot be sure the connecting dialog will stop and we could then trigger part of the dialog in the
				// wrong moment. At the same time it's better to be safe than sorry.
				ResetToSafeState(6, _building);
			}
		} else if (_building == CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE)) {
			_building.onSelectBuilding -= SelectedBuildingHandler;
			if (_isSelected) {
				GameFSM.tutorialHelper.EndArrowAndResume(this);
			} else {
				// NOTE: In most cases we could simply ignore when the user do not select the building again, but
				// we cannot be sure the connecting dialog will stop and we could then trigger part of the dialog in the
				// wrong moment. At the same time it's better to be safe than sorry.
				ResetToSafeState(8, _building);
			}
		}
	}

	/// <summary>
	/// Detaching both buttons on the first click keeps a quick second click from also running the
	/// other handler.
	/// </summary>
	private void HandleOnCancelClickEvent(GameObject _source) {
		// Avoid double click by hurry failures.
		CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent -= HandleOnCancelClickEvent;
		CityHud.Instance.placeBuildingsButtons.okButton.OnClickEvent -= HandleOnOkClickEvent;
		GoToStage(1);
	}

	private void HandleOnOkClickEvent(GameObject _source) {
		// Avoid double click by hurry failures.
		CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent -= HandleOnCancelClickEvent;
		CityHud.Instance.placeBuildingsButtons.okButton.OnClickEvent -= HandleOnOkClickEvent;
		Resume();
	}

	/// <summary>
	/// Sets the stage field and re-runs UpdateStages directly, so the chosen stage repeats its
	/// setup: camera, arrow and selection listener.
	/// </summary>
	private void ResetToSafeState(int _stage, Building _building) {
		CurrentStage = _stage;
		UpdateStages();
	}

	/// <summary>
	/// Scans the saved active tasks in order and returns the first LEVELING_UP task whose source id
	/// matches the entity, or null if none matches.
	/// </summary>
	public Task<TaskTypes> GetLevelingActiveTaskFromSource(AbstractEntity _source) {
		Task<TaskTypes> activeTask = null;
		foreach (Task<TaskTypes> t in GameFSM.TaskSaveGame.activeTasks) {
			if (t.sourceId == _source.GetId() && t.type == TaskTypes.LEVELING_UP) {
				activeTask = t;
				break;
			}
		}
		return activeTask;
	}
}
