using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A loot table of fixed entries (fighter looks, skills...) made automatically from the entries
/// under it: one StaticLootItem per child. A draw picks by weight among the entries of the asked
/// rarity and id that pass the filter; with reduced chances an entry already drawn is less likely
/// to come again.
/// </summary>
public class AutoStaticLootTable : MonoBehaviour
{
    public float reducedChanceForDrawnEntries = 0.5f;

    private Dictionary<string, int> timesDrawn = new Dictionary<string, int>();

    public StaticLootItem RandomItem(RandomItemOptions _options, int _metaLevel, Predicate<GenericLootInfo> _filter)
    {
        return this.RandomItem(_options, _metaLevel, _filter, false);
    }

    public StaticLootItem RandomItem(RandomItemOptions _options, int _metaLevel, Predicate<GenericLootInfo> _filter, bool _reduceChances)
    {
        List<StaticLootItem> candidates = new List<StaticLootItem>();
        List<float> weights = new List<float>();
        float total = 0f;
        foreach (StaticLootItem entry in this.GetComponentsInChildren<StaticLootItem>(true))
        {
            RandomItemOptions options = _options ?? RandomItemOptions.DEFAULT;
            bool fits = (options.rarity == Rarity.NONE || entry.GetRarity() == options.rarity)
                && (string.IsNullOrEmpty(options.itemId) || entry.ID == options.itemId)
                && (_filter == null || _filter(entry));
            float weight = fits ? entry.GetWeight(_metaLevel) : 0f;
            if (weight <= 0f)
            {
                continue;
            }
            int drawn;
            if (_reduceChances && this.timesDrawn.TryGetValue(entry.ID, out drawn))
            {
                weight *= Mathf.Pow(this.reducedChanceForDrawnEntries, drawn);
            }
            candidates.Add(entry);
            weights.Add(weight);
            total += weight;
        }

        if (candidates.Count == 0)
        {
            return null;
        }
        float roll = UnityEngine.Random.Range(0f, total);
        StaticLootItem picked = candidates[candidates.Count - 1];
        for (int i = 0; i < candidates.Count; i++)
        {
            roll -= weights[i];
            if (roll <= 0f)
            {
                picked = candidates[i];
                break;
            }
        }

        int count;
        this.timesDrawn.TryGetValue(picked.ID, out count);
        this.timesDrawn[picked.ID] = count + 1;
        return picked;
    }
}
