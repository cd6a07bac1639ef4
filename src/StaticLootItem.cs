using UnityEngine;

/// <summary>
/// A loot entry with a fixed weight and rarity, whatever the metalevel.
/// </summary>
public class StaticLootItem : GenericLootInfo
{
    [SerializeField] private float weight = 1f;
    [SerializeField] private Rarity rarity = Rarity.NONE;

    public override float GetWeight(int _metalevel)
    {
        return this.weight;
    }

    public override Rarity GetRarity()
    {
        return this.rarity;
    }
}
