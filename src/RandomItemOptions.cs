/// <summary>
/// What a loot table draw must give: a rarity (NONE = any) and optionally one entry ID.
/// </summary>
public class RandomItemOptions
{
    public static readonly RandomItemOptions DEFAULT = new RandomItemOptions(Rarity.NONE);

    public Rarity rarity;
    public string itemId;
    /// <summary>
    /// When no entry of the rarity can drop, the draw falls back to the closest lower rarity.
    /// </summary>
    public bool lowerRarityAllowed;

    public RandomItemOptions(Rarity _rarity, string _itemId = null, bool _lowerRarityAllowed = true)
    {
        this.rarity = _rarity;
        this.itemId = _itemId;
        this.lowerRarityAllowed = _lowerRarityAllowed;
    }
}
