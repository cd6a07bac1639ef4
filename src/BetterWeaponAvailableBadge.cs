using UnityEngine;

/// <summary>
/// A badge on an equipment slot, shown when the armory holds an item for that slot that would
/// raise the fighter's power.
/// </summary>
public class BetterWeaponAvailableBadge : MonoBehaviour
{
    public void Initialize(FighterData _fighter, FighterStats _stats, SlotType _slot)
    {
        this.gameObject.SetActive(IsSlotOpen(_fighter, _slot) && HasBetterItem(_fighter, _stats, _slot));
    }

    /// <summary>
    /// The helmet and utility slots open with their unlocks.
    /// </summary>
    private static bool IsSlotOpen(FighterData _fighter, SlotType _slot)
    {
        switch (_slot)
        {
            case SlotType.Head:
                return _fighter.HasUnlock(UnlockTypes.Helmet);
            case SlotType.Utility1:
                return _fighter.HasUnlock(UnlockTypes.UtilSlot, 0);
            case SlotType.Utility2:
                return _fighter.HasUnlock(UnlockTypes.UtilSlot, 1);
            default:
                return true;
        }
    }

    private static bool HasBetterItem(FighterData _fighter, FighterStats _stats, SlotType _slot)
    {
        foreach (EquipableItemData item in GameFSM.gameData.armory.GetAllItems(false))
        {
            EquipableItemPrefab prefab = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(item.objPath);
            if (prefab == null || prefab.equipmentInfo.slotType != _slot || !_fighter.CanEquip(prefab))
            {
                continue;
            }
            if (FighterManager.Instance.GetPowerChangeIfEquipped(_fighter, _stats, prefab.equipmentInfo, item) > 0)
            {
                return true;
            }
        }
        return false;
    }
}
