using Reborn;
using System.Collections.Generic;

/// <summary>
/// One-dialog advice shown when consumables are held but no storehouse exists yet.
/// </summary>
public class ConsumibleCollectedAdviceTutorial : CityTutorial
{
	public Storehouse storehouse;
	private Storehouse cachedStoreHouse;

	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);

		if(false == consumed)
		{
			cachedStoreHouse = (Storehouse)CityManager.Instance.FindBuilding(UniqueBuildingTypes.STOREHOUSE);

			// A storehouse that already exists suppresses the advice, since the cast result being
			// non-null skips StartTutorial.
			if(true == CheckIfAnyConsumableAvailable() && null == cachedStoreHouse)
			{	// If we have any consumable in inventory, start the tutorial ONLY IF storehouse is not being created yet
					StartTutorial();
			}
		}
	}

	protected override void UpdateStages()
	{
		switch(CurrentStage)
		{
			case 0:	// Initialize
				FENLAREXWindow.CloseAll();
				ShowDialog(0, true);
				break;
			case 1:	// Finish
				EndTutorialModule();
				break;
				
		}
	}

	// Check if there is any Special consumable in the inventory
	protected bool CheckIfAnyConsumableAvailable()
	{
		bool _out = false;
		List<ConsumableItemData> _list = null;
		_list = GameFSM.gameData.inventoryConsumable.GetAllItems(false);

		// Any item counts here, boosters included, unlike the check in ConsumablesTutorial.
		if(_list.Count > 0)
		{
			_out = true;
		}
		
		return _out;
	}
}
