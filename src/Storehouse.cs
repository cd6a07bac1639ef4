/// <summary>
/// Stores consumables; each level adds maxItemsAllowed slots.
/// </summary>
public class Storehouse : Building
{
    public int[] maxItemsAllowed;
}
