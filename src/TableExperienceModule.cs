using UnityEngine;

/// <summary>
/// Experience levels from a table: totalExperience[i] is the total XP at which level i+1 is
/// reached (the table's length is the last level).
/// </summary>
public class TableExperienceModule : ExperienceModuleGeneric
{
    public int[] totalExperience = new int[0];

    public override float GetLevelTotalExp(int _level)
    {
        if (_level <= 0 || this.totalExperience.Length == 0)
        {
            return 0f;
        }
        return this.totalExperience[Mathf.Min(_level, this.totalExperience.Length) - 1];
    }

    public override float GetNeededExpToLevelUp(int _level)
    {
        return this.GetLevelTotalExp(_level + 1) - this.GetLevelTotalExp(_level);
    }

    private void Awake()
    {
        this.maxLevel = this.totalExperience.Length;
    }
}
