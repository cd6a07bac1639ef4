/*
 * Static definition of an equipable item: rarity, type, stat and damage modifiers, prices and
 * level limits. Helpers pick a main stat by item type and count the stats that differ from their
 * defaults. Others turn the main stat into a quality number for a level and reduce lootMetalevel
 * to a 1-to-10 position within its band of ten.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class EquipableItemDefinition : GenericItemDefinition
{
    public Rarity rarity;
    public Skin skin;
    public EquipableType type;
    public EquipableSubType subType;
    public FighterTypes canBeUsedBy;        
    public List<FighterStatModifierSO.SerializableFighterStatModifier> stats;
    public List<DamageCondition.DamageConditionSerializable> damageModifiers;
    public int sellPrice;
    public int metalevel;
    public int lootMetalevel;
    public int minimumRankForEquip;
    public int maxForgeLevel;

    public EquipableItemDefinition()
    {

    }
    

    /// <summary>
    /// Shields use their first DEFENSE stat and other weapons their first DAMAGE stat. Utilities
    /// and helmets use the stat with the highest baseValue, keeping the earlier one on ties. Scrap,
    /// other types and a weapon lacking that stat all give null.
    /// </summary>
    public FighterStatModifierSO.SerializableFighterStatModifier GetMainStat()
    {
        FighterStatModifierSO.SerializableFighterStatModifier _mainStat = null;

        bool isWeapon = FENLAREXEquipableItemManager.IsWeapon(type);
        bool isUtilOrHelmet = FENLAREXEquipableItemManager.IsUtilOrHelmet(type);
        if (isWeapon)
        {            
            switch(type)
            {
                case EquipableType.SHIELD:
                    _mainStat = GetStat(StatType.DEFENSE);
                    break;
                default:
                    _mainStat = GetStat(StatType.DAMAGE);
                    break;
            }          
        }
        else if (isUtilOrHelmet)
        {            
            foreach (FighterStatModifierSO.SerializableFighterStatModifier stat in stats)
            {
                if (_mainStat == null || _mainStat.baseValue < stat.baseValue)
                {
                    _mainStat = stat;
                }
            }
        }
        else if(type == EquipableType.SCRAP)
        {
            _mainStat = null;
        }

        return _mainStat;
    }

    /// <summary>
    /// Counts only stats that differ from their defaults and stops at the second one.
    /// </summary>
    public bool HasMoreThanOneStat()
    {
        int _stats = 0;

        foreach(FighterStatModifierSO.SerializableFighterStatModifier  _Stat in stats)
        {
            bool _statDifferentFromDefault = _Stat.IsDifferentFromDefault();

            if (_statDifferentFromDefault)
            {
                _stats++;

                if(_stats > 1)
                {
                    break;
                }
            }
        }

        return _stats > 1;
    }

    /// <summary>
    /// Linear search that returns the first stat of that type, or null.
    /// </summary>
    private FighterStatModifierSO.SerializableFighterStatModifier GetStat(StatType _type)
    {
        FighterStatModifierSO.SerializableFighterStatModifier _result = null;

        foreach (FighterStatModifierSO.SerializableFighterStatModifier _stat in stats)
        {
            if(_stat.GetStatType() == _type)
            {
                _result = _stat;
                break;
            }
        }

        return _result;
    }

    public string GetLocalizedName()
    {
        return RebornLocalization.Get(itemKey);
    }

    /// <summary>
    /// Evaluates the main stat at the given level and truncates it; types with no main stat score
    /// 0.
    /// </summary>
    public int GetWeaponQuality(int _level)
    {
        FighterStatModifierSO.SerializableFighterStatModifier _damage = GetMainStat();

        if(_damage == null)
        {
            return 0;
        }

        return (int)_damage.GetValue(_level);
    }

    /// <summary>
    /// Keeps the last decimal digit and maps 0 to 10: 23 gives 3, and 30 gives 10.
    /// </summary>
    public int GetRelativeLevel()
    {
        int _level = lootMetalevel / 10;
        int _metalevel = (lootMetalevel - (_level * 10));
        if (_metalevel == 0)
        {
            return 10;
        }

        return _metalevel;
    }
}
