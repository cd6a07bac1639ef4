/// <summary>
/// A loot table entry. ID is what the draw stands for (a fighter class, a rarity number, a visual,
/// a skill...); the weight of the entry may depend on the loot metalevel of the draw.
/// </summary>
public abstract class GenericLootInfo : AbstractLootItem
{
    public string ID;

    /// <summary>
    /// The chance weight of this entry at _metalevel (-1 = no metalevel); 0 or less never drops.
    /// </summary>
    public abstract float GetWeight(int _metalevel);
}
