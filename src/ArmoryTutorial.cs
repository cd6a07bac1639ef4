/*
 * Guides the player through building an armory when their item count is one short of the armory's
 * base allowance, and skips itself if an armory already exists. Init decides whether to start.
 * UpdateStages then moves an arrow from the build button to the construction tab and on to the
 * armory's buy button. It then waits on the placement buttons, whose handlers either send the
 * player back to stage 1 or resume to the closing stage.
 */
using UnityEngine;

public class ArmoryTutorial : CityTutorial
{
	public Armory armory;
	public int buildingConstructionTab = 1;

	Armory cachedArmory = null;
	EquipableItemPrefab cachedItem = null;

	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);
		int hqLevel = GameFSM.gameData.GetHqLevel();

		// Only start the tutorial when one more item would reach the allowed quota.
		if (!consumed && GameFSM.gameData.armory.GetAllItems(false).Count + 1 == armory.baseWeaponsAllowed && hqLevel > 1)
		{
			cachedArmory = (Armory)CityManager.Instance.FindBuilding(UniqueBuildingTypes.ARMORY);
			if (cachedArmory == null)
			{
				StartTutorial();
			}
			else
			{
				Skip();
			}
		}
	}

	protected override void UpdateStages()
	{
		switch (CurrentStage)
		{
			// Intro dialog.
			case 0:
				FENLAREXWindow.CloseAll();
				ShowDialog();
				break;

			// Show something to open the Construction Window.
			case 1:
				RaiseEvent(1);

				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildButton, this);
				break;

			// Show a tab of the Construction Window.
			case 2:
				RaiseEvent(2);

				//Add the needed resources to buy the armory.
				AddNeededResources(armory.GetLevelCosts(0));

				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.constructionWindow.buttons[buildingConstructionTab], this);
				break;

			// Show the buy button.
			case 3:
				RaiseEvent(3);
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.constructionWindow.SearchBuildingInfo(armory.GetOriginalPrefabName()).buildButton, this);
				break;

			// Wait for the building to be placed.
			case 4:
				// If the level-up window is showing, placement waits for it to close, and its
				// handler re-enters stage 4.
				if (CityHud.Instance.levelUpWindow.IsOpened && !CityHud.Instance.levelUpWindow.IsClosing)
				{
					CityHud.Instance.levelUpWindow.OnClose += HandleLevelUpOnClosed;
				}
				else
				{
					RaiseEvent(4);
					CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent += HandleOnCancelClickEvent;
					CityHud.Instance.placeBuildingsButtons.okButton.OnClickEvent += HandleOnOkClickEvent;
				}
				break;

			// End tutorial.
			case 5:
				RaiseEvent(5);
				EndTutorialModule(false, true);
				break;
		}
	}

	void HandleOnCancelClickEvent(GameObject _source)
	{
		// Both handlers detach both listeners, so after one click the other button no longer
		// reaches this tutorial.
		CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent -= HandleOnCancelClickEvent;
		CityHud.Instance.placeBuildingsButtons.okButton.OnClickEvent -= HandleOnOkClickEvent;

		GoToStage(1);
	}

	void HandleOnOkClickEvent(GameObject _source)
	{
		CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent -= HandleOnCancelClickEvent;
		CityHud.Instance.placeBuildingsButtons.okButton.OnClickEvent -= HandleOnOkClickEvent;

		Resume();
	}

	void HandleLevelUpOnClosed()
	{
		CityHud.Instance.levelUpWindow.OnClose -= HandleLevelUpOnClosed;
		GoToStage(4);
	}

}
