using UnityEngine;

/// <summary>
/// Something a loot table can hand out: a component on the entry's prefab, with the rarity it
/// counts as when a draw asks for a rarity.
/// </summary>
public abstract class AbstractLootItem : MonoBehaviour
{
    public abstract Rarity GetRarity();
}
