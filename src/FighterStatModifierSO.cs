using System;
using UnityEngine;

/// <summary>
/// The kind of a stat modifier: which stat it changes, and how much its value grows with each
/// forge level of the item carrying it.
/// </summary>
public class FighterStatModifierSO : ScriptableObject
{
    public FighterStatSO fighterStat;
    // Growth of the modifier's effect per forge level (0.1 = +10% per level).
    public float increasePerLevel;

    /// <summary>
    /// One stat line: an additive amount, or (not additive) a multiplier where 1 is no change.
    /// </summary>
    [Serializable]
    public class SerializableFighterStatModifier
    {
        public FighterStatModifierSO statModifier;
        public float baseValue;
        public bool isAdditive;

        public StatType GetStatType()
        {
            return this.statModifier.fighterStat.statType;
        }

        /// <summary>
        /// The value at a forge level: the effect (the amount, or the multiplier's distance from
        /// 1) grows by increasePerLevel for each level.
        /// </summary>
        public float GetValue(int _level)
        {
            float growth = 1f + this.statModifier.increasePerLevel * Mathf.Max(0, _level);
            if (this.isAdditive)
            {
                return this.baseValue * growth;
            }
            return 1f + (this.baseValue - 1f) * growth;
        }

        public bool IsDifferentFromDefault()
        {
            return this.isAdditive ? this.baseValue != 0f : this.baseValue != 1f;
        }
    }
}
