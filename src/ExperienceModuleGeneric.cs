using UnityEngine;

/// <summary>
/// Experience curve: level 0 starts at 0 XP and each level needs baseExperience * growth^level
/// XP more than the previous one, up to maxLevel.
/// </summary>
public class ExperienceModuleGeneric : MonoBehaviour
{
    public float baseExperience = 100f;
    public float growth = 1.25f;
    public int maxLevel = 50;

    /// <summary>
    /// XP needed to go from _level to the next one.
    /// </summary>
    public virtual float GetNeededExpToLevelUp(int _level)
    {
        return Mathf.Round(this.baseExperience * Mathf.Pow(this.growth, Mathf.Max(0, _level)));
    }

    /// <summary>
    /// Total XP at which _level is reached.
    /// </summary>
    public virtual float GetLevelTotalExp(int _level)
    {
        float total = 0f;
        int level = Mathf.Min(_level, this.maxLevel);
        for (int i = 0; i < level; i++)
        {
            total += this.GetNeededExpToLevelUp(i);
        }
        return total;
    }

    public int GetLevel(float _exp)
    {
        int level = 0;
        while (level < this.maxLevel && this.GetLevelTotalExp(level + 1) <= _exp)
        {
            level++;
        }
        return level;
    }

    /// <summary>
    /// 0..1 of the way from the current level to the next (1 at the last level).
    /// </summary>
    public float GetLevelProgress(float _exp)
    {
        int level = this.GetLevel(_exp);
        if (level >= this.maxLevel)
        {
            return 1f;
        }
        float start = this.GetLevelTotalExp(level);
        float needed = this.GetLevelTotalExp(level + 1) - start;
        return needed > 0f ? Mathf.Clamp01((_exp - start) / needed) : 1f;
    }
}
