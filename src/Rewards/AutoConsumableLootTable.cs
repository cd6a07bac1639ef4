namespace Rewards
{
    /// <summary>
    /// The automatic loot table of consumables and boosters: filled, like the equipment ones, with
    /// the prefabs of its Resources folder carrying an AutoDynamicLootItem.
    /// </summary>
    public class AutoConsumableLootTable : AutoEquipableLootTable
    {
    }
}
