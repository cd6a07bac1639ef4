using System;
using UnityEngine;

/// <summary>
/// A skill asset (Resources/Skills/Active or Passive): its look, its targets and one entry per
/// skill level with the action to run, the area, the cost in skill points and the stat and
/// damage modifiers it brings. Its id is the asset name.
/// </summary>
public abstract class SkillScriptableObject : ScriptableObject
{
    public Sprite spriteIcon;
    public string nameKey;
    public string descriptionKey;
    public SkillTarget skillTarget;
    public SkillTarget secondarySkillTarget;
    public bool requireSkillUiFeedback;
    public bool showAreaInExecuter;
    public SkillLevel[] levels;

    [Serializable]
    public class SkillLevel
    {
        public ActionController.SerializableAction action;
        public float area;
        public int skillPoints;
        public FighterStatModifierSO.SerializableFighterStatModifier[] statsModifiers;
        public DamageCondition.DamageConditionSerializable[] damageModifiers;
    }

    /// <summary>
    /// The entry of a skill level; a level past the last entry reads the last one.
    /// </summary>
    public SkillLevel this[int _level]
    {
        get { return this.levels[Mathf.Clamp(_level, 0, this.levels.Length - 1)]; }
    }

    public string ID()
    {
        return this.name;
    }

    public ActionController.SerializableAction GetAcion(int _level)
    {
        return this[_level].action;
    }

    public float GetArea(int _level)
    {
        return this[_level].area;
    }

    public int GetSkillPoints(int _level)
    {
        return this[_level].skillPoints;
    }

    public FighterStatModifierSO.SerializableFighterStatModifier[] GetStatsModifiers(int _level)
    {
        return this[_level].statsModifiers;
    }

    public DamageCondition.DamageConditionSerializable[] GetDamageModifiers(int _level)
    {
        return this[_level].damageModifiers;
    }

    /// <summary>
    /// The localized description with the level's values: {0} the action value, {1} the area,
    /// {2} the skill points.
    /// </summary>
    public string GetLocalizedDescriptionWithValues(int _level)
    {
        SkillLevel level = this[_level];
        float value = level.action != null ? level.action.value : 0f;
        return RebornLocalization.Get(this.descriptionKey, value.ToString(), level.area.ToString(), level.skillPoints.ToString());
    }
}
