/*
 * Defines per-level building upgrade data and what happens when an upgrade task completes: XP is
 * granted, warehouse max capacities move to the new storage level, the upgrade is logged, the
 * level is raised, unlocks are reported after an HQ upgrade, and the game is saved. CanCreateTask
 * gates new upgrades by the number of configured levels and the HQ level. GetTaskTime scales the
 * configured time by residence and global build-time bonuses. GetMaxAllowed reads
 * maxAllowedForHQLevel, capping HQ levels past its end at the last entry.
 */
using UnityEngine;
using Reborn.TaskManaging;
using System;

public class BuildingTaskProperty : FENLAREXTaskProperty
{
    [Serializable]
    public class BuildingTaskPropertyLevels
    {
        public FENLAREXResourcesCollection[] resources;
        // At what level of the HQ can this be upgraded.
        public int hqLevel;
        public int xpGain;

        public float time; 

        public int GetLevelExp()
        {
            return xpGain;
        }
    }

    /// <summary>
    /// Indexed by the building's level before the upgrade, so levels[n] describes the step from
    /// level n to the next one.
    /// </summary>
    public BuildingTaskPropertyLevels[] levels;
    // The maximum amount of this kind of Building based on HQ Levels
    public int[] maxAllowedForHQLevel;


    public override void DoTaskAction(Reborn.TaskManaging.Task<TaskTypes> _task)
    {
        base.DoTaskAction(_task);

        if (_task.type == TaskTypes.BUILDING)
        {
            Building building = _task.GetTarget() as Building;
            if (building == null) {
                return;
            }
            // Read before IncreaseBuildingLevel, so XP and storage entries are those of the
            // pre-upgrade level.
            int currentLevel = building.GetLevel();

            int extraXP = building.buildTaskProperty.levels[currentLevel].GetLevelExp();

            if (_task.GetTarget() == null) {
                return;
            }
            CityManager.Instance.AddXp(extraXP, _task.GetTarget().transform);


            Warehouse wh = building.GetWarehouse();
            if (wh != null)
            {
                Warehouse.WarehouseLevels warehouseLevel = wh.storageLevels[currentLevel];
                FENLAREXResourcesCollection[] oldWarehouseRes = null;
                FENLAREXResourcesCollection[] buildingResource = warehouseLevel.resources;
                // At level 0 there is no previous storage entry, so null is passed as the old
                // capacities.
                if (currentLevel >= 1) {
                    oldWarehouseRes = wh.storageLevels[currentLevel - 1].resources;
                }
                // Floors quantities in place in the configured arrays. The old array is indexed
                // with the same i, so both levels are expected to list resources in the same order
                // and length.
                for (int i = 0; i < buildingResource.Length; i++) {
                    buildingResource[i].quantity = Mathf.FloorToInt(buildingResource[i].quantity);
                    if (oldWarehouseRes != null)
                    {
                        oldWarehouseRes[i].quantity = Mathf.FloorToInt(oldWarehouseRes[i].quantity);
                    }
                }
                FENLAREXResourcesManager.Instance.ModifyMaxCapacities(warehouseLevel.resources, oldWarehouseRes);
            }
            

            FENLAREXResourcesCollection[] instantPaidRes = null;
            // A last payment is attached to the log only for quick-completed tasks.
            if (_task.status == Reborn.TaskManaging.Status.QUICK_COMPLETED)
            {
                instantPaidRes = FENLAREXResourcesManager.Instance.GetLastPayment();
            }
            EventTracker.Instance.BuildingActionDDNA(building.BuildingData, "buildingLevelUp", EventTracker.ProcessStatus.COMPLETE, _task.GetLength(), 0, instantPaidRes);
            building.IncreaseBuildingLevel();

            // A building counts as unlocked when its allowed count is above zero at the HQ level
            // now reported and zero one level below. With maxAllowedForHQLevel {0,0,1}, it is
            // reported when that level is 2.
            if (building.isHeadQuarter) {
                foreach (Building b in CityManager.Instance.availableBuildings) {
                    if (b.category == BuildingCategories.SCULPTOR_STATUE) {
                        continue;
                    }
                    if (b.isHeadQuarter) {
                        continue;
                    }
                    if (b.buildTaskProperty.GetMaxAllowed(CityManager.GetHqLevel()) > 0 && b.buildTaskProperty.GetMaxAllowed(CityManager.GetHqLevel()-1) == 0) {
                        EventTracker.Instance.FeatureUnlocked(b.name, "Building Unlock");
                    }
                }
                // Fighter types whose HQ unlock level equals the current HQ level are reported as
                // unlocked; ALL is skipped.
                foreach (FighterTypes fighterType in Enum.GetValues(typeof(FighterTypes)))
                {
                    if (fighterType == FighterTypes.ALL) {
                        continue;
                    }
                    int unlockLvl = FighterManager.Instance.GetFighterHqUnlockLevel(fighterType);
                    int currentLvl = CityManager.GetHqLevel();
                    if (unlockLvl == currentLvl)
                    {
                        EventTracker.Instance.FeatureUnlocked(fighterType.ToString(), "Gladiator Type Unlock");
                    }
                }
            }

            SaveGameManager.Instance.SaveGame();

        }
    }

