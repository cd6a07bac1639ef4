/*
 * Walks the player from the gladiator residence to a fighter's weapon slot, then to a weapon from
 * the armory that this fighter can equip. Init takes the first left- or right-hand weapon in the
 * armory that any fighter can equip, caches it with that fighter and the residence, and starts the
 * tutorial; with no such pair it does not start. UpdateStages runs one step per stage. From stage
 * 1 until stage 3, deselecting the residence sends the tutorial back to stage 1.
 */
using System.Collections;
using System.Collections.Generic;
using Reborn;
using UnityEngine;

public class GearEquipTutorial : CityTutorial
{
	private Building cachedResidence;
	private EquipableItemPrefab cachedItem;
	private FighterData cachedFighter;

	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);

		cachedResidence = null;
		cachedItem = null;
		cachedFighter = null;

		List<EquipableItemData> _list = GameFSM.gameData.armory.GetAllItems(false);

		// Only an unconsumed tutorial with at least one armory item looks for a weapon.
		if(false == consumed && _list.Count > 0)
		{
			foreach(EquipableItemData _d in _list)
			{
				EquipableItemPrefab _p = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_d.objPath);
				if(_p.equipmentInfo.slotType == SlotType.LeftWeapon || _p.equipmentInfo.slotType == SlotType.RightWeapon)
				{
					foreach(FighterData _f in GameFSM.gameData.fighters)
					{
						if(true == _f.CanEquip(_p))
						{
							cachedResidence = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
							cachedItem = _p;
							cachedFighter = _f;

							StartTutorial();
							break;
						}
					}

					// The break above leaves only the fighter loop, so this check stops the item
					// loop too and the first matching weapon wins.
					if(null != cachedItem)
					{
						break;
					}
				}
			}
		}
	}

	protected override void UpdateStages()
	{
		switch(CurrentStage)
		{
			case 0:	// Initialize
				FENLAREXWindow.CloseAll();
				ShowDialog(-1, true);
				break;
			case 1:	// Arrow Residence
				RaiseEvent(1);
				CameraBehaviour.Instance.GoTo(cachedResidence.transform.position, 0.5f);
				GameFSM.tutorialHelper.ShowArrow3D(cachedResidence.gameObject, this, 2);
				cachedResidence.onSelectBuilding += SelectedBuildingHandler;
				break;
			case 2:	// Arrow Fighters
				RaiseEvent(2);
				GameFSM.tutorialHelper.exception = null;
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.specialButton, this);
				// Removing before adding keeps Resume subscribed once, even when stage 2 runs
				// again after a reset.
				CityHud.Instance.userFightersWindow.OnInitialize -= Resume;
				CityHud.Instance.userFightersWindow.OnInitialize += Resume;
				break;
			case 3:	// Unselect Residence
				RaiseEvent(3);
				cachedResidence.onSelectBuilding -= SelectedBuildingHandler;
				break;
			case 4:	// Arrow Fighter
				// Unsubscribed here so later openings of the fighters window no longer advance the
				// tutorial.
				CityHud.Instance.userFightersWindow.OnInitialize -= Resume;
				List<AvailableGladiatorInfo> _list = CityHud.Instance.userFightersWindow.gladiatorsInfoArray;
				if(_list.Count > 0)
				{
					foreach(AvailableGladiatorInfo _g in _list)
					{
						// Compares against the cached FighterData; if no entry matches, no arrow
						// is shown at this stage.
						if(_g.fighter.Data == cachedFighter)
						{
							GameFSM.tutorialHelper.ShowArrowUI(_g.btn, this);
							break;
						}
					}
				}
				break;
			case 5: // Arrow Fighter weapon slot
				RaiseEvent(4);
				// Init only caches left- or right-hand weapons, so one of these two branches
				// applies.
				if(cachedItem.equipmentInfo.slotType == SlotType.LeftWeapon)
				{
					GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.FighterWindow.fighterView.fighterView.leftItem.btn, this);
				}
				else if(cachedItem.equipmentInfo.slotType == SlotType.RightWeapon)
				{
					GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.FighterWindow.fighterView.fighterView.rightItem.btn, this);	
				}
				break;
			case 6:	// Arrow Weapon
			{
				RaiseEvent(5);
				List<FighterDetailItemSelect> _wlist = CityHud.Instance.FighterWindow.fighterView.fighterView.itemsOverlay.itemsList;
				if(_wlist.Count > 0)
				{
					foreach(FighterDetailItemSelect _i in _wlist)
					{
						// The weapon is found by its prefab path, so any list entry with that path
						// gets the arrow.
						if(_i.Item.objPath == cachedItem.infoPrefabPath)
						{
							GameFSM.tutorialHelper.ShowArrowUI(_i.btn, this);
							break;
						}
					}
				}
			}
			break;
			case 7: // Finish
				RaiseEvent(6);
				ShowDialog(-1, true);
				break;
			case 8:	// Finish
				RaiseEvent(7);
				FENLAREXWindow.CloseAll();
				EndTutorialModule();
				break;
		}
	}

	// When selecting a building start a coroutine to protect code
	protected void SelectedBuildingHandler(Building _building, bool _isSelected)
	{
		GameFSM.Instance.StartCoroutine(DelayedSelectedBuildingHandler(_building, _isSelected));
	}

	// Redirecting selected building to safe state...
	protected IEnumerator DelayedSelectedBuildingHandler(Building _building, bool _isSelected)
	{
		// The selection change is acted on at the end of the frame, not inside the building's
		// selection callback.
		yield return new WaitForEndOfFrame();

		if(_building == cachedResidence)
		{
			if(true == _isSelected)
			{
				GameFSM.tutorialHelper.EndArrowAndResume();
			}
			else
			{
				// Deselecting the residence while subscribed sends the tutorial back to the
				// residence arrow.
				ResetToSafeState();
			}
		}
	}

	// Reset arrows and dialogs to select residence only...
	private void ResetToSafeState()
	{
		// Stage 1 subscribes again, so this removal keeps the handler from being attached twice.
		cachedResidence.onSelectBuilding -= SelectedBuildingHandler;

		CurrentStage = 1;
		UpdateStages();
	}
}
