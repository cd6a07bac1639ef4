using Reborn;
using System.Collections.Generic;
using UnityEngine;
using Reborn.TaskManaging;

/// <summary>
/// Tutorial for forging: open the forge, pick a main item, feed secondary items, then forge; stages
/// are driven by window and item events.
/// </summary>
public class ForgeTutorial : CityTutorial
{
	public EquipableItemData mainItem;
	public EquipableItemData[] secondaryItems;

	private Building forge;

	private Task<TaskTypes> task;
	private bool levelUpWindowOpened = false;

	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);

		if(false == consumed)
		{
			forge = CityManager.Instance.FindBuilding(UniqueBuildingTypes.FORGE);
			
			if(null != forge)
			{
				if(false == forge.IsUpgradeActive())
				{
					// Set before starting because the forge may already be built while the
					// tutorial is still unconsumed.
					forge.GetComponent<Forge>().isTutorial = true; // This because, maybe is already done and the tutorial still continues..
					StartTutorial();
				}
				else
				{	// If building is not ready we wait for it to finish...
					TaskManager<TaskTypes>.Instance.OnTaskComplete += OnBuildingComplete;
				}
			}
			else
			{	// If the player does not have forge yet, it must build the forge...
				// With no forge yet, the tutorial waits for any building task and filters for the
				// forge in HandleLevelUpOnClosed.
				TaskManager<TaskTypes>.Instance.OnTaskComplete += OnBuildingComplete;
			}

			// Only registered when pending; StartTutorial removes it, so it guards just the
			// waiting phase.
			GameFSM.SceneExit += GameFSM_SceneExit;
		}
	}

	public override void StartTutorial(bool _skipQueue = false)
	{
		base.StartTutorial(_skipQueue);

		GameFSM.SceneExit -= GameFSM_SceneExit;
		TaskManager<TaskTypes>.Instance.OnTaskComplete -= OnBuildingComplete;

		// Hard-coin purchases stay disabled until the forge window closes at the end of the
		// tutorial.
		CityHud.Instance.addHardCoinsButton.interactable = false;
	}

	protected override void UpdateStages()
	{
		switch(CurrentStage)
		{
			case 0:	// Initialize
				TaskManager<TaskTypes>.Instance.OnTaskComplete -= OnBuildingComplete;
				// Stage 0 is also where closing the forge window during main-item selection lands,
				// so that listener is dropped here before restarting.
				CityHud.Instance.forgeWindow.OnClose -= OnCloseAllInItemInfoWindowInMainItemStep;
				FENLAREXWindow.CloseAll();
				ShowDialog(0, true);
				break;
			case 1:	// Arrow Forge
				GameFSM.tutorialHelper.ShowArrow3D(forge.gameObject, this, 2f);
				forge.onSelectBuilding += OnSelectedBuildingHandler;
				break;
			case 2:	// Open
				CityHud.Instance.buildingSelectedButtons.upgradeButton.interactable = false;    // Disable upgrade button in tutorial
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.specialButton, this);
				CityHud.Instance.forgeWindow.OnOpen += OnOpenForgeWindow;
				break;
			case 4:	// ShowDialog() 1
				ShowDialog(1, true);
				break;
			case 5:	// main item -> main item arrow
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.forgeWindow.mainItemButton, this, 0f);
				// Closing and the background are blocked during main-item selection; stage 8
				// restores both.
				CityHud.Instance.forgeMainItemWindow.closeAllButton.interactable = false;
				CityHud.Instance.forgeMainItemWindow.DeActivateBackground();
				CityHud.Instance.forgeMainItemWindow.OnClickMainItem += OnSelectMainItem;
				CityHud.Instance.forgeWindow.OnClose += OnCloseAllInItemInfoWindowInMainItemStep;
				break;
			case 7: // Show dialog task 015
				ShowDialog(2, true);
				break;
			case 8:	// first secondary item -> first secondary item arrow
				CityHud.Instance.forgeMainItemWindow.closeAllButton.interactable = true;
				CityHud.Instance.forgeMainItemWindow.ActivateBackground();
				CityHud.Instance.forgeWindow.OnClose -= OnCloseAllInItemInfoWindowInMainItemStep;
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.forgeWindow.forgedItem1Button, this, 0f);
				break;
			case 9:	// closest secondary item -> closest secondary item arrow
				// Secondary items are pointed at in fixed order through garbage indices 0 to 3, so
				// the window must hold at least four entries.
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.forgeSecondaryItemWindow.garbage[0].GetComponent<FENLAREXForgeSecondaryItem>().btn, this, 0f);
				break;
			case 10:	// once weapon is max level -> farther away secondary item arrow
				// Reaching max weapon level skips straight to stage 13, whichever secondary step
				// is current.
				FENLAREXForgeSecondaryItemsWindow.OnMaxWeaponLevelReached += FENLAREXForgeSecondaryItemsWindow_OnMaxWeaponLevelReached;
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.forgeSecondaryItemWindow.garbage[1].GetComponent<FENLAREXForgeSecondaryItem>().btn, this, 0f);
				break;
			case 11: // next distance secondary item -> next distance secondary item arrow
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.forgeSecondaryItemWindow.garbage[2].GetComponent<FENLAREXForgeSecondaryItem>().btn, this, 0f);
				break;
			case 12: // farthest secondary item -> farthest secondary item arrow
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.forgeSecondaryItemWindow.garbage[3].GetComponent<FENLAREXForgeSecondaryItem>().btn, this, 0f);
				break;
			case 13: // secondary items done, close windows -> close secondary items window arrow
				FENLAREXForgeSecondaryItemsWindow.OnMaxWeaponLevelReached -= FENLAREXForgeSecondaryItemsWindow_OnMaxWeaponLevelReached; // you never know...
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.forgeSecondaryItemWindow.bar.nextButton, this, 0f);
				// The forged item icon appearing is what signals that the secondary window has
				// closed.
				CityHud.Instance.forgeWindow.forgedItems[0].icon.onShow += OnCloseSecondaryItemsWindow;
				break;
			case 14: // close item window arrow
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.forgeSecondaryItemWindow.bar.nextButton, this, 0f);
				break;
			case 15: // show dialog task 017
				ShowDialog(3, true);
				break;
			case 16:	// put secondary items in tutorial object
				// The gold cost is always at index 0; a second entry holds the transmutation stone
				// quantity, whose stone type follows the main item rarity.
				if(CityHud.Instance.forgeWindow.selectSecondaryItemState.costForForge.Length > 1)
				{
					EquipableItemData _main = CityHud.Instance.forgeWindow.mainItemData;
					EquipableItemPrefab _mainItemPrefab = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_main.objPath);
					Rarity _mainRarity = _mainItemPrefab.GetRarity();
					int _quantity = CityHud.Instance.forgeWindow.selectSecondaryItemState.costForForge[1].quantity;
					// Rarities outside R1 to R5 add no resources.
					switch(_mainRarity) // Costs multitude in high quality weapons
					{
						case Rarity.R1:
							AddNeededResources(new FENLAREXResourcesCollection(ResourceTypes.GOLD, CityHud.Instance.forgeWindow.selectSecondaryItemState.costForForge[0].quantity));
							break;
						case Rarity.R2:
							AddNeededResources(new FENLAREXResourcesCollection(ResourceTypes.GOLD, CityHud.Instance.forgeWindow.selectSecondaryItemState.costForForge[0].quantity), 
												new FENLAREXResourcesCollection(ResourceTypes.FORGE_TRANSMUTATION_STONE_R2, _quantity));
							break;
						case Rarity.R3:
							AddNeededResources(new FENLAREXResourcesCollection(ResourceTypes.GOLD, CityHud.Instance.forgeWindow.selectSecondaryItemState.costForForge[0].quantity), 
												new FENLAREXResourcesCollection(ResourceTypes.FORGE_TRANSMUTATION_STONE_R3, _quantity));
							break;
						case Rarity.R4:
							AddNeededResources(new FENLAREXResourcesCollection(ResourceTypes.GOLD, CityHud.Instance.forgeWindow.selectSecondaryItemState.costForForge[0].quantity), 
												new FENLAREXResourcesCollection(ResourceTypes.FORGE_TRANSMUTATION_STONE_R4, _quantity));
							break;
						case Rarity.R5:
							AddNeededResources(new FENLAREXResourcesCollection(ResourceTypes.GOLD, CityHud.Instance.forgeWindow.selectSecondaryItemState.costForForge[0].quantity), 
												new FENLAREXResourcesCollection(ResourceTypes.FORGE_TRANSMUTATION_STONE_R5, _quantity));
							break;
					}
				}
				else
				{	// Only gold is needed
					AddNeededResources(new FENLAREXResourcesCollection(ResourceTypes.GOLD, CityHud.Instance.forgeWindow.selectSecondaryItemState.costForForge[0].quantity));
				}
				ActivateWeapons();
				RaiseEvent(16);
				break;
			case 17:	// forgeWindow -> forge button title arrow
				((Forge)forge.GetComponent<Forge>()).isTutorial = true;
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.forgeWindow.forgeButton.buyButton, this, 0f);
				CityHud.Instance.itemDetailInfoWindow.OnCloseItemWindow += OnItemClose;
				break;
			case 19: // leave forge tutorial mode and wait for the forge window to close
				CityHud.Instance.forgeWindow.isTutorial = false;
				CityHud.Instance.forgeWindow.OnClose += OnCloseForgeWindowWhenFinish;
				break;
			case 21:	// Finish
				CityHud.Instance.buildingSelectedButtons.upgradeButton.interactable = true;
				EndTutorialModule();
				break;
		}
	}

	private void GameFSM_SceneExit()
	{	// If we leave this scene, any awaiting listeners need to be removed...
		GameFSM.SceneExit -= GameFSM_SceneExit;
		TaskManager<TaskTypes>.Instance.OnTaskComplete -= OnBuildingComplete;
		CityHud.Instance.forgeWindow.OnOpen -= OnOpenForgeWindow;
		CityHud.Instance.forgeMainItemWindow.OnClickMainItem -= OnSelectMainItem;
		CityHud.Instance.forgeSecondaryItemWindow.OnClose -= OnCloseSecondaryItemsWindow;
		CityHud.Instance.itemDetailInfoWindow.OnCloseItemWindow -= OnItemClose;
		if(null != forge)
		{
			forge.onSelectBuilding -= OnSelectedBuildingHandler;
		}
	}
	// To be executed when the forge is finished building...
	private void OnBuildingComplete(Task<TaskTypes> _task)
	{
		if(true == levelUpWindowOpened)
		{	// Already waiting for the level-up window; keep the forge task if it arrives
			if(true == IsForgeTask(_task))
			{
				task = _task;
			}
			return;
		}

		task = _task;

		// A forge completion that arrives while the level-up window is open is held back until
		// that window closes, so the two do not overlap.
		if(true == CityHud.Instance.levelUpWindow.IsOpened && false == CityHud.Instance.levelUpWindow.IsClosing)
		{	// If the levelup window is opened, we need to way until he is closed!
			levelUpWindowOpened = true;
			CityHud.Instance.levelUpWindow.OnClose += HandleLevelUpOnClosed;
		}
		else
		{
			HandleLevelUpOnClosed();
		}
	}

	private void HandleLevelUpOnClosed()
	{
		// The close listener was only added when the level-up window was open, so it is only
		// removed in that case.
		if(true == levelUpWindowOpened)
		{	// Anyhow, this need to be clean up!
			CityHud.Instance.levelUpWindow.OnClose -= HandleLevelUpOnClosed;
			levelUpWindowOpened = false;
		}
		
		if(TaskTypes.BUILDING_UPGRADE == task.type)
		{
			Building _b = task.GetTarget() as Building;
			
			// Matches by prefab name, and the forge is looked up again because Init may have found
			// none.
			if(null != _b && "Forge" == _b.GetOriginalPrefabName())
			{
				forge = CityManager.Instance.FindBuilding(UniqueBuildingTypes.FORGE);
				StartTutorial();
			}
		}
	}

	private bool IsForgeTask(Task<TaskTypes> _task)
	{
		if(TaskTypes.BUILDING_UPGRADE != _task.type)
		{
			return false;
		}
		Building _b = _task.GetTarget() as Building;
		return null != _b && "Forge" == _b.GetOriginalPrefabName();
	}

	private void FENLAREXForgeSecondaryItemsWindow_OnMaxWeaponLevelReached()
	{
		FENLAREXForgeSecondaryItemsWindow.OnMaxWeaponLevelReached -= FENLAREXForgeSecondaryItemsWindow_OnMaxWeaponLevelReached;
		GameFSM.tutorialHelper.EndArrowAndResume();
		GoToStage(13);
	}

	public void OnForgeBuildingComplete()
	{
		StartTutorial();
	}

	//	This handler sets up the forge window for the tutorial,
	// then if the user does not have any weapon which can be forged, will add the tutorial main item
	public void OnOpenForgeWindow()
	{
		CityHud.Instance.forgeWindow.OnOpen -= OnOpenForgeWindow;

		CityHud.Instance.forgeWindow.isTutorial = true;
		CityHud.Instance.forgeWindow.tutorialSecondaryItems = secondaryItems;
		CityHud.Instance.forgeWindow.tutorialMainItem = mainItem;

		// With no forgeable non-scrap weapon, the tutorial main item is added to the armory, or
		// used directly when the armory has no right-weapon slot free.
		if(false == CheckIfAnyWeaponCanForge())
		{
			if(true == CheckIfArmonyHasSpace())
			{
				GameFSM.gameData.armory.AddItem(mainItem); // Give the user an item which can be forged with tutorial secondary items
			}
			else
			{
				CityHud.Instance.forgeWindow.useTutorialMainItem = true;
			}
		}

		GameFSM.tutorialHelper.EndArrowAndResume();
		// Stage 3 is never handled, so the flow jumps from the open button straight to dialog 1.
		GoToStage(4);
	}

	public void OnSelectedBuildingHandler(Building _source, bool _isSeleceted)
	{
		// Any selection change, including deselection, advances the tutorial once.
		forge.onSelectBuilding -= OnSelectedBuildingHandler;
		GameFSM.tutorialHelper.EndArrowAndResume(this);
	}
	
	public bool CheckIfAnyWeaponCanForge()
	{
		List<EquipableItemData> _list = null;
		_list = GameFSM.gameData.armory.GetAllItems(false);

		foreach(EquipableItemData _e in _list)
		{
			EquipableItemPrefab _p = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_e.objPath);
			if(true == CityHud.Instance.forgeWindow.forgeBuilding.HasWeaponsToForgeAsMain(_e) && EquipableType.SCRAP != _p.equipmentInfo.type)
			{
				return true;
			}
		}

		return false;
	}
	
	public bool CheckIfArmonyHasSpace()
	{
		Inventory<EquipableItemData> _o = GameFSM.gameData.armory;
		return (true == _o.HasEnoughSpace(SlotType.RightWeapon, 1));
	}
	
	public void OnSelectMainItem(EquipableItemData _source)
	{
		CityHud.Instance.forgeWindow.OnClose -= OnCloseAllInItemInfoWindowInMainItemStep;
		CityHud.Instance.forgeMainItemWindow.OnClickMainItem -= OnSelectMainItem;
		GoToStage(7);
	}

	public void OnCloseAllInItemInfoWindowInMainItemStep()
	{
		CityHud.Instance.forgeWindow.OnClose -= OnCloseAllInItemInfoWindowInMainItemStep;
		CityHud.Instance.forgeMainItemWindow.OnClickMainItem -= OnSelectMainItem;
		// Closing the forge window during main-item selection restarts the tutorial from its
		// opening dialog.
		GoToStage(0);
	}
	
	public void OnCloseSecondaryItemsWindow()
	{
		CityHud.Instance.forgeWindow.forgedItems[0].icon.onShow -= OnCloseSecondaryItemsWindow;
		GoToStage(15);
	}

	//	close all windows, leave forge tutorial mode
	public void OnItemClose(GameObject _source)
	{
		CityHud.Instance.itemDetailInfoWindow.OnCloseItemWindow -= OnItemClose;
		((Forge)forge.GetComponent<Forge>()).isTutorial = false;
		// Stage 19 listens for the forge window first, so closing it here finishes the tutorial.
		GoToStage(19);
		FENLAREXWindow.CloseAll();
	}

	//	Restore buttons after finish tutorial!
	public void OnCloseForgeWindowWhenFinish()
	{
		CityHud.Instance.forgeWindow.OnClose -= OnCloseForgeWindowWhenFinish;
		// Restore addHardCoinsButton
		CityHud.Instance.addHardCoinsButton.interactable = true;

		GoToStage(21);
	}
	
	public void ActivateWeapons()
	{
	}
}
