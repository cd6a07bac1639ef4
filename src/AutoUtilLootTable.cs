/// <summary>
/// The equipable loot table of utility items (looked up by component among the loot tables).
/// </summary>
public class AutoUtilLootTable : AutoEquipableLootTable
{
}
