using Rewards;

/// <summary>
/// A loot table of fixed-weight entries.
/// </summary>
public class StaticLootTable : GenericLootTable<StaticLootItem>
{
}
