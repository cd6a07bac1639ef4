using UnityEngine;

/// <summary>
/// A loot entry whose weight follows a curve over the loot metalevel; a draw with no metalevel
/// (-1) reads the curve at 0.
/// </summary>
public class DynamicCurveLootItem : GenericLootInfo
{
    [SerializeField] private AnimationCurve weightByMetalevel = new AnimationCurve();
    [SerializeField] private Rarity rarity = Rarity.NONE;

    public override float GetWeight(int _metalevel)
    {
        return this.weightByMetalevel.Evaluate(Mathf.Max(0, _metalevel));
    }

    public override Rarity GetRarity()
    {
        return this.rarity;
    }
}
