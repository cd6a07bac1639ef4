/*
 * Rolls a loot table prefab and turns the entry it lands on into a reward object. GetReward asks
 * Draw for an entry from whichever of four table components the prefab carries, descends into
 * entries that are tables themselves, and hands the final entry to GetRewardOf. GetRewardOf
 * returns an entry's own RewardCollectionMonobehavior, or builds and caches a wrapper for
 * equipment and consumables. With chance reduction, each pick is also counted on the returned
 * reward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewards;

/// <summary>
/// A roll on a loot table prefab. The drawn entry gives its own RewardCollectionMonobehavior; an
/// equipment or consumable prefab is wrapped into one (kept until ClearCache); an entry that is
/// itself a loot table is rolled in turn.
/// </summary>
[Serializable]
public class RandomReward
{
    public int rolls = 1;
    public GameObject table;

    /// <summary>
    /// Caps the descent through nested tables; after ten tables, or when tables keep drawing other
    /// tables, GetReward returns null instead of looping on.
    /// </summary>
    private const int MAX_NESTED_TABLES = 10;

    /// <summary>
    /// Static, so every RandomReward shares it; keyed by the entry prefab, so one wrapper serves
    /// all draws of that entry until ClearCache.
    /// </summary>
    private static Dictionary<GameObject, RewardCollectionMonobehavior> wrappedRewards = new Dictionary<GameObject, RewardCollectionMonobehavior>();

    /// <summary>
    /// Drops the rewards made for equipment and consumable entries (on every scene change).
    /// </summary>
    public static void ClearCache()
    {
        foreach (RewardCollectionMonobehavior reward in wrappedRewards.Values)
        {
            // A wrapper already destroyed with its scene compares equal to null under Unity's
            // equality and is skipped.
            if (reward != null)
            {
                UnityEngine.Object.Destroy(reward.gameObject);
            }
        }
        wrappedRewards.Clear();
    }

    public RewardCollectionMonobehavior GetReward(int _metalevel, RandomItemOptions _options)
    {
        // Plain roll: no filter, no exclusion, no chance reduction.
        return this.GetReward(_metalevel, _options, null, null, false);
    }

    /// <summary>
    /// null when the table gives nothing. _exclude leaves out entries giving one of those rewards.
    /// With _reduceChances the pick weighs less next time, and is recorded in the reward's
    /// reductionRegistry under the table so it can be taken back.
    /// </summary>
    public RewardCollectionMonobehavior GetReward(int _metalevel, RandomItemOptions _options, Predicate<GenericLootInfo> _filter, List<RewardCollectionMonobehavior> _exclude, bool _reduceChances)
    {
        GameObject currentTable = this.table;
        for (int depth = 0; currentTable != null && depth < MAX_NESTED_TABLES; depth++)
        {
            // Rebuilt at each level; exclusion compares the entry's own
            // RewardCollectionMonobehavior component, not a wrapper made later by GetRewardOf.
            Predicate<GenericLootInfo> filter = x => (_filter == null || _filter(x))
                && (_exclude == null || !_exclude.Contains(x.GetComponent<RewardCollectionMonobehavior>()));
            GenericLootInfo drawn = Draw(currentTable, _metalevel, _options, filter, _reduceChances);
            if (drawn == null)
            {
                return null;
            }
            // An entry that is the current table itself is not re-entered; it is handed to
            // GetRewardOf like any other entry.
            if (drawn.gameObject != currentTable && IsLootTable(drawn.gameObject))
            {
                currentTable = drawn.gameObject;
                continue;
            }

            RewardCollectionMonobehavior reward = GetRewardOf(drawn);
            // Reductions are counted only when an actual reward came out; entries that are neither
            // reward nor item return null without a record.
            if (reward != null && _reduceChances)
            {
                Dictionary<string, int> reductions;
                // Registry is keyed by the table that made the final draw, not the top table: a
                // pick from a nested table is recorded under the nested table's name.
                if (!reward.reductionRegistry.TryGetValue(currentTable.name, out reductions))
                {
                    reductions = new Dictionary<string, int>();
                    reward.reductionRegistry[currentTable.name] = reductions;
                }
                string itemKey = GenericLootTable<GenericLootInfo>.GetItemKey(drawn);
                int times;
                // A missing key leaves times at 0, so the first pick stores 1, the second 2, and
                // so on.
                reductions.TryGetValue(itemKey, out times);
                reductions[itemKey] = times + 1;
            }
            return reward;
        }
        // Reached when the table is null or the nesting cap was hit.
        return null;
    }

    private static bool IsLootTable(GameObject _object)
    {
        return _object.GetComponent<StaticLootTable>() != null
            || _object.GetComponent<DynamicCurveLootTable>() != null
            || _object.GetComponent<FixedLootTable>() != null
            || _object.GetComponent<AutoEquipableLootTable>() != null;
    }

    private static GenericLootInfo Draw(GameObject _table, int _metalevel, RandomItemOptions _options, Predicate<GenericLootInfo> _filter, bool _reduceChances)
    {
        // When a prefab carries several table components, the first in this order does the draw.
        if (_table.GetComponent<StaticLootTable>() != null)
        {
            return _table.GetComponent<StaticLootTable>().RandomItem(_options, _metalevel, _filter, _reduceChances);
        }
        if (_table.GetComponent<DynamicCurveLootTable>() != null)
        {
            return _table.GetComponent<DynamicCurveLootTable>().RandomItem(_options, _metalevel, _filter, _reduceChances);
        }
        if (_table.GetComponent<FixedLootTable>() != null)
        {
            return _table.GetComponent<FixedLootTable>().RandomItem(_options, _metalevel, _filter, _reduceChances);
        }
        if (_table.GetComponent<AutoEquipableLootTable>() != null)
        {
            return _table.GetComponent<AutoEquipableLootTable>().RandomItem(_options, _metalevel, _filter, _reduceChances);
        }
        return null;
    }

    /// <summary>
    /// The reward an entry stands for; null for an entry that is no reward.
    /// </summary>
    private static RewardCollectionMonobehavior GetRewardOf(GenericLootInfo _drawn)
    {
        RewardCollectionMonobehavior reward = _drawn.GetComponent<RewardCollectionMonobehavior>();
        if (reward != null)
        {
            return reward;
        }
        // A cached wrapper that has been destroyed fails the null test, so a fresh one is built
        // below and replaces it in the cache.
        if (wrappedRewards.TryGetValue(_drawn.gameObject, out reward) && reward != null)
        {
            return reward;
        }

        RewardSO rewardType = null;
        Rarity rarity = Rarity.NONE;
        EquipableItemPrefab equipable = _drawn.GetComponent<EquipableItemPrefab>();
        ConsumableItemPrefab consumable = _drawn.GetComponent<ConsumableItemPrefab>();
        // Equipment is checked first; an entry with both components becomes an equipment reward.
        if (equipable != null)
        {
            EquipableReward equipableReward = ScriptableObject.CreateInstance<EquipableReward>();
            equipableReward.itemPrefab = equipable;
            rewardType = equipableReward;
            rarity = equipable.GetRarity();
        }
        else if (consumable != null)
        {
            ConsumableReward consumableReward = ScriptableObject.CreateInstance<ConsumableReward>();
            consumableReward.itemPrefab = consumable;
            rewardType = consumableReward;
            rarity = consumable.GetRarity();
        }
        if (rewardType == null)
        {
            return null;
        }

        // The wrapper gives exactly one of the item, at the item's own rarity.
        reward = new GameObject("Reward_" + _drawn.name).AddComponent<RewardCollectionMonobehavior>();
        reward.reward = new RewardCollection(rewardType);
        reward.reward.quantity = 1;
        reward.reward.rarity = rarity;
        wrappedRewards[_drawn.gameObject] = reward;
        return reward;
    }
}
