using System;
using UnityEngine;

/// <summary>
/// A skill that acts by itself on a combat event (or in the city), applying its action and
/// stat modifiers.
/// </summary>
public class PassiveSkillSO : SkillScriptableObject
{
    public enum APPLY_EVENT
    {
        OnCombatStart,
        OnCombatEnds,
        OnAttackHit,
        OnAttackReceived,
        OnEndStep,
        OnDie,
        Area,
        OnCity
    }

    public APPLY_EVENT applyEvent;
    public bool avoidDuplicates;
    public bool silently;

    /// <summary>
    /// A skill with its level, as set in presets.
    /// </summary>
    [Serializable]
    public class PassiveSkillSOSerializable
    {
        public PassiveSkillSO skill;
        public int skillLevel;
    }
}
