using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Reborn;

/// <summary>
/// Shows how a fighter's training fades by animating the training sliders on the fighter view.
/// </summary>
public class LostTrainingTutorial : CityTutorial {

	public GameObject tutorialHighlight;
	private CityFighter cachedFighter;
	private Building cachedBuilding;

	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t) {
		base.Init(_savedData, _t);
		// NOTE: Conditions may change as the time passes, but we just check at start time.
		if (!consumed && myManager.isTutorialDone<LevelUpTutorial>()) {
			// The highlight prefab is loaded only when this tutorial is pending and
			// LevelUpTutorial is done.
			tutorialHighlight = Resources.Load<GameObject>("Tutorial/Tutorial_Highlight");
		}
	}

	protected override void UpdateStages() {
		switch (CurrentStage) {
			case 0: {
				FENLAREXWindow.CloseAll();
				ShowDialog(-1);
				break;
			}
			case 1: {
				RaiseEvent(1);
				cachedBuilding = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
				GameFSM.tutorialHelper.ShowArrow3D(cachedBuilding.gameObject, this, 2f);
				cachedBuilding.onSelectBuilding += SelectedBuildingHandler;
				break;
			}
			case 2: {
				// Waits for the level-up window to close so the arrow is not hidden behind it.
				if (CityHud.Instance.levelUpWindow.IsOpened && !CityHud.Instance.levelUpWindow.IsClosing) {
					CityHud.Instance.levelUpWindow.OnClose += HandleLevelUpOnClosed;
				} else {
					RaiseEvent(2);
					GameFSM.tutorialHelper.exception = null;
					GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.specialButton, this, 75f);
					CityHud.Instance.userFightersWindow.OnInitialize -= Resume;
					CityHud.Instance.userFightersWindow.OnInitialize += Resume;
				}
				break;
			}
			case 3: {
				RaiseEvent(3);
				cachedBuilding.onSelectBuilding -= SelectedBuildingHandler;
				break;
			}
			case 4: {
				CityHud.Instance.userFightersWindow.OnInitialize -= Resume;
				// The first gladiator of the city is the one whose training is shown fading.
				cachedFighter = CityManager.Instance.GetAllFighters()[0];
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.userFightersWindow.FindGladiator(cachedFighter).btn, this, 75f);
				CityHud.Instance.FighterWindow.fighterView.OnInitialize += HandleOnInitialize;
				break;
			}
			case 5: {
				RaiseEvent(4);
				// Simulate trainings.
				tutorialHighlight = UnityEngine.Object.Instantiate(tutorialHighlight) as GameObject;
				tutorialHighlight.transform.SetParent(CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.transform, false);
				tutorialHighlight.transform.localPosition = Vector3.zero;
				tutorialHighlight.transform.localScale = Vector3.one;
				// Loops forever with a yoyo between scale 1 and 1.25 over one second each way,
				// until it is killed.
				tutorialHighlight.transform.DOScale(Vector3.one * 1.25f, 1f).
					SetLoops(-1, LoopType.Yoyo);
				CityHud.Instance.FighterWindow.OnClose += HandleOnClose;
				EndTutorialModule();
				break;
			}
		}
	}

	private void HandleOnInitialize() {
		CityHud.Instance.FighterWindow.fighterView.OnInitialize -= HandleOnInitialize;
		// Both sliders are raised one step above the current value, and the back slider follows
		// the front one.
		CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainFrontSlider.value += 1f;
		CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainFrontSlider.gameObject.SetActive(true);
		CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainBackSlider.value =
			CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainFrontSlider.value;
		CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainBackSlider.gameObject.SetActive(true);
		myManager.StartCoroutine(ReduceTrainingCoroutine());
	}

	private void HandleOnClose() {
		CityHud.Instance.FighterWindow.OnClose -= HandleOnClose;
		// The tween is killed before the object is destroyed, so DOTween does not keep animating a
		// destroyed transform.
		tutorialHighlight.transform.DOKill();
		UnityEngine.Object.Destroy(tutorialHighlight);
		EndTutorialModule();
		// This stops every coroutine on the manager, including the fading coroutine, if the window
		// closes early.
		myManager.StopAllCoroutines();
	}

	private IEnumerator ReduceTrainingCoroutine() {
		yield return new WaitForSeconds(1f);
		// After 1 s the front bar drops one step, then after 1.5 s more the back bar drops too; a
		// bar at 1 or lower is hidden instead of lowered.
		if (CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainFrontSlider.value > 1f) {
			CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainFrontSlider.value -= 1f;
		} else {
			CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainFrontSlider.gameObject.SetActive(false);
		}
		yield return new WaitForSeconds(1.5f);
		if (CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainBackSlider.value > 1f) {
			CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainBackSlider.value -= 1f;
		} else {
			CityHud.Instance.FighterWindow.fighterView.fighterView.trainingSlider.trainBackSlider.gameObject.SetActive(false);
		}
		CityHud.Instance.FighterWindow.OnClose -= HandleOnClose;
		tutorialHighlight.transform.DOKill();
		UnityEngine.Object.Destroy(tutorialHighlight);
		EndTutorialModule();
	}

	protected void SelectedBuildingHandler(Building _building, bool _isSelected) {
		GameFSM.Instance.StartCoroutine(DelayedSelectedBuildingHandler(_building, _isSelected));
	}

	protected IEnumerator DelayedSelectedBuildingHandler(Building _building, bool _isSelected) {
		yield return new WaitForEndOfFrame();
		if (_building == cachedBuilding) {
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

	private void ResetToSafeState() {
		// We must already be on GladiatorResidence.
		cachedBuilding.onSelectBuilding -= SelectedBuildingHandler;
		// Sets the stage directly back to 1 and re-runs it, so the arrow is shown on the residence
		// again.
		CurrentStage = 1;
		UpdateStages();
	}

	// The user could close the levelupwindow before the tutorialHelper affects it
	// (connecting day overwrites that)
	// This is a Hacky way to take that into account.
	void HandleLevelUpOnClosed() {
		CityHud.Instance.levelUpWindow.OnClose -= HandleLevelUpOnClosed;
		GoToStage(2);
	}
}
