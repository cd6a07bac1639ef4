/*
 * Prefab asset for equipables that stores the definition passed to CopyInfo, cast to
 * EquipableItemDefinition, and exposes that definition and its rarity.
 */
using System;
using UnityEngine;

[Serializable]
public class EquipableItemPrefab : GenericItemPrefab {
    public EquipableItemDefinition equipmentInfo;

    public override void CopyInfo(GenericItemDefinition _info)
    {
        equipmentInfo = (EquipableItemDefinition)_info;
    }

    public override GenericItemDefinition GetItemDefinition()
    {
        return equipmentInfo;
    }

    public override Rarity GetRarity()
    {
        return equipmentInfo.rarity;
    }
}
