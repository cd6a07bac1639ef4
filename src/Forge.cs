/*
 * Forge that merges the experience of secondary items into a main item. ForgeWeapon sums the
 * secondary items' experience through forgeWeaponsScriptable, turns it into a new forge level
 * (capped at the item's maximum) plus leftover experience, and prices the operation. Unless in
 * tutorial mode, it raises OnItemForged and removes the consumed items from the armory; it then
 * subtracts the cost, applies level and experience, and saves. The price is gold and forge stones
 * per secondary item, with gold above the largest storable amount converted into extra forge
 * stones. GetFinalCost then adds rarity-specific transmutation stones for each level gained. The
 * per-level limits come from tables filled by BuildingConfigurator.
 */
using System.Collections.Generic;
using UnityEngine;

public class Forge : Building
{
    public delegate void ForgeDelegate(EquipableItemData _item, List<EquipableItemData> _secondaryItems);
    /// <summary>
    /// Static, so one subscription covers every forge. ForgeWeapon raises it before the secondary
    /// items are removed, and not in tutorial mode.
    /// </summary>
    public static event ForgeDelegate OnItemForged;

    public int[] maxWeaponForgeMetalevel;
    public bool[] legendaryForgeAvailable;

    public ForgeWeaponSO forgeWeaponsScriptable;

    /// <summary>
    /// When true, ForgeWeapon neither raises OnItemForged nor removes the secondary items, but
    /// still charges the cost and updates the main item.
    /// </summary>
    public bool isTutorial = false;

    public void ForgeWeapon(EquipableItemData _mainWeapon, List<EquipableItemData> _secondaryWeapons)
    {
        int realExp = forgeWeaponsScriptable.GetExpToSumFromWeapon(_secondaryWeapons);

        // realExp is passed by ref and comes back as the leftover experience inside the new level,
        // which SetExp stores below.
        int newLevel = GetNewLevelFromExp(ref realExp, _mainWeapon);

        // The cost must be computed before SetLevel. GetFinalCost recomputes the level gain from
        // the main item's current forge level, and after SetLevel that gain would read as 0.
        FENLAREXResourcesCollection[] cost = GetCostToForgeWeapon(_mainWeapon, _secondaryWeapons);

        if (isTutorial == false)
        {
            if (OnItemForged != null)
                OnItemForged(_mainWeapon, _secondaryWeapons);

            for (int i = 0; i < _secondaryWeapons.Count; ++i)
            {
                GameFSM.gameData.RemoveArmoryItem(_secondaryWeapons[i], false);
            }
        }

        FENLAREXResourcesManager.Instance.TrySubstract(cost, null);

        _mainWeapon.SetLevel(newLevel);
        _mainWeapon.SetExp(realExp);

        // The window selection is cleared before saving.
        CityHud.Instance.forgeSecondaryItemWindow.selectedItems.Clear();

        SaveGameManager.Instance.SaveGame();
    }

    /// <summary>
    /// Takes a zero-based index directly.
    /// </summary>
    public int GetMaxWeaponLevel(int _level)
    {
        return maxWeaponForgeMetalevel[_level];
    }

    public int GetMaxWeaponLevel()
    {
        // This overload indexes by GetLevel() minus 1, like GetForgeMaxLevel.
        return maxWeaponForgeMetalevel[GetLevel() - 1];
    }

    public List<EquipableItemData> GetItemListForForgeItems(bool _isMainItem)
    {
        List<EquipableItemData> result = null;

        if (_isMainItem)
        {
            result = GameFSM.gameData.armory.GetAllItems(false);
        }
        else
        {
            result = GameFSM.gameData.armory.GetAllItems(false);
        }

        return result;
    }


    public List<CityFighter> GetAllFighters()
    {
        List<CityFighter> result = CityManager.Instance.GetAllFighters();
        return result;
    }

    public int GetExpFromWeapon(EquipableItemData _weapon)
    {
        return _weapon.xp;
    }