    public override bool CanCreateTask(AbstractEntity _target, int _level, out string _errorMsg)
    { 
        _errorMsg = string.Empty; 
        // levels has no entry for _level, so there is no further upgrade.
        if (_level >= levels.Length) {
            _errorMsg = RebornLocalization.Get("MAX_LEVEL_REACHED"); 
            return false;
        }
        bool b = HasHqLevel(_level, CityManager.GetHqLevel());
        if (b == false) {
            _errorMsg = RebornLocalization.GetAndReplace("HQ_LEVEL_REQUIRED", "[VALUE]", GetNeededHqLevel(_level).ToString());
        }
        return b;
    }

    public float GetTaskTime(int _level, Building _building) {
        float baseTime = GetTaskTime(_level);

        // With a residence bonus of 0.1 and a global build-time bonus of 0.2, the factor is 0.9 ×
        // 0.8 = 0.72, so a 100 s level takes 72 s.
        float residenceBonif = 1 - CityManager.Instance.GetResidenceBonification();

        float globalAddFactor = GameFSM.gameData.GetGlobalAccumulatedBonus(BonusTypes.BUILD_TIME);
        globalAddFactor = (1.0f - globalAddFactor);

        return baseTime * (residenceBonif * globalAddFactor);
    }

    public bool HasHqLevel(int _level, int _hqLvl)
    {
        return GetNeededHqLevel(_level) <= _hqLvl;
    }

    public int GetNeededHqLevel(int _level)
    {
        return levels[_level].hqLevel;
    }

    /// <summary>
    /// Only values past the end are capped.
    /// </summary>
    public int GetMaxAllowed(int _hqLevel){
        if (_hqLevel >= maxAllowedForHQLevel.Length)
        {
            _hqLevel = maxAllowedForHQLevel.Length - 1;
        }
        return maxAllowedForHQLevel[_hqLevel];
    }

    /// <summary>
    /// The change in allowed count between _hqLvl - 1 and _hqLvl.
    /// </summary>
    public int GetMaxDifferenceByHqUpgrade(int _hqLvl){
        return GetMaxAllowed(_hqLvl) - GetMaxAllowed(_hqLvl-1);
    }

    public bool WillUnlockByHqUpgrade(int _hqLvl){
        // True when the allowed count stays the same between those two HQ levels.
        return (GetMaxDifferenceByHqUpgrade(_hqLvl) == 0);
    }

    /// <summary>
    /// Virtual, so subclasses can change the base time that the Building overload scales.
    /// </summary>
    public virtual float GetTaskTime(int _level){
        return levels[_level].time;
    }

}
