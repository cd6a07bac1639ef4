/*
 * Defines a condition asset (damage type, particles, icon, stat modifiers and action components)
 * and a serializable entry that uses it. The entry's save roll decides whether the condition is
 * resisted. The entry can also merge a repeat application into itself and copy itself. GetValue
 * gives the actions their strength, and the private counter grows through IncreasesUses until
 * MaxUsesReached.
 */
using System;
using UnityEngine;

public class DamageCondition : ScriptableObject
{
    public DamageTypes damageType;
    public GameObject damageParticles;
    public bool particleAttachToHead;
    public bool cancelOnAttacked;
    public Sprite icon;
    public FighterStatModifierSO.SerializableFighterStatModifier[] statModifiers;
    public AbstractDamageConditionAction[] actions;
    public float value = 1;

    /// <summary>
    /// Stream key passed to CombatRandom for save rolls.
    /// </summary>
    public static string seedID = "DamageCondition";


    [Serializable]
    public class DamageConditionSerializable
    {
        public DamageCondition damageCondition;
        [Range(0, 1)]
        public float chance = 1;
        public float time;
        public int uses;

        public bool targetIsExecuter;
        int usesCounter;

        public DamageConditionSerializable()
        {

        }

        public DamageConditionSerializable(DamageCondition _condition)
        {
            damageCondition = _condition;
        }

        /// <summary>
        /// Without an asset the value falls back to 1.
        /// </summary>
        public float GetValue()
        {
            if (damageCondition!=null)
            {
                return damageCondition.value;
            }

            return 1;
        }

        public float GetTime()
        {
            return time;
        }

        public int GetUses()
        {
            return uses;
        }

        /// <summary>
        /// Returns true when the target resists. The chance is doubled, scaled by the curve value
        /// for attacker power over defender power and clamped, then scaled by _chanceModifier and
        /// clamped again. For example, chance 0.5, curve 0.6 and modifier 0.5 give 0.3, so any roll
        /// of 0.3 or more saves.
        /// </summary>
        public bool DoSaveRoll(float _chanceModifier, int _defenderPower, int _attackerPower, out bool savedByFighterModifiers, out bool savedByFighterPower)
        {
            float powerDifference = _attackerPower / (float)_defenderPower;
            float powerDifferenceChanceModifier = FighterManager.Instance.saveRollChancesByPowerDifference.Evaluate(powerDifference);

            float chanceWithFighterPower = Mathf.Clamp01(chance * 2 * powerDifferenceChanceModifier);

            float chanceWithModifiers = Mathf.Clamp01(chanceWithFighterPower * _chanceModifier);

            float random = CombatRandom.Range(DamageCondition.seedID, 0f, 1f, "DoSaveRoll");

            savedByFighterModifiers = false;
            savedByFighterPower = false;
            if (random >= chanceWithModifiers)
            {
                // A modifier of 0 makes the final chance 0, so any roll of 0 or more saves; that
                // save is credited to the fighter's modifiers, and every other save to power.
                if (_chanceModifier == 0)
                {
                    savedByFighterModifiers = true;
                }
                else
                {
                    savedByFighterPower = true;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Folds in a repeat application: it keeps the larger time, uses and counter, and adopts
        /// the new asset only when none is set. Chance and targetIsExecuter are left as they are.
        /// </summary>
        public void MergeWith(DamageConditionSerializable _newDamageModifier)
        {
            if (damageCondition == null)
            {
                damageCondition = _newDamageModifier.damageCondition;
            }

            time = Mathf.Max(time, _newDamageModifier.time);
            uses = Mathf.Max(uses, _newDamageModifier.uses);
            usesCounter = Mathf.Max(usesCounter, _newDamageModifier.usesCounter);
        }

        /// <summary>
        /// Copies every field, including the private counter; the DamageCondition asset itself is
        /// shared by reference.
        /// </summary>
        public DamageConditionSerializable Copy()
        {
            DamageConditionSerializable damageModifier = new DamageConditionSerializable(damageCondition);
            damageModifier.chance = chance;
            damageModifier.targetIsExecuter = targetIsExecuter;
            damageModifier.time = time;
            damageModifier.uses = uses;
            damageModifier.usesCounter = usesCounter;
            return damageModifier;
        }

        public void IncreasesUses()
        {
            usesCounter++;
        }

        /// <summary>
        /// A uses value of 0 means no limit; with uses 3, the limit is reached after three
        /// IncreasesUses calls.
        /// </summary>
        public bool MaxUsesReached()
        {
            if (uses == 0)
            {
                return false;
            }

            return usesCounter >= uses;
        }
    }
}
