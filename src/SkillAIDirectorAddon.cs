/*
 * Base for ScriptableObject rules that rate a skill's target and position as an integer level; MIN
 * is 0.
 */
using UnityEngine;

public abstract class SkillAIDirectorAddon : ScriptableObject
{
    protected static readonly int MIN;
    protected static readonly int MAX = 2;
    protected static readonly int NORMAL = 1;
    protected static readonly int DISCARD = -2147483647;

	public abstract int EvaluateAddon(AbstractFighter _executer, AbstractFighter _target, Vector3 _position);
}
