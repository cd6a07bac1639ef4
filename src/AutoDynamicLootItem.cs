using UnityEngine;

/// <summary>
/// An item prefab's entry in the automatic equipment loot tables: its base weight, its rarity and
/// the loot metalevels at which it drops.
/// </summary>
public class AutoDynamicLootItem : GenericLootInfo
{
    public float baseLootWeight = 1f;
    [SerializeField] private Rarity rarity = Rarity.R1;
    [SerializeField] private int minMetaLevel;
    [SerializeField] private int maxMetaLevel = int.MaxValue;

    /// <summary>
    /// The base weight within the item's metalevels (any metalevel for -1), 0 outside them.
    /// </summary>
    public override float GetWeight(int _metalevel)
    {
        bool drops = _metalevel < 0 || (_metalevel >= this.minMetaLevel && _metalevel <= this.maxMetaLevel);
        return drops ? this.baseLootWeight : 0f;
    }

    public override Rarity GetRarity()
    {
        return this.rarity;
    }
}
