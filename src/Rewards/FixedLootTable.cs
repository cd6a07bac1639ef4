using System;

namespace Rewards
{
    /// <summary>
    /// A loot table that always gives the same thing: the first entry that passes the options and
    /// the filter, whatever the weights.
    /// </summary>
    public class FixedLootTable : GenericLootTable<StaticLootItem>
    {
        public override StaticLootItem RandomItem(RandomItemOptions _options, int _metalevel, Predicate<GenericLootInfo> _filter, bool _reduceChances = false)
        {
            if (_options == null)
            {
                _options = RandomItemOptions.DEFAULT;
            }
            return this.items.Find(x => x != null
                && (_options.rarity == Rarity.NONE || x.GetRarity() == _options.rarity)
                && (string.IsNullOrEmpty(_options.itemId) || x.ID == _options.itemId)
                && (_filter == null || _filter(x)));
        }
    }
}
