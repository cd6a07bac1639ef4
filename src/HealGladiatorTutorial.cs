using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Reborn;
using Reborn.TaskManaging;

/// <summary>
/// Tutorial that walks the player to the infirmary and through healing one injured, idle fighter;
/// it starts only when such a fighter exists.
/// </summary>
public class HealGladiatorTutorial : CityTutorial {

	private Building infirmaryBuilding;
	private CityFighter fighterToHeal;

	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t) {
		base.Init(_savedData, _t);

		// I check building condition so, in case it's no longer possible,
		// this tutorial won't ever be completed.
		if (!consumed) {
			// With no infirmary yet, or with its upgrade active, the start check is deferred to
			// construction task completion instead.
			infirmaryBuilding = CityManager.Instance.FindBuilding(UniqueBuildingTypes.INFIRMARY);
			if (infirmaryBuilding != null) {
				if (!infirmaryBuilding.IsUpgradeActive()) {
					fighterToHeal = null;
					foreach (CityFighter cf in CityManager.Instance.GetAllFighters()) {
						// Only fighters below full health that have no current action qualify; the
						// first match is the one the tutorial uses.
						if (cf.Data.normalizedHealth < 1f && cf.GetCurrentAction() == TaskTypes.NONE) {
							fighterToHeal = cf;
							break;
						}
					}
					if (fighterToHeal != null) {
						StartTutorial();
					}
				} else {
					// Both normal and quick completion are listened to, so finishing the
					// construction early still triggers the check.
					TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleOnTaskComplete;
					TaskManager<TaskTypes>.Instance.OnTaskQuickComplete += HandleOnTaskComplete;
				}
			} else {
				TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleOnTaskComplete;
				TaskManager<TaskTypes>.Instance.OnTaskQuickComplete += HandleOnTaskComplete;
			}
		}
	}

	protected override void UpdateStages() {
		switch (CurrentStage) {
			case 0: {
				// If the level-up window is still open, the dialog waits for it to close instead
				// of blocking buttons underneath it.
				if (CityHud.Instance.levelUpWindow.IsOpened && !CityHud.Instance.levelUpWindow.IsClosing) {
					CityHud.Instance.levelUpWindow.OnClose += HandleLevelUpOnClosed;
				} else {
					GameFSM.tutorialHelper.BlockAllButtons();
					ShowDialog(-1);
				}
				break;
			}
			case 1: {
				RaiseEvent(1);
				CityManager.Instance.UnselectBuilding();
				// Clearing the selection first makes the player select the infirmary again, which
				// fires the handler that advances the stage.
				GameFSM.tutorialHelper.ShowArrow3D(infirmaryBuilding.gameObject, this, 2f);
				infirmaryBuilding.onSelectBuilding += SelectedBuildingHandler;
				break;
			}
			case 2: {
				RaiseEvent(2);
				GameFSM.tutorialHelper.exception = null;
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.specialButton, this, 75f);
				CityHud.Instance.infirmaryWindow.OnInitialize += Resume;
				break;
			}
			case 3: {
				RaiseEvent(3);
				infirmaryBuilding.onSelectBuilding -= SelectedBuildingHandler;
				break;
			}
			case 4: {
				CityHud.Instance.infirmaryWindow.OnInitialize -= Resume;
				// The gold for the first listed fighter's heal is granted so the highlighted
				// action button can always be paid for.
				AddNeededResources(new FENLAREXResourcesCollection(
					ResourceTypes.GOLD,
					((FENLAREXGladiatorInfirmaryInfo)CityHud.Instance.infirmaryWindow.gladiatorListInfo[0]).goldCost
				));
				GameFSM.tutorialHelper.ShowArrowUI(((FENLAREXGladiatorActionInfo)CityHud.Instance.infirmaryWindow.gladiatorListInfo[0]).actionButton, this, 75f);
				break;
			}
			case 5: {
				RaiseEvent(4);
				// Report trophy achievement.
				if (Social.localUser.authenticated) {
					Social.ReportProgress("ACHIEVEMENT_ID_FIRST_USE_THE_INFIRMARY", 100d, (bool success) => { });
				}
				// END.
				EndTutorialModule();
				// Ending the module does not close the infirmary window, so it is closed here
				// explicitly.
				if (CityHud.Instance.infirmaryWindow.IsOpened) {
					CityHud.Instance.infirmaryWindow.Close(true);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Once construction of the infirmary is started by hand, the infirmary becomes the helper's
	/// exception and this handler detaches itself.
	/// </summary>
	private void HandleOnManualTask(Task<TaskTypes> _task) {
		if (infirmaryBuilding == null) {
			infirmaryBuilding = CityManager.Instance.FindBuilding(UniqueBuildingTypes.INFIRMARY);
		}
		if (_task.type == TaskTypes.CONSTRUCT && _task.GetTarget() == infirmaryBuilding) {
			TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnManualTask;
			GameFSM.tutorialHelper.exception = infirmaryBuilding;
		}
	}

	private void HandleOnTaskComplete(Task<TaskTypes> _task) {
		if (_task.type == TaskTypes.CONSTRUCT) {
			Building building = _task.GetTarget() as Building;
			// Matched by prefab name because the completed target may not be the cached infirmary
			// reference.
			if (building != null && building.GetOriginalPrefabName() == "Infirmary") {
				infirmaryBuilding = CityManager.Instance.FindBuilding(UniqueBuildingTypes.INFIRMARY);
				fighterToHeal = null;
				foreach (CityFighter cf in CityManager.Instance.GetAllFighters()) {
					// Unlike Init, idleness here means no current task rather than no current
					// action.
					if (cf.Data.normalizedHealth < 1f && cf.GetCurrentTask() == null) {
						fighterToHeal = cf;
						break;
					}
				}
				if (fighterToHeal != null) {
					StartTutorial();
				}
			}
		}
	}

	protected void SelectedBuildingHandler(Building _building, bool _isSelected) {
		GameFSM.Instance.StartCoroutine(DelayedSelectedBuildingHandler(_building, _isSelected));
	}

	protected IEnumerator DelayedSelectedBuildingHandler(Building _building, bool _isSelected) {
		// Waiting for the end of the frame lets the selection change settle before the stage is
		// advanced or reset.
		yield return new WaitForEndOfFrame();
		if (_building == infirmaryBuilding) {
			if (_isSelected) {
				GameFSM.tutorialHelper.EndArrowAndResume(null);
			} else {
				// NOTE: In most cases, we could simply ignore when the user does not select the building again, but
				// we cannot be sure the connecting day will stop and we could then trigger part of the dialog in the
				// wrong moment. At the same time, it's better to be safe than sorry.
				ResetToSafeState();
			}
		}
	}

	/// <summary>
	/// Rewinds to stage 1, whose handling shows the arrow on the infirmary again.
	/// </summary>
	private void ResetToSafeState() {
		infirmaryBuilding.onSelectBuilding -= SelectedBuildingHandler;
		CityHud.Instance.infirmaryWindow.OnInitialize -= Resume;
		GoToStage(1);
	}

	// The user could close the levelupwindow before the tutorialHelper affects it
	// (connecting day overwrites that)
	// This is a Hacky way to take that into account.
	void HandleLevelUpOnClosed() {
		// Unsubscribes first so that a later close of the same window cannot restart the tutorial.
		CityHud.Instance.levelUpWindow.OnClose -= HandleLevelUpOnClosed;
		GoToStage(1);
	}
}
