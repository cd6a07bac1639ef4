using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Reborn;
using System.Collections.Generic;
using Reborn.TaskManaging;
using System;

/// <summary>
/// Tutorial that walks the player from the gladiator residence to a fighter's consumables overlay
/// and has them use one consumable, advancing stage by stage on player actions.
/// </summary>
public class ConsumablesTutorial : CityTutorial
{
	public ConsumableItemPrefab defaultItemPrefabIfEmpty;

	private Building cachedResidence;
	private ConsumableItemPrefab cachedConsumable;

	private CityFighter cachedFighter;

	private ConsumableItemData cachedRemovedConsumable;

	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);

		cachedResidence = null;
		cachedConsumable = null;
		cachedFighter = null;

		// Only set up when the tutorial has not already been consumed; otherwise nothing is cached
		// and no listeners are added.
		if(false == consumed)
		{
			cachedResidence = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);

			if(null != cachedResidence)
			{
				// While the residence is upgrading the tutorial waits on task completion; the
				// listener is removed again in StartTutorial.
				if(cachedResidence.IsUpgradeActive())
				{	// If building is not ready we wait for it to finish...
					TaskManager<TaskTypes>.Instance.OnTaskComplete += OnBuildingCompleted;
				}
				else if(true == CheckIfAnyConsumableAvailable())
				{	// If we have any consumable in inventory, start the tutorial
					// This check also caches the fighter and adds a default consumable to the
					// inventory, so it must run before the tutorial starts.
					if(true == CheckIfFighterCanUseCachedConsumable())
					{	// If we have a fighter able to use the consumable
						StartTutorial();
					}
				}
			}
		}
	}

	public override void StartTutorial(bool _skipQueue = false)
	{
		base.StartTutorial(_skipQueue);

		// Unsubscribing here covers both paths, whether the tutorial started directly from Init or
		// from the task callback.
		TaskManager<TaskTypes>.Instance.OnTaskComplete -= OnBuildingCompleted;
	}

	protected override void UpdateStages()
	{
		switch(CurrentStage)
		{
			case 0:	// Initialize
				FENLAREXWindow.CloseAll();
				ShowDialog(0, true);
				break;
			case 1:	// Arrow Residence
				CameraBehaviour.Instance.GoTo(cachedResidence.transform.position, 0.5f);
				GameFSM.tutorialHelper.ShowArrow3D(cachedResidence.gameObject, this, 2);
				cachedResidence.onSelectBuilding += SelectedBuildingHandler;
				break;
			case 2:	// Arrow Fighters
				// Clearing the helper exception lets the arrow move from the 3D residence to the
				// UI button.
				GameFSM.tutorialHelper.exception = null;
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.specialButton, this);
				// The stage advances only once the fighters window finishes initializing, because
				// its button list is built then.
				CityHud.Instance.userFightersWindow.OnInitialize -= Resume;
				CityHud.Instance.userFightersWindow.OnInitialize += Resume;
				break;
			case 3:	// Unselect Residence
				cachedResidence.onSelectBuilding -= SelectedBuildingHandler;
				break;
			case 4:	// Arrow Fighter
				CityHud.Instance.userFightersWindow.OnInitialize -= Resume;
				// Matches on fighter data, so the fighter cached in
				// CheckIfFighterCanUseCachedConsumable must still be in the list; if none match,
				// no arrow is shown.
				List<AvailableGladiatorInfo> _list = CityHud.Instance.userFightersWindow.gladiatorsInfoArray;
				if(_list.Count > 0)
				{
					foreach(AvailableGladiatorInfo _g in _list)
					{
						if(_g.fighter.Data == cachedFighter.Data)
						{
							GameFSM.tutorialHelper.ShowArrowUI(_g.btn, this);
							break;
						}
					}
				}
				break;
			case 5:	// Consumables UI
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.FighterWindow.fighterView.fighterView.consumablesBtn, this);
				break;
			case 6:	// Use Consumable
				List<FighterDetailConsumableSelect> _consumablesList = CityHud.Instance.FighterWindow.fighterView.fighterView.consumableOverlay.itemsList;

				foreach(FighterDetailConsumableSelect _c in _consumablesList)
				{
					// Only the first overlay entry whose path matches the cached consumable is
					// moved to the top and pointed at.
					if(_c.Item.objPath.Equals(cachedConsumable.infoPrefabPath))
					{
						_c.transform.SetAsFirstSibling();    // move select consumable to first position
						GameFSM.Instance.StartCoroutine(ShowArrow(0.5f, _c.btn)); //  wait some time, prefab instantiation need a few frames
						break;
					}
				}
				break;
			case 7:	// Finish
				// Stage 8 runs after the dialog shown by WaitForDialog, which is where the window
				// closing and tutorial end happen.
				GameFSM.Instance.StartCoroutine(WaitForDialog(0.1f));  //  wait some time, consumable need a few frames to use him. Once closed must add again to inventory...
				break;
			case 8:	// Finish
				FENLAREXWindow.CloseAll();
				EndTutorialModule();
				break;
		}
	}

	// To be executed when the residence is finished building...
	private void OnBuildingCompleted(Task<TaskTypes> _task)
	{
		if(TaskTypes.BUILDING_UPGRADE == _task.type)
		{
			Building _b = _task.GetTarget() as Building;

			// Matches the cached residence, so the tutorial starts only when a completed building
			// upgrade targets that residence.
			if(null != _b && _b == cachedResidence)
			{
				if(true == CheckIfAnyConsumableAvailable() && true == CheckIfFighterCanUseCachedConsumable())
				{
					StartTutorial();
				}
			}
		}
	}

	// When selecting a building start a coroutine to protect code
	protected void SelectedBuildingHandler(Building _building, bool _isSelected)
	{
		GameFSM.Instance.StartCoroutine(DelayedSelectedBuildingHandler(_building, _isSelected));
	}

	// Check if any fighter can use a special consumable
	private bool CheckIfFighterCanUseCachedConsumable()
	{
		// The default prefab is always used, whatever the inventory holds; one copy is granted to
		// the inventory only when some fighter can use it.
		bool _out = false;

		cachedConsumable = defaultItemPrefabIfEmpty;

		List<CityFighter> _fighters = CityManager.Instance.GetAllFighters();

		foreach(CityFighter _c in _fighters)
		{
			// An empty or null CanBeUsed result means the fighter may use the item; the first such
			// fighter is kept.
			if(true == string.IsNullOrEmpty(cachedConsumable.CanBeUsed(_c)))
			{
				cachedFighter = _c;
				_out = true;
				GameFSM.gameData.AddConsumableItem(new ConsumableItemData(defaultItemPrefabIfEmpty.infoPrefabPath));
				break;
			}
		}

		return _out;
	}

	// Redirecting selected building to safe state...
	protected IEnumerator DelayedSelectedBuildingHandler(Building _building, bool _isSelected)
	{
		// Waiting until end of frame lets the selection change settle before the stage is advanced
		// or reset.
		yield return new WaitForEndOfFrame();

		if(_building == cachedResidence)
		{
			if(true == _isSelected)
			{
				GameFSM.tutorialHelper.EndArrowAndResume();
			}
			else
			{
				// Deselecting the residence mid-tutorial sends the flow back to the residence
				// arrow.
				ResetToSafeState();
			}
		}
	}

	// Reset arrows and dialogs to select residence only...
	private void ResetToSafeState()
	{
		// Removed before stage 1 re-subscribes, so the handler never ends up attached twice.
		cachedResidence.onSelectBuilding -= SelectedBuildingHandler;

		CurrentStage = 1;
		UpdateStages();
	}

	private IEnumerator ShowArrow(float _delay, RebornButton button)
	{
		yield return new WaitForSeconds(_delay);
		// Scrolling is disabled while the arrow is shown so the list cannot move away from it;
		// WaitForDialog turns it back on.
		CityHud.Instance.FighterWindow.fighterView.fighterView.consumableOverlay.scrollRect.parent.GetComponent<ScrollRect>().enabled = false; //remove scrol from consumables list if we have more than 3 and prevent conflict with tutorial
		GameFSM.tutorialHelper.ShowArrowUI(button, this);
	}

	private IEnumerator WaitForDialog(float _delay)
	{
		yield return new WaitForSeconds(_delay);

		if(null != cachedRemovedConsumable)
		{   // Add removed consumable from inventory after choosed, safe state
			GameFSM.gameData.AddConsumableItem(cachedRemovedConsumable);
		}

		CityHud.Instance.FighterWindow.fighterView.fighterView.consumableOverlay.scrollRect.parent.GetComponent<ScrollRect>().enabled = true;   //restore scroll on consumables list
		ShowDialog(1, true);
	}

	// Check if there is any Special consumable in the inventory
	protected bool CheckIfAnyConsumableAvailable()
	{
		bool _out = false;
		List<ConsumableItemData> _list = GameFSM.gameData.inventoryConsumable.GetAllItems(false);

		foreach(ConsumableItemData _c in _list)
		{
			// Boosters do not count; one non-booster item is enough to return true, and an empty
			// inventory returns false.
			if(ConsumableType.BOOSTER != FENLAREXConsumableItemManager.Instance.GetItemPrefabObjectData(_c.objPath).GetConsumableItemDefinition().type)
			{	// Any consumable except Booster can go...
				_out = true;
				break;
			}
		}

		return _out;
	}
}
