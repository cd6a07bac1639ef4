/// <summary>
/// Stores the player's equipment; each level adds maxItemsAllowed slots to the base ones.
/// </summary>
public class Armory : Building
{
    public int baseWeaponsAllowed;
    public int[] maxItemsAllowed;
}
