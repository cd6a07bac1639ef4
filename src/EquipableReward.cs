using UnityEngine;

/// <summary>
/// A reward of equipment: each unit of the quantity is a new item of itemPrefab in the armory.
/// </summary>
public class EquipableReward : RewardSO
{
    public EquipableItemPrefab itemPrefab;

    public override void ApplyReward(RewardCollection _reward, string _context, bool _isSavings = false)
    {
        for (int i = 0; i < _reward.quantity; i++)
        {
            GameFSM.gameData.AddArmoryItem(new EquipableItemData(this.GetResourcesPath()), true);
        }
    }

    /// <summary>
    /// Refused, unless forced, when the armory has no free slot for every item.
    /// </summary>
    public override string CanApplyReward(RewardCollection _reward, bool _force = false)
    {
        if (!_force && !GameFSM.gameData.armory.HasEnoughSpace(SlotType.Generic, _reward.quantity))
        {
            return RebornLocalization.Get("NO_SPACE_IN_ARMORY_ERROR");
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