    public int GetMaxLevelFromWeapon(EquipableItemData _weapon)
    {
        EquipableItemPrefab objectPrefab = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_weapon.objPath);
        return objectPrefab.equipmentInfo.maxForgeLevel;
    }

    /// <summary>
    /// Sums, for each secondary item, gold equal to its experience to next level times the
    /// multiplier for its metalevel, plus forge stones for its metalevel.
    /// </summary>
    public FENLAREXResourcesCollection[] GetCostToForgeWeapon(EquipableItemData _mainWeapon, List<EquipableItemData> _weapons)
    {
        int gold = 0;
        int stone = 0;
        for (int i = 0; i < _weapons.Count; ++i)
        {
            int toLevelExp = forgeWeaponsScriptable.GetExpToNextLevelFromWeapon(_weapons[i]);
            EquipableItemPrefab objectData = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_weapons[i].objPath);
            float goldMultiplier = forgeWeaponsScriptable.GetGoldMultiplier(objectData.equipmentInfo.metalevel);
            // The int cast truncates the running total on every item, so fractional gold never
            // carries over to the next item.
            gold = (int)(gold + toLevelExp * goldMultiplier);

            stone += (int)forgeWeaponsScriptable.GetForgeStone(forgeWeaponsScriptable.GetMetaLevelFromWeapon(_weapons[i]));
        }

        int maxGold = GetMaxResourceCapacity(ResourceTypes.GOLD);
        // Gold above the storable maximum becomes forge stones through the hard-coin rates. For
        // example, with 200000 gold and a cap of 160000, the 40000 excess might convert to 400
        // hard coin; at 20 hard coin per stone that adds 20 stones, and gold is set to 160000.
        if (gold > maxGold)
        {
            int diff = gold - maxGold;
            int diffConverted = FENLAREXResourcesManager.Instance.ConvertToHardCoin(ResourceTypes.GOLD, diff);

            int forgeStoneCost = FENLAREXResourcesManager.Instance.ConvertToHardCoin(ResourceTypes.FORGESTONE, 1);
            int maxStone = Mathf.RoundToInt((float)diffConverted / (float)forgeStoneCost);

            stone += maxStone;

            gold = maxGold;
        }

        FENLAREXResourcesCollection[] result = new FENLAREXResourcesCollection[2]
        {
            new FENLAREXResourcesCollection(ResourceTypes.GOLD, gold),
            new FENLAREXResourcesCollection(ResourceTypes.FORGESTONE, stone)
        };

        return GetFinalCost(result, _mainWeapon, _weapons);
    }

    public int GetMainStatFromWeapon(EquipableItemData _weapon)
    {
        EquipableItemPrefab objectData = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_weapon.objPath);

        FighterStatModifierSO.SerializableFighterStatModifier mainStat = objectData.equipmentInfo.GetMainStat();
        // The main stat at the item's current forge level, truncated to an int.
        float value = mainStat.GetValue(_weapon.GetForgeLevel(false));

        return (int)value;
    }

    public int GetLevelFromWeapon(EquipableItemData _weapon)
    {
        return _weapon.GetForgeLevel(false);
    }

    /// <summary>
    /// Adds the gained experience to what the item already holds in its current level, then climbs
    /// levels while enough remains. For example, at level 3 with 20 xp, gaining 100 with 50 to next
    /// level and 80 for the level after: 120 becomes 70 at level 4, then 70 - 80 is negative, so
    /// the result is level 4 with 70 left in _exp. The level is capped at the item's maximum forge
    /// level, but _exp keeps the leftover of the uncapped climb.
    /// </summary>
    public int GetNewLevelFromExp(ref int _exp, EquipableItemData _weapon)
    {
        int level = _weapon.GetForgeLevel(false);
        int toLevelExp = forgeWeaponsScriptable.GetExpToNextLevelFromWeapon(_weapon);


        int newExp = _exp + _weapon.GetXpCurrentLevel();
        while (newExp >= 0)
        {
            _exp = newExp;
            newExp -= toLevelExp;
            if (newExp >= 0)
            {
                level += 1;
                toLevelExp = forgeWeaponsScriptable.GetExpToASelectLevel(_weapon, level);
            }
        }

        int maxLevel = GetMaxLevelFromWeapon(_weapon);
        if (level > maxLevel)
        {
            return maxLevel;
        }

        return level;
    }

    /// <summary>
    /// Same climb as the ref overload, but the leftover experience is not returned. With
    /// realNewLevel true the uncapped level is returned, which lets WillForgeAtMaxLevel detect
    /// overflow past the cap.
    /// </summary>
    public int GetNewLevelFromExp(int _exp, EquipableItemData _weapon, bool realNewLevel = false)
    {
        int level = _weapon.GetForgeLevel(false);
        int toLevelExp = forgeWeaponsScriptable.GetExpToNextLevelFromWeapon(_weapon);

        int newExp = _exp + _weapon.GetXpCurrentLevel();

        while (newExp > 0)
        {
            _exp = newExp;
            newExp -= toLevelExp;
            if (newExp >= 0)
            {
                level += 1;
                toLevelExp = forgeWeaponsScriptable.GetExpToASelectLevel(_weapon, level);
            }
        }

        int maxLevel = GetMaxLevelFromWeapon(_weapon);
        if (realNewLevel)
        {
            return level;
        }

        if (level > maxLevel)
        {
            return maxLevel;
        }

        return level;
    }

    public int GetNewStatsFromLevel(int _nextLevel, EquipableItemData _weapon)
    {
        EquipableItemPrefab objectData = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_weapon.objPath);

        FighterStatModifierSO.SerializableFighterStatModifier mainStat = objectData.equipmentInfo.GetMainStat();
        float value = mainStat.GetValue(_nextLevel);

        return (int)value;
    }

    /// <summary>
    /// Below a forge cap of 50, an item is allowed only if its loot metalevel does not exceed the
    /// cap, e.g. cap 30 rejects metalevel 35. At 50 or more, every item is allowed.
    /// </summary>
    public bool CanForge(EquipableItemData _item)
    {
        bool result = false;
        int forgeMaxLevel = GetForgeMaxLevel();
        if (forgeMaxLevel < 50)
        {
            EquipableItemPrefab equipmentData = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);
            int itemLootlevel = equipmentData.equipmentInfo.lootMetalevel;
            if (itemLootlevel > forgeMaxLevel)
            {
                result = false;
            }
            else
            {
                result = true;
            }
        }
        else
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Returns false for an item with no main stat. Otherwise the item qualifies when its loot
    /// metalevel is within the forge cap. Unlike CanForge, there is no bypass at 50.
    /// </summary>
    public bool HasWeaponsToForgeAsMain(EquipableItemData _item)
    {
        bool result = false;
        int forgeMaxLevel = GetForgeMaxLevel();
        EquipableItemPrefab equipmentData = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);
        int itemLootlevel = equipmentData.equipmentInfo.lootMetalevel;
        
        EquipableItemPrefab objectData = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);

        FighterStatModifierSO.SerializableFighterStatModifier mainStat = objectData.equipmentInfo.GetMainStat();

        if (mainStat != null)
        {
            if (itemLootlevel > forgeMaxLevel)
            {
                result = false;
            }
            else
            {
                result = true;
            }
        }
        else
        {
            result = false;
        }

        return result;
    }

    public int GetForgeMaxLevel()
    {
        return maxWeaponForgeMetalevel[GetLevel() - 1];
    }

    /// <summary>
    /// True only when the gained experience would carry the item past its maximum forge level.
    /// Landing exactly on the maximum returns false.
    /// </summary>
    public bool WillForgeAtMaxLevel(EquipableItemData _mainWeapon, List<EquipableItemData> _secondaryWeapons)
    {
        int realExp = forgeWeaponsScriptable.GetExpToSumFromWeapon(_secondaryWeapons);

        int newLevel = GetNewLevelFromExp(realExp, _mainWeapon, true);

        int maxLevel = GetMaxLevelFromWeapon(_mainWeapon);
        if (newLevel > maxLevel)
        {
            return true;
        }

        return false;
    }

    public FENLAREXResourcesCollection[] GetFinalCost(FENLAREXResourcesCollection[] _cost, EquipableItemData _mainItem, List<EquipableItemData> _secondaryWeapons)
    {
        int realExp = forgeWeaponsScriptable.GetExpToSumFromWeapon(_secondaryWeapons);

        int newLevel = GetNewLevelFromExp(ref realExp, _mainItem);
        // Uses the capped level, so levels beyond the item's maximum add no transmutation stones.
        int levelDifference = newLevel - _mainItem.GetForgeLevel(false);

        if (levelDifference > 0)
        {
            // Transmutation stones are counted per level gained and returned with the gold and
            // forge stone entries.
            FENLAREXResourcesCollection forgeTransmutationStones = new FENLAREXResourcesCollection(ResourceTypes.FORGE_TRANSMUTATION_STONE_R1, 0);
            EquipableItemPrefab mainWeaponPrefab = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_mainItem.objPath);
            Rarity mainWeaponRarity = mainWeaponPrefab.equipmentInfo.rarity;

            // An R3 item gaining 2 levels costs 2 R3 stones. R1 or any rarity not listed keeps the
            // R1 entry with quantity 0.
            switch (mainWeaponRarity)
            {
                case Rarity.R2:
                    forgeTransmutationStones = new FENLAREXResourcesCollection(ResourceTypes.FORGE_TRANSMUTATION_STONE_R2, levelDifference);
                    break;
                case Rarity.R3:
                    forgeTransmutationStones = new FENLAREXResourcesCollection(ResourceTypes.FORGE_TRANSMUTATION_STONE_R3, levelDifference);
                    break;
                case Rarity.R4:
                    forgeTransmutationStones = new FENLAREXResourcesCollection(ResourceTypes.FORGE_TRANSMUTATION_STONE_R4, levelDifference);
                    break;
                case Rarity.R5:
                    forgeTransmutationStones = new FENLAREXResourcesCollection(ResourceTypes.FORGE_TRANSMUTATION_STONE_R5, levelDifference);
                    break;
            }

            // Only the first two entries of _cost are carried over, matching the gold and forge
            // stone pair built in GetCostToForgeWeapon.
            FENLAREXResourcesCollection[] result = new FENLAREXResourcesCollection[3]
            {
                _cost[0],
                _cost[1],
                forgeTransmutationStones,
            };

            return result;
        }

        return _cost;
    }


    /// <summary>
    /// Takes the first available warehouse that stores this resource at level index 1. The result
    /// is the number of warehouses allowed at the top HQ level times that warehouse's capacity at
    /// its last level, plus the resource's initial capacity.
    /// </summary>
    private int GetMaxResourceCapacity(ResourceTypes _resource)
    {
        int result = int.MaxValue;

        for (int i = 0; i < CityManager.Instance.availableBuildings.Length; ++i)
        {
            Building currentBuilding = CityManager.Instance.availableBuildings[i];
            Warehouse currentWarehouse = currentBuilding.GetComponent<Warehouse>();

            if (currentWarehouse != null)
            {
                if (currentWarehouse.GetCapacity(_resource, 1) > 0)
                {
                    int maxLevel = currentWarehouse.buildTaskProperty.levels.Length - 1;
                    int maxBuildingsForHQ = currentWarehouse.GetMaxBuildings(CityManager.Instance.GetMaxHqLevel() - 1);
                    int maxCapacityForWarehouse = currentWarehouse.GetCapacity(_resource, maxLevel);
                    int initialCapacity = FENLAREXResourcesManager.Instance.GetResourceOption(_resource).initialCapacity;

                    // For example, 3 warehouses times 50000 plus an initial 10000 gives 160000.
                    result = (maxBuildingsForHQ * maxCapacityForWarehouse) + initialCapacity;
                    break;
                }
            }
        }

        // If no warehouse stores the resource, int.MaxValue is returned, so the gold cap in
        // GetCostToForgeWeapon never applies.
        return result;
    }
}
