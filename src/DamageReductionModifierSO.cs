/*
 * Maps a damage condition to per-level chance multipliers; the serializable wrapper scales the
 * level multiplier by a base factor and reports the condition's damage type.
 */
using System;
using UnityEngine;

public class DamageReductionModifierSO : ScriptableObject
{
    public DamageCondition damageCondition;
    public Level[] levels;


    public Level GetLevel(int _level)
    {
        // Out-of-range levels, including negative ones, give null, which both multiplier getters
        // turn into 0.
        if (_level < 0 || _level >= levels.Length)
        {
            return null;
        }

        return levels[_level];
    }

    public float GetChanceMultiplier(int _level)
    {
        Level level = GetLevel(_level);
        return level != null ? level.chanceMultiplier : 0f;
    }

    [Serializable]
    public class DamageReductionModifierSV
    {
        public DamageReductionModifierSO damageReductionModifier;
        public float baseChanceMultiplier = 1f;

        public DamageReductionModifierSV()
        {

        }

        public DamageReductionModifierSV(DamageReductionModifierSO _damageReductionModifier, float _baseChanceMultiplier)
        {
            damageReductionModifier = _damageReductionModifier;
            baseChanceMultiplier = _baseChanceMultiplier;
        }

        public DamageTypes GetDamageType()
        {
            return damageReductionModifier.damageCondition.damageType;
        }

        public float GetChanceMultiplier(int _level)
        {
            Level level = damageReductionModifier.GetLevel(_level);
            if (level != null)
            {
                // A level multiplier of 0.5 with base 2 gives 1.
                return level.chanceMultiplier * baseChanceMultiplier;
            }

            return 0f;
        }

        public bool HasValue()
        {
            // Only level 0 is checked. A combined value of exactly 1 counts as no effect, while a
            // missing level 0 gives 0 and so counts as having one.
            float value = GetChanceMultiplier(0);
            bool hasValue = value != 1f;

            return hasValue;
        }
    }


    [Serializable]
    public class Level
    {
        public float chanceMultiplier;
    }
}
