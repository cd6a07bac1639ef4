using UnityEngine;

/// <summary>
/// A reward of consumables or boosters: each unit of the quantity is a new item of itemPrefab in
/// the storehouse.
/// </summary>
public class ConsumableReward : RewardSO
{
    public ConsumableItemPrefab itemPrefab;

    public override void ApplyReward(RewardCollection _reward, string _context, bool _isSavings = false)
    {
        for (int i = 0; i < _reward.quantity; i++)
        {
            GameFSM.gameData.AddConsumableItem(new ConsumableItemData(this.GetResourcesPath()));
        }
    }

    /// <summary>
    /// Refused, unless forced, when the storehouse has no free slot for every item.
    /// </summary>
    public override string CanApplyReward(RewardCollection _reward, bool _force = false)
    {
        if (!_force && !GameFSM.gameData.inventoryConsumable.HasEnoughSpace(SlotType.Generic, _reward.quantity))
        {
            return RebornLocalization.Get("NO_SPACE_IN_STOREHOUSE_ERROR");
        }
        return null;
    }

    public override AudioClip GetAudioClip()
    {
        return FENLAREXEquipableItemManager.Instance.GetSoundForRarity(this.itemPrefab.GetRarity());
    }

    public override string GetResourcesPath()
    {
        return this.itemPrefab.infoPrefabPath;
    }
}
