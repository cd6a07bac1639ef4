using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A lineup of enemies for a combat: where each fighter stands and how it is generated (its
/// preset and class, optional name, skills, skin, boss flag and scale).
/// </summary>
public class CombatLevelPreset : ScriptableObject
{
    [Serializable]
    public class FighterPosition
    {
        public Vector3 position;
        public Quaternion orientation = Quaternion.identity;
        public FighterTypes type;
        public FighterPresetSO fighterPreset;
        public string nameOverride;
        public ActiveSkillSO.ActiveSkillSOSerializable[] activeSkills = new ActiveSkillSO.ActiveSkillSOSerializable[0];
        public PassiveSkillSO.PassiveSkillSOSerializable[] passiveSkills = new PassiveSkillSO.PassiveSkillSOSerializable[0];
        public SkinConfigScriptableObject skinColorConfigOverride;
        public bool isBoss;
        public float fighterScale = 1f;
    }

    public List<FighterPosition> fighterPositions = new List<FighterPosition>();
}
