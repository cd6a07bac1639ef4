using System;

/// <summary>
/// One consumable the player owns; objPath is the Resources path of its prefab.
/// </summary>
[Serializable]
public class ConsumableItemData : GenericItemData
{
    public ConsumableItemData() : base()
    {
    }

    public ConsumableItemData(string _objPath) : base(_objPath)
    {
    }
}
