/// <summary>
/// The equipable loot table of helmets (looked up by component among the loot tables).
/// </summary>
public class AutoHelmetLootTable : AutoEquipableLootTable
{
}
