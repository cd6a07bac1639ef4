/*
 * Starts a one-dialog tutorial only when the player has at most one fighter and the last recorded
 * combat was lost without surrendering; with more than one fighter it skips. Stage 0 closes every
 * window and shows dialog 0, and stage 1 ends the module.
 */
using UnityEngine;
using Reborn;
using Reborn.TaskManaging;

public class HireMoreGladiatorsTutorial : CityTutorial
{
	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t) {
		base.Init(_savedData, _t);
		// NOTE: Conditions may change as the time passes, but we just check at start time.
		if (!consumed) {
			if (GameFSM.gameData.fighters.Count > 1) {
				Skip();
			} else if (GameFSM.Instance.combatState.lastCombatResult != null &&
				!GameFSM.Instance.combatState.lastCombatResult.IAmTheWinner() && 
				!GameFSM.Instance.combatState.lastCombatResult.surrender)
			{
				StartTutorial();
			}
		}
	}

	protected override void UpdateStages() {
		switch (CurrentStage) {
			case 0: {
				FENLAREXWindow.CloseAll();
				ShowDialog(0);
				break;
			}
			case 1: {
				EndTutorialModule();
				break;
			}
		}
	}

}
