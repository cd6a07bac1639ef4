/*
 * Defines an armory or consumable storage building that adds storage slots when its upgrade task
 * completes and reports total slot counts per level. maxItemsAllowed holds the slots each level
 * adds, and isConsumableStorage picks whether those slots and the starting capacity belong to
 * consumables or to the armory.
 */
using Reborn.TaskManaging;
using UnityEngine;

public class ArmoryTaskProperty : BuildingTaskProperty
{

    public int[] maxItemsAllowed;
    public bool isConsumableStorage;

    public override void DoTaskAction(Reborn.TaskManaging.Task<TaskTypes> _task)
    {
        // The base call runs first, and for a BUILDING task it calls IncreaseBuildingLevel, so the
        // level read below is the one after that call.
        base.DoTaskAction(_task);

        Building building = _task.GetTarget() as Building;

        if (building == null) {
            return;
        }

        int level = building.GetLevel() - 1;

        // Out-of-range levels add no slots instead of indexing past maxItemsAllowed.
        if (level < 0 || level >= maxItemsAllowed.Length) {
            return;
        }

        if (isConsumableStorage)
        {
            GameFSM.gameData.AddConsumableSlots(maxItemsAllowed[building.GetLevel() - 1]);
        }
        else
        {
            GameFSM.gameData.AddArmorySlots(maxItemsAllowed[building.GetLevel() - 1]);
        }
        
    }

    public int GetTotalSlotsForLevel(int _level)
    {
        int slotReturn = 0;
        // Sums the slots added by the first _level levels, with _level capped at the array length,
        // then adds the starting capacity. With {5,5,10}, level 2 gives 10 plus the start and
        // level 5 gives 20 plus the start. Zero or a negative level gives the start only.
        if (_level > maxItemsAllowed.Length) {
            _level = maxItemsAllowed.Length;
        }
        for (int i = 0; i < _level; i++) {
            slotReturn += maxItemsAllowed[i];
        }

        int minSlots = 0;
        if (isConsumableStorage)
        {
            minSlots = GameFSM.INITIAL_CONSUMABLES_CAPACITY;
        }
        else
        {
            minSlots = GameFSM.INITIAL_ARMORY_CAPACITY;
        }
        return slotReturn + minSlots;
    }

    public int GetTotalSlotsForLevelTest(int _level)
    {
        int slotReturn = 0;
        // Caps _level at Length - 1, so with {5,5,10} any level from 2 up sums only 5 + 5.
        if (_level >= maxItemsAllowed.Length)
        {
            _level = maxItemsAllowed.Length - 1;
        }
        for (int i = 0; i < _level; i++)
        {
            slotReturn += maxItemsAllowed[i];
        }
        int minSlots = 0;
        if (isConsumableStorage)
        {
            minSlots = GameFSM.INITIAL_CONSUMABLES_CAPACITY;
        }
        else
        {
            minSlots = GameFSM.INITIAL_ARMORY_CAPACITY;
        }
        slotReturn += minSlots;
        return slotReturn;

    }

}
