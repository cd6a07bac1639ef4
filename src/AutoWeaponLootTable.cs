/// <summary>
/// The equipable loot table of weapons (looked up by component among the loot tables).
/// </summary>
public class AutoWeaponLootTable : AutoEquipableLootTable
{
}
