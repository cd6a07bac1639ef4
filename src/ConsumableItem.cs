using UnityEngine;

/// <summary>
/// A consumable instantiated in the scene (for its icon), joining its data and its info prefab.
/// </summary>
public class ConsumableItem : CodeItem<ConsumableItemData, ConsumableItemPrefab>
{
    public override void Initialize(string _objPath)
    {
        itemPrefab = FENLAREXConsumableItemManager.Instance.GetItemPrefabObjectData(_objPath);
        itemData = new ConsumableItemData(_objPath);
    }

    public override void Initialize(ConsumableItemData _itemData)
    {
        itemPrefab = FENLAREXConsumableItemManager.Instance.GetItemPrefabObjectData(_itemData.objPath);
        itemData = _itemData;
    }
}
