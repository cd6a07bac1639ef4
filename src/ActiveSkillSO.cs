using System;
using UnityEngine;

/// <summary>
/// A skill the fighter casts: how it plays (animation by class, interrupt, wait), how it is
/// merged and applied in its area, and when the AI considers it.
/// </summary>
public class ActiveSkillSO : SkillScriptableObject
{
    public bool interrupt;
    public bool forceWaitToAnimationEnds;
    public bool canBeMerged;
    public bool applySkillToAllTargetsInsideArea;
    public AnimationByClass[] animationByClass;
    public SkillAIEvaluationTrigger[] aiEvaluationTriggers;
    public SkillAIDirectorAddon[] skillAiDirectorsAddons;

    [Serializable]
    public class AnimationByClass
    {
        public FighterTypes fighterType;
        public string skillAnimationsFile;
        public string skillClipName;
    }

    /// <summary>
    /// A skill with its level, as set in presets.
    /// </summary>
    [Serializable]
    public class ActiveSkillSOSerializable
    {
        public ActiveSkillSO skill;
        public int skillLevel;
    }

    public bool ContainsAIEvaluationTrigger(SkillAIEvaluationTrigger _trigger)
    {
        return this.aiEvaluationTriggers != null && Array.IndexOf(this.aiEvaluationTriggers, _trigger) >= 0;
    }
}
