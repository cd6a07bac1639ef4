using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A loot table of equipment filled automatically with the item prefabs found in a Resources
/// folder (those carrying an AutoDynamicLootItem). A draw keeps the items of the asked rarity
/// (or the closest lower one, when allowed) that drop at the loot metalevel and pass the filter,
/// and picks one by weight; reducing the chances makes the rarer items less likely.
/// </summary>
public class AutoEquipableLootTable : MonoBehaviour
{
    public string itemsResourcesFolder;

    /// <summary>
    /// Weight multiplier by rarity (R1 first) when the chances are reduced.
    /// </summary>
    public float[] reducedChanceByRarity = new float[] { 1f, 0.5f, 0.25f, 0.1f, 0.05f };

    private List<AutoDynamicLootItem> items;

    public AutoDynamicLootItem RandomItem(RandomItemOptions _options, int _metaLevel, Predicate<GenericLootInfo> _filter, bool _reduceChances)
    {
        RandomItemOptions options = _options ?? RandomItemOptions.DEFAULT;
        Rarity rarity = options.rarity;
        while (true)
        {
            AutoDynamicLootItem item = this.Draw(rarity, options.itemId, _metaLevel, _filter, _reduceChances);
            if (item != null || rarity == Rarity.NONE || rarity == Rarity.R1 || !options.lowerRarityAllowed)
            {
                return item;
            }
            rarity = rarity - 1;
        }
    }

    private AutoDynamicLootItem Draw(Rarity _rarity, string _itemId, int _metaLevel, Predicate<GenericLootInfo> _filter, bool _reduceChances)
    {
        List<AutoDynamicLootItem> candidates = new List<AutoDynamicLootItem>();
        List<float> weights = new List<float>();
        float total = 0f;
        foreach (AutoDynamicLootItem item in this.GetItems())
        {
            bool fits = (_rarity == Rarity.NONE || item.GetRarity() == _rarity)
                && (string.IsNullOrEmpty(_itemId) || item.ID == _itemId)
                && (_filter == null || _filter(item));
            float weight = fits ? item.GetWeight(_metaLevel) : 0f;
            if (_reduceChances)
            {
                int rarityIndex = Mathf.Clamp((int)item.GetRarity(), 0, this.reducedChanceByRarity.Length - 1);
                weight *= this.reducedChanceByRarity[rarityIndex];
            }
            if (weight <= 0f)
            {
                continue;
            }
            candidates.Add(item);
            weights.Add(weight);
            total += weight;
        }
        return PickByWeight(candidates, weights, total);
    }

    private static AutoDynamicLootItem PickByWeight(List<AutoDynamicLootItem> _candidates, List<float> _weights, float _total)
    {
        if (_candidates.Count == 0)
        {
            return null;
        }
        float roll = UnityEngine.Random.Range(0f, _total);
        for (int i = 0; i < _candidates.Count; i++)
        {
            roll -= _weights[i];
            if (roll <= 0f)
            {
                return _candidates[i];
            }
        }
        return _candidates[_candidates.Count - 1];
    }

    private List<AutoDynamicLootItem> GetItems()
    {
        if (this.items == null)
        {
            this.items = new List<AutoDynamicLootItem>();
            foreach (GameObject prefab in Resources.LoadAll<GameObject>(this.itemsResourcesFolder))
            {
                AutoDynamicLootItem item = prefab.GetComponent<AutoDynamicLootItem>();
                if (item != null)
                {
                    this.items.Add(item);
                }
            }
        }
        return this.items;
    }
}
