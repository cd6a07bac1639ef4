/*
 * Scene component for an equipable item that resolves its prefab data through
 * FENLAREXEquipableItemManager. It either creates fresh item data from an object path or adopts
 * existing data, and it computes sell values.
 */
using UnityEngine;

public class EquipableItem : CodeItem<EquipableItemData, EquipableItemPrefab> {
    public override void Initialize(string _objPath)
    {
        itemPrefab = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_objPath);                                
        itemData = new EquipableItemData(_objPath);
    }

    public override void Initialize(EquipableItemData _itemData)
    {
        itemPrefab = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_itemData.objPath);
        itemData = _itemData;
    }

    /// <summary>
    /// Sell value is sellPrice times the weapon scriptable's multiplier for the one-based forge
    /// level, truncated to an int. For example, 100 × 1.25 gives 125. The result is 0 when there is
    /// no weapon scriptable.
    /// </summary>
    public static int GetItemSellValue(EquipableItemData _itemData, EquipableItemPrefab _itemSO)
    {
        ForgeWeaponSO _soWeapon = FENLAREXEquipableItemManager.Instance.GetWeaponScriptable();

        if (_soWeapon != null)
        {
            float _sellPriceMultiplier = _soWeapon.GetSellPriceMultiplier(_itemData.GetForgeLevel(true));
            return (int)((float)(_itemSO.equipmentInfo.sellPrice) * _sellPriceMultiplier);
        }

        return 0;
    }
}
