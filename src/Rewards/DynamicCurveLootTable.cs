namespace Rewards
{
    /// <summary>
    /// A loot table whose entries weigh according to the loot metalevel of the draw.
    /// </summary>
    public class DynamicCurveLootTable : GenericLootTable<DynamicCurveLootItem>
    {
    }
}
