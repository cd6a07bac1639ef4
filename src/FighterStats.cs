/*
 * Computes a fighter's stat values and power. Initialize builds one StatEntry per base stat, with
 * a base value read from that stat's level table. Modifiers and combat changes are then layered
 * onto the entries, and each change raises OnStatChanged with the old total. The Entries property
 * rebuilds the table whenever entries is null, which also drops all modifiers. Power sums each
 * entry's total value, while damage reductions are kept apart as per-type lists of chance
 * multipliers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fighter's stats. Each base stat takes its base value from its FighterStatSO level table
/// (metalevel, training between the level's min and max, AI tweak towards the next level); on top
/// come registered modifiers (items, skills, rarity), bonus multipliers and combat changes.
/// Power is the sum of the stats' total values.
/// </summary>
[Serializable]
public class FighterStats
{
    public FighterStatSO.SerializableFighterStat[] baseStats;

    public event Action<StatEntry, float> OnStatChanged;

    /// <summary>
    /// Built only by Initialize. Until then it is null, and the Entries property builds it on first
    /// use.
    /// </summary>
    private Dictionary<StatType, StatEntry> entries;
    private Dictionary<DamageTypes, DamageReduction> damageReductions = new Dictionary<DamageTypes, DamageReduction>();
    private int metaLevel;
    private int maxMetaLevel;
    private float training;
    private float metaLevelTweak;

    /// <summary>
    /// Rebuilds every stat at the metalevel (clamped to _maxMetaLevel), dropping all modifiers.
    /// </summary>
    public void Initialize(int _metaLevel, int _maxMetaLevel, float _training, float _metaLevelTweak)
    {
        // A metalevel of 7 with a max of 5 becomes 5. A negative max clamps everything to 0.
        this.metaLevel = Mathf.Clamp(_metaLevel, 0, Mathf.Max(0, _maxMetaLevel));
        this.maxMetaLevel = _maxMetaLevel;
        // Training 0 picks a level's min value and 1 its max.
        this.training = Mathf.Clamp01(_training);
        this.metaLevelTweak = _metaLevelTweak;
        this.entries = new Dictionary<StatType, StatEntry>();
        this.damageReductions = new Dictionary<DamageTypes, DamageReduction>();

        // Null base stats are skipped. When two share a stat type, the later one overwrites the
        // earlier in the dictionary.
        for (int i = 0; i < this.baseStats.Length; i++)
        {
            FighterStatSO.SerializableFighterStat baseStat = this.baseStats[i];
            if (baseStat == null || baseStat.stat == null)
            {
                continue;
            }
            StatEntry entry = new StatEntry(baseStat.stat);
            // Only the raw table value is set here; any other scaling must be applied afterwards
            // through HackBaseValue.
            entry.HackBaseValue(this.GetLevelValue(baseStat.stat, this.metaLevel));
            this.entries[baseStat.stat.statType] = entry;
        }
    }

    /// <summary>
    /// The value of a stat's table at a metalevel with this fighter's training and tweak.
    /// </summary>
    private float GetLevelValue(FighterStatSO _stat, int _metaLevel)
    {
        // A stat with an empty level table contributes 0.
        if (_stat.levels == null || _stat.levels.Length == 0)
        {
            return 0f;
        }
        float value = this.GetTrainedValue(_stat, _metaLevel);
        // For example, trained values of 10 at this level and 14 at the next with a tweak of 0.25
        // give 11. A tweak of 0 or less is ignored, and Mathf.Lerp caps a tweak above 1 at the
        // next level's value.
        if (this.metaLevelTweak > 0f)
        {
            value = Mathf.Lerp(value, this.GetTrainedValue(_stat, _metaLevel + 1), this.metaLevelTweak);
        }
        return value;
    }

    private float GetTrainedValue(FighterStatSO _stat, int _metaLevel)
    {
        // Metalevels past the table reuse its last row, so at the top row the tweak towards the
        // next level has no effect.
        int index = Mathf.Clamp(_metaLevel, 0, _stat.levels.Length - 1);
        // A row with min 20 and max 30 at training 0.4 gives 24.
        return Mathf.Lerp(_stat.levels[index].minValue, _stat.levels[index].maxValue, this.training);
    }

    private Dictionary<StatType, StatEntry> Entries
    {
        get
        {
            if (this.entries == null)
            {
                // Rebuilds from the stored level, training and tweak; before any Initialize these
                // are all zero.
                this.Initialize(this.metaLevel, this.maxMetaLevel, this.training, this.metaLevelTweak);
            }
            return this.entries;
        }
    }

    public int GetLevel()
    {
        return this.metaLevel;
    }

    public StatEntry GetStat(StatType _type)
    {
        StatEntry entry;
        // Returns null for a type the fighter lacks; the methods below return early on that null.
        this.Entries.TryGetValue(_type, out entry);
        return entry;
    }

    public FighterStatSO.SerializableFighterStat GetBaseStat(StatType _type)
    {
        // Searches the serialized base stats, not the entries, and returns the first match.
        for (int i = 0; i < this.baseStats.Length; i++)
        {
            if (this.baseStats[i] != null && this.baseStats[i].stat != null && this.baseStats[i].stat.statType == _type)
            {
                return this.baseStats[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The stat as it would be at another metalevel: the table value there, scaled like the
    /// current base value (rarity and class), with the current modifiers.
    /// </summary>
    public StatEntry SampleStat(StatType _type, int _metaLevel)
    {
        StatEntry current = this.GetStat(_type);
        if (current == null)
        {
            return null;
        }
        // The clone carries the current modifiers and combat changes, and the real entry is left
        // untouched.
        StatEntry sample = current.Clone();
        float tableNow = this.GetLevelValue(current.Stat, this.metaLevel);
        // The ratio keeps any scaling applied to the base value. A table value of 10 with a base
        // of 12 gives 1.2, so a table value of 15 at the target level samples as 18. A zero table
        // value leaves the ratio at 1.
        float ratio = tableNow != 0f ? current.BaseValue / tableNow : 1f;
        sample.HackBaseValue(this.GetLevelValue(current.Stat, Mathf.Clamp(_metaLevel, 0, Mathf.Max(0, this.maxMetaLevel))) * ratio);
        return sample;
    }

    /// <summary>
    /// A combat change: added to the value, or (_additive false) multiplying it.
    /// </summary>
    public void ModifyStat(StatType _type, float _value, bool _additive = true)
    {
        StatEntry entry = this.GetStat(_type);
        if (entry == null)
        {
            return;
        }
        // The total is read before the change so listeners get both the old and the new value.
        float old = entry.GetTotalValue();
        entry.Modify(_value, _additive);
        this.RaiseChanged(entry, old);
    }

    public void RegisterStatModifier(FighterStatModifierSO.SerializableFighterStatModifier _modifier)
    {
        // This public overload always registers at level 0.
        this.RegisterStatModifier(_modifier, 0);
    }

    public void RegisterStatsModifiers(List<FighterStatModifierSO.SerializableFighterStatModifier> _modifiers, int _level)
    {
        if (_modifiers == null)
        {
            return;
        }
        for (int i = 0; i < _modifiers.Count; i++)
        {
            this.RegisterStatModifier(_modifiers[i], _level);
        }
    }

    private void RegisterStatModifier(FighterStatModifierSO.SerializableFighterStatModifier _modifier, int _level)
    {
        // A null modifier, or one for a stat this fighter lacks, is ignored without raising an
        // event.
        StatEntry entry = _modifier == null ? null : this.GetStat(_modifier.GetStatType());
        if (entry == null)
        {
            return;
        }
        float old = entry.GetTotalValue();
        entry.AddModifier(_modifier, _level);
        this.RaiseChanged(entry, old);
    }

    public void UnregisterStatModifier(FighterStatModifierSO.SerializableFighterStatModifier _modifier)
    {
        this.UnregisterStatModifier(_modifier, 0);
    }

    public void UnregisterStatModifier(FighterStatModifierSO.SerializableFighterStatModifier _modifier, int _level)
    {
        StatEntry entry = _modifier == null ? null : this.GetStat(_modifier.GetStatType());
        if (entry == null)
        {
            return;
        }
        float old = entry.GetTotalValue();
        // Raises the event only when a modifier was actually removed.
        if (entry.RemoveModifier(_modifier, _level))
        {
            this.RaiseChanged(entry, old);
        }
    }

    public void RegisterDamageReductionModifier(DamageReductionModifierSO.DamageReductionModifierSV _modifier, int _level)
    {
        // Multipliers are stored as bare floats, so Unregister removes the first equal value; two
        // modifiers with the same multiplier are interchangeable.
        this.GetDamageReduction(_modifier.GetDamageType()).multipliers.Add(_modifier.GetChanceMultiplier(_level));
    }

    public void UnregisterDamageReductionModifier(DamageReductionModifierSO.DamageReductionModifierSV _modifier, int _level)
    {
        this.GetDamageReduction(_modifier.GetDamageType()).multipliers.Remove(_modifier.GetChanceMultiplier(_level));
    }

    public DamageReduction GetDamageReduction(DamageTypes _type)
    {
        DamageReduction reduction;
        // An unknown type is added on first request; its empty list multiplies to 1.
        if (!this.damageReductions.TryGetValue(_type, out reduction))
        {
            reduction = new DamageReduction();
            this.damageReductions.Add(_type, reduction);
        }
        return reduction;
    }

    /// <summary>
    /// Power with every change (_withCombatChanges) or without the combat changes of ModifyStat.
    /// </summary>
    public int GetPower(bool _withCombatChanges = true)
    {
        // Rounds the sum, not each stat, so two stats of 10.4 give 21 rather than 20.
        return Mathf.RoundToInt(this.GetPowerValue(_withCombatChanges));
    }

    public float GetPowerFloat()
    {
        return this.GetPowerValue(true);
    }

    private float GetPowerValue(bool _withCombatChanges)
    {
        float power = 0f;
        // Going through Entries builds the table first if needed.
        foreach (StatEntry entry in this.Entries.Values)
        {
            power += _withCombatChanges ? entry.GetTotalValue() : entry.GetValueWithoutCombatChanges();
        }
        return power;
    }

    /// <summary>
    /// A copy with its own base stats and entries; events are not copied.
    /// </summary>
    public FighterStats Clone()
    {
        FighterStats clone = new FighterStats();
        // Each base stat is copied field by field, while the stat assets themselves are shared.
        clone.baseStats = new FighterStatSO.SerializableFighterStat[this.baseStats.Length];
        for (int i = 0; i < this.baseStats.Length; i++)
        {
            FighterStatSO.SerializableFighterStat source = this.baseStats[i];
            if (source != null)
            {
                FighterStatSO.SerializableFighterStat copy = new FighterStatSO.SerializableFighterStat();
                copy.stat = source.stat;
                copy.modiferByClass = source.modiferByClass;
                clone.baseStats[i] = copy;
            }
        }
        clone.metaLevel = this.metaLevel;
        clone.maxMetaLevel = this.maxMetaLevel;
        clone.training = this.training;
        clone.metaLevelTweak = this.metaLevelTweak;
        // Entries that were never built stay null, and the clone builds its own on first use.
        if (this.entries != null)
        {
            clone.entries = new Dictionary<StatType, StatEntry>();
            foreach (KeyValuePair<StatType, StatEntry> pair in this.entries)
            {
                clone.entries.Add(pair.Key, pair.Value.Clone());
            }
        }
        // The clone's damageReductions dictionary already exists from its field initializer.
        foreach (KeyValuePair<DamageTypes, DamageReduction> pair in this.damageReductions)
        {
            DamageReduction reduction = new DamageReduction();
            reduction.multipliers.AddRange(pair.Value.multipliers);
            clone.damageReductions.Add(pair.Key, reduction);
        }
        return clone;
    }

    private void RaiseChanged(StatEntry _entry, float _oldValue)
    {
        if (this.OnStatChanged != null)
        {
            this.OnStatChanged(_entry, _oldValue);
        }
    }

    /// <summary>
    /// One stat: base value, additive and multiplicative parts.
    /// </summary>
    [Serializable]
    public class StatEntry
    {
        private FighterStatSO stat;
        private float baseValue;
        /// <summary>
        /// Sum of the additive changes made by Modify.
        /// </summary>
        private float combatAdditive;
        /// <summary>
        /// Product of the multiplicative changes made by Modify; it starts at 1 so no change leaves
        /// values as they are.
        /// </summary>
        private float combatMultiplier = 1f;
        /// <summary>
        /// Plain multipliers added by AddMultiplicativeModifier; nothing here removes them.
        /// </summary>
        private List<float> multiplicativeModifiers = new List<float>();
        /// <summary>
        /// Modifier and level pairs; the same modifier may appear more than once.
        /// </summary>
        private List<KeyValuePair<FighterStatModifierSO.SerializableFighterStatModifier, int>> modifiers = new List<KeyValuePair<FighterStatModifierSO.SerializableFighterStatModifier, int>>();

        public StatEntry(FighterStatSO _stat)
        {
            this.stat = _stat;
        }

        public FighterStatSO Stat
        {
            get { return this.stat; }
        }

        public float BaseValue
        {
            get { return this.baseValue; }
        }

        /// <summary>
        /// The product of every multiplicative part.
        /// </summary>
        public float Multiplier
        {
            get { return this.combatMultiplier * this.GetModifiersMultiplier(); }
        }

        /// <summary>
        /// Replaces only the base value and keeps all modifiers and combat changes.
        /// </summary>
        public void HackBaseValue(float _value)
        {
            this.baseValue = _value;
        }

        public void AddMultiplicativeModifier(float _multiplier)
        {
            this.multiplicativeModifiers.Add(_multiplier);
        }

        public void Modify(float _value, bool _additive)
        {
            if (_additive)
            {
                this.combatAdditive += _value;
            }
            else
            {
                // Multiplicative changes compound, so 1.5 followed by 2 gives 3.
                this.combatMultiplier *= _value;
            }
        }

        public void AddModifier(FighterStatModifierSO.SerializableFighterStatModifier _modifier, int _level)
        {
            this.modifiers.Add(new KeyValuePair<FighterStatModifierSO.SerializableFighterStatModifier, int>(_modifier, _level));
        }

        public bool RemoveModifier(FighterStatModifierSO.SerializableFighterStatModifier _modifier, int _level)
        {
            // Prefers an exact modifier and level match, then falls back to the same modifier at
            // any level.
            int index = this.modifiers.FindIndex(x => x.Key == _modifier && x.Value == _level);
            if (index < 0)
            {
                index = this.modifiers.FindIndex(x => x.Key == _modifier);
            }
            if (index < 0)
            {
                return false;
            }
            this.modifiers.RemoveAt(index);
            return true;
        }

        private float GetModifiersMultiplier()
        {
            float multiplier = 1f;
            for (int i = 0; i < this.multiplicativeModifiers.Count; i++)
            {
                multiplier *= this.multiplicativeModifiers[i];
            }
            for (int i = 0; i < this.modifiers.Count; i++)
            {
                // The modifier's isAdditive flag decides whether its value is multiplied here or
                // summed in GetModifiersAdditive.
                if (!this.modifiers[i].Key.isAdditive)
                {
                    multiplier *= this.modifiers[i].Key.GetValue(this.modifiers[i].Value);
                }
            }
            return multiplier;
        }

        private float GetModifiersAdditive()
        {
            float additive = 0f;
            for (int i = 0; i < this.modifiers.Count; i++)
            {
                if (this.modifiers[i].Key.isAdditive)
                {
                    additive += this.modifiers[i].Key.GetValue(this.modifiers[i].Value);
                }
            }
            return additive;
        }

        public float GetTotalValue()
        {
            // For example, a base of 100 with +20 from modifiers, +10 from combat and a multiplier
            // of 1.5 gives 195.
            return (this.baseValue + this.GetModifiersAdditive() + this.combatAdditive) * this.Multiplier;
        }

        public float GetValueWithoutCombatChanges()
        {
            // Leaves out both kinds of combat change but keeps the plain multiplicative modifiers.
            return (this.baseValue + this.GetModifiersAdditive()) * this.GetModifiersMultiplier();
        }

        public int GetTotalIntValue()
        {
            return Mathf.RoundToInt(this.GetTotalValue());
        }

        public StatEntry Clone()
        {
            StatEntry clone = new StatEntry(this.stat);
            clone.baseValue = this.baseValue;
            clone.combatAdditive = this.combatAdditive;
            clone.combatMultiplier = this.combatMultiplier;
            clone.multiplicativeModifiers.AddRange(this.multiplicativeModifiers);
            clone.modifiers.AddRange(this.modifiers);
            return clone;
        }
    }

    /// <summary>
    /// The chance multipliers registered against one damage type.
    /// </summary>
    public class DamageReduction
    {
        public List<float> multipliers = new List<float>();

        public float GetTotalChanceMultiplier()
        {
            // An empty list gives 1, meaning no change; multipliers of 0.8 and 0.5 give 0.4.
            float total = 1f;
            for (int i = 0; i < this.multipliers.Count; i++)
            {
                total *= this.multipliers[i];
            }
            return total;
        }
    }
}
