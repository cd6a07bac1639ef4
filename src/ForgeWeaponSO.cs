/*
 * Holds the forge's balance tables and answers lookups on them. Every lookup goes through
 * GetClamped, so an out-of-range level or metalevel reads the nearest end of its table instead of
 * throwing. Exp from sacrificed weapons adds up each weapon's metalevel base, its progress in the
 * current level, and the cost of every forge level it has already passed. The bar ratios divide an
 * exp amount by the cost of the main weapon's next level.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The forge's tables: the exp each forge level needs, the exp a sacrificed weapon gives by its
/// metalevel, and the gold, stone and sell-price factors.
/// </summary>
public class ForgeWeaponSO : ScriptableObject
{
    [Tooltip("Exp needed to go from forge level i to i+1")]
    public int[] expToLevel;
    [Tooltip("Exp a sacrificed weapon gives, by its metalevel")]
    public int[] expGivenByMetaLevel;
    public float[] goldMultiplierByMetaLevel;
    public int[] forgeStonesByMetaLevel;
    [Tooltip("Sell price factor, by the 1-based forge level")]
    public float[] sellPriceMultiplierByLevel;

    /// <summary>
    /// Clamps the index into the table, so with 5 entries index 7 reads entry 4 and index -2 reads
    /// entry 0; an empty table still throws, because no index is in range.
    /// </summary>
    private static T GetClamped<T>(T[] _table, int _index)
    {
        return _table[Mathf.Clamp(_index, 0, _table.Length - 1)];
    }

    public int GetMetaLevelFromWeapon(EquipableItemData _weapon)
    {
        return FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_weapon.objPath).equipmentInfo.metalevel;
    }

    public int GetExpToASelectLevel(EquipableItemData _weapon, int _level)
    {
        // The level argument picks the cost from that level to the next, taken from expToLevel.
        return GetClamped(this.expToLevel, _level);
    }

    public int GetExpToNextLevelFromWeapon(EquipableItemData _weapon)
    {
        return this.GetExpToASelectLevel(_weapon, _weapon.GetForgeLevel(false));
    }

    /// <summary>
    /// Exp the sacrificed weapons give: their metalevel's base plus all the exp forged into them.
    /// </summary>
    public int GetExpToSumFromWeapon(List<EquipableItemData> _weapons)
    {
        int exp = 0;
        foreach (EquipableItemData weapon in _weapons)
        {
            // Example: a weapon at forge level 2 with 30 exp into that level, a base of 50 and
            // expToLevel starting 100, 200 gives 50 + 30 + 100 + 200 = 380.
            exp += GetClamped(this.expGivenByMetaLevel, this.GetMetaLevelFromWeapon(weapon)) + weapon.GetXpCurrentLevel();
            for (int level = 0; level < weapon.GetForgeLevel(false); level++)
            {
                exp += this.GetExpToASelectLevel(weapon, level);
            }
        }
        return exp;
    }

    public float GetExpBarRatio(EquipableItemData _weapon)
    {
        return this.GetExpBarRatio(_weapon, _weapon.GetXpCurrentLevel());
    }

    public float GetExpBarRatio(EquipableItemData _weapon, int _exp)
    {
        // Max(1, …) keeps a zero cost from dividing by zero; 150 exp toward a 200 cost gives 0.75,
        // and anything over the cost shows as 1.
        return Mathf.Clamp01((float)_exp / Mathf.Max(1, this.GetExpToNextLevelFromWeapon(_weapon)));
    }

    public float GetExpGainBarRatio(EquipableItemData _weapon, List<EquipableItemData> _secondaryWeapons)
    {
        // Previews the bar after sacrificing the secondary weapons; the ratio stops at 1 even when
        // the sum crosses several levels.
        return this.GetExpBarRatio(_weapon, _weapon.GetXpCurrentLevel() + this.GetExpToSumFromWeapon(_secondaryWeapons));
    }

    public float GetGoldMultiplier(int _metaLevel)
    {
        return GetClamped(this.goldMultiplierByMetaLevel, _metaLevel);
    }

    public int GetForgeStone(int _metaLevel)
    {
        return GetClamped(this.forgeStonesByMetaLevel, _metaLevel);
    }

    public float GetSellPriceMultiplier(int _forgeLevel)
    {
        // Forge levels are 1-based here, so level 1 reads index 0, and level 0 or below is clamped
        // to index 0 too.
        return GetClamped(this.sellPriceMultiplierByLevel, _forgeLevel - 1);
    }
}
